/*
 * Edits the M6 and W9 catalogue addresses. Pressing any mouse button on image1 stores both text
 * boxes, saves the settings and closes the window.
 */
using System.Windows;
using System.Windows.Input;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour M6Config.xaml
    /// </summary>
    public partial class M6Config : Window
    {
        public M6Config()
        {
            InitializeComponent();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Settings.Default.M6CatalogueUrl = this.txtM6CatalogueUrl.Text;
            Settings.Default.W9CatalogueUrl = this.txtW9CatalogueUrl.Text;
            // One Save writes both addresses together before the window closes.
            Settings.Default.Save();
            this.Close();
        }
    }
}
