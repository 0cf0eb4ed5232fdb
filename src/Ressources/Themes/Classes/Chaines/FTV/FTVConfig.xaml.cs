/*
 * Edits the France TV configuration address. Pressing any mouse button on image1 stores the text
 * box in FTVConfigUrl, saves the settings and closes the window.
 */
using System.Windows;
using System.Windows.Input;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour FTVConfig.xaml
    /// </summary>
    public partial class FTVConfig : Window
    {
        public FTVConfig()
        {
            InitializeComponent();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Settings.Default.FTVConfigUrl = this.txtFTVConfigUrl.Text;
            Settings.Default.Save();
            // Closing the window any other way leaves the setting unchanged.
            this.Close();
        }
    }
}
