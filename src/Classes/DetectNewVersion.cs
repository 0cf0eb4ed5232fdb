using System;
using System.Net;
using MediaCUB.Properties;

namespace DetectNewVersionSpace
{
    /// <summary>
    /// Lit le fichier de mise à jour (UpdateUrl) : ligne 1 la version, ligne 2 l'adresse de téléchargement
    /// </summary>
    public static class DetectNewVersion
    {
        private static string[] ReadFile()
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(Settings.Default.UpdateUrl).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public static bool NewVersionExist()
        {
            return new Version(ReadFile()[0].Trim()) > typeof(DetectNewVersion).Assembly.GetName().Version;
        }

        public static string GetUrlInFile()
        {
            return ReadFile()[1].Trim();
        }
    }
}
