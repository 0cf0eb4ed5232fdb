/*
 * Edits the ARTE list address. Pressing any mouse button on image1 stores the text box in ARTEUrl,
 * saves the settings and closes the window.
 */
using System.Windows;
using System.Windows.Input;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour ARTEConfig.xaml
    /// </summary>
    public partial class ARTEConfig : Window
    {
        public ARTEConfig()
        {
            InitializeComponent();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The text is stored without validation, so an empty box clears the address.
            Settings.Default.ARTEUrl = this.txtARTEUrl.Text;
            Settings.Default.Save();
            this.Close();
        }
    }
}
