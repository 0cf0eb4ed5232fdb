/*
 * Helpers that read and write the user settings: one builds the web proxy, and the other lets the
 * user choose the download folder and saves it.
 */
using System.Net;
using MediaCUB.Properties;

namespace MediaCUB
{
    public static class outils
    {
        /// <summary>
        /// Proxy des réglages (avec identifiants si un utilisateur est donné), sinon celui du système
        /// </summary>
        public static IWebProxy GetProxy()
        {
            Settings settings = Settings.Default;
            // When no proxy address is set, the system-configured proxy is used and no stored
            // credentials are attached.
            if (string.IsNullOrEmpty(settings.MediaCUBProxy))
            {
                return WebRequest.GetSystemWebProxy();
            }
            WebProxy proxy = new WebProxy(settings.MediaCUBProxy);
            if (!string.IsNullOrEmpty(settings.MediaCUBProxyUser))
            {
                // The stored password is decrypted to plain text here. If decryption fails,
                // DecryptString returns an empty password, so the user name is sent with an empty
                // password.
                proxy.Credentials = new NetworkCredential(settings.MediaCUBProxyUser, Crypto.ToInsecureString(Crypto.DecryptString(settings.MediaCUBProxyPass)));
            }
            return proxy;
        }

        /// <summary>
        /// Demande le dossier de téléchargement et l'enregistre
        /// </summary>
        public static void ChooseFolder()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // Cancelling the dialog keeps the previous folder and does not save.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Default.DownloadFolder = dialog.SelectedPath;
                    Settings.Default.Save();
                }
            }
        }
    }
}
