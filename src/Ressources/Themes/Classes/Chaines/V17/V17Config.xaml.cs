/*
 * Edits the two Virgin 17 addresses. Pressing any mouse button on image1 stores both text boxes,
 * saves the settings and closes the window.
 */
using System.Windows;
using System.Windows.Input;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour V17Config.xaml
    /// </summary>
    public partial class V17Config : Window
    {
        public V17Config()
        {
            InitializeComponent();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both addresses are saved together because structure folders refer to media by
            // mediaID from the medias list.
            Settings.Default.V17MediasUrl = this.txtV17MediasUrl.Text;
            Settings.Default.V17StructureUrl = this.txtV17StructureUrl.Text;
            Settings.Default.Save();
            this.Close();
        }
    }
}
