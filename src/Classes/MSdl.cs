/*
 * Starts msdl to save one stream. Start adds the -o path option only when a path is given, appends
 * the quoted URL as the last argument, and returns the still-running process from Run.
 */
using System.Diagnostics;
using System.Text;

namespace MediaCUB
{
    /// <summary>
    /// Téléchargement mms / asx par msdl
    /// </summary>
    public class MSdl : ExternalDownloader
    {
        private string _path;
        private string _url;

        public MSdl(string path, string url)
        {
            _path = path;
            _url = url;
        }

        public Process Start()
        {
            StringBuilder arguments = new StringBuilder();
            AddOption(arguments, "-o", _path);
            return Run("msdl", arguments.ToString().Trim() + " \"" + _url + "\"");
        }
    }
}
