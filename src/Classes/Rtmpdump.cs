/*
 * Runs command-line downloaders as hidden child processes. Subclasses build a quoted argument
 * string with AddOption and pass it to Run, which starts the program and relays its output lines.
 * Rtmpdump's public fields must be set between construction and Start, because only Start reads
 * them.
 */
using System.Diagnostics;
using System.Text;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Outil de téléchargement externe (rtmpdump, msdl), que Windows cherche à côté de l'exe puis dans le PATH :
    /// chaque ligne qu'il écrit est relayée par DataReceivedEvent, avec l'outil pour émetteur
    /// </summary>
    public abstract class ExternalDownloader
    {
        public event DataReceivedEventHandler DataReceivedEvent;

        /// <summary>
        /// UseShellExecute must be false for output redirection and for CreateNoWindow to take
        /// effect. Both output streams feed the same handler, so listeners cannot tell stdout lines
        /// from stderr lines.
        /// </summary>
        protected Process Run(string program, string arguments)
        {
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo(program, arguments);
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.OutputDataReceived += new DataReceivedEventHandler(Process_DataReceived);
            process.ErrorDataReceived += new DataReceivedEventHandler(Process_DataReceived);
            process.Start();
            // Asynchronous reading can only begin after Start. The process is returned while still
            // running, and waiting for it is left to the caller.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        private void Process_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // Lines arrive on background threads, not the UI thread. The last event of each stream
            // has null Data and is forwarded as well.
            if (DataReceivedEvent != null)
            {
                DataReceivedEvent(this, e);
            }
        }

        protected static void AddOption(StringBuilder arguments, string option, string value)
        {
            // A null or empty value adds nothing. For example, -o with C:\v.flv appends  -o
            // "C:\v.flv", with a leading space that callers remove with Trim.
            if (!string.IsNullOrEmpty(value))
            {
                arguments.Append(" " + option + " \"" + value + "\"");
            }
        }
    }

    public class Rtmpdump : ExternalDownloader
    {
        public string app;
        public string auth;
        public string swfVfy;
        public string tcUrl;
        public string rtmp;
        public string playpath;
        public string flashVer;

        private string _path;
        private bool _resume;

        public Rtmpdump(string path, string url, string swfVfyUrl, bool useSwfVfy, bool resume)
        {
            _path = path;
            rtmp = url;
            // When useSwfVfy is false, swfVfy is null, so no -W option is passed.
            swfVfy = useSwfVfy ? swfVfyUrl : null;
            _resume = resume;
        }

        public Process Start()
        {
            StringBuilder arguments = new StringBuilder();
            AddOption(arguments, "-r", rtmp);
            AddOption(arguments, "-o", _path);
            AddOption(arguments, "-a", app);
            AddOption(arguments, "-u", auth);
            AddOption(arguments, "-W", swfVfy);
            AddOption(arguments, "-t", tcUrl);
            AddOption(arguments, "-y", playpath);
            AddOption(arguments, "-f", flashVer);
            AddOption(arguments, "-S", Settings.Default.RtmpDumpHost);
            // -e tells rtmpdump to resume an existing partial file at _path.
            if (_resume)
            {
                arguments.Append(" -e");
            }
            return Run("rtmpdump", arguments.ToString().Trim());
        }
    }
}
