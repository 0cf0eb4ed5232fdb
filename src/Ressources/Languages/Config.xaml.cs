/*
 * Settings window: clicking the image stores the proxy password encrypted, applies the proxy,
 * saves the settings and closes.
 */
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour Config.xaml
    /// </summary>
    public partial class Config : Window
    {
        public Config()
        {
            InitializeComponent();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Settings settings = Settings.Default;

            // An empty password is stored as empty text; otherwise it becomes a SecureString and
            // is encrypted by Crypto.
            settings.MediaCUBProxyPass = MCPass.Password == "" ? "" : Crypto.EncryptString(Crypto.ToSecureString(MCPass.Password));
            // Replaces the process-wide default proxy before the settings are saved.
            WebRequest.DefaultWebProxy = outils.GetProxy();

            settings.Save();

            this.Close();
        }

        /// <summary>
        /// Focusing the path text box opens the folder chooser.
        /// </summary>
        private void textps_GotFocus(object sender, RoutedEventArgs e)
        {
            outils.ChooseFolder();
        }

        private void MCPass_LostFocus(object sender, RoutedEventArgs e)
        {

        }
    }
}
