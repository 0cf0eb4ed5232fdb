/*
 * Wraps one broadcast episode's metadata and runs its download, picking a backend from the video
 * URL scheme: an external Rtmpdump or MSdl process for rtmp, mms or asx URLs, or the instance's
 * WebClient for http. Progress arrives either as WebClient events or as process output lines,
 * which are marshalled to the UI thread and parsed into DlProgress, DlSpeed, DlETA and Lenght,
 * each raising PropertyChanged for bound views. Completion, errors and unrecognized output are
 * written to the shared term log window, and a tray balloon is shown when the main window is
 * minimized. KillDownload stops whichever backend is active.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Net;
using System.Globalization;

namespace MediaCUB {
    public class EmissionHelper : INotifyPropertyChanged {

        //EmissionHelper
        string _NomEmission;
        string _DateDiffusion;
        string _FinDateDiffusion;
        string _Resume;
        string _ImgUrl;
        object _ObjEmission;
        string _Url;
        //configuration objet
        object _ObjConfig;
        bool _downloading;
        bool _downloadCancel;
        string _downloadPath;
        string _videoUrl;
        string _fileName;
        string _size;
        string _lenght;
        string _width;
        string _height;
        double _dlProgress;
        string _dlSpeed;
        string _dlETA;
        bool _downloadComplete;
        /// <summary>
        /// Current culture's decimal separator; numeric text from downloader output has both ","
        /// and "." replaced by it before double.Parse, so "12.5" still parses as 12.5 under a comma
        /// culture such as fr-FR.
        /// </summary>
        public static string Separateur = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        /// <summary>
        /// External downloader process of the latest rtmp or mms download; stays null when only
        /// http downloads have run.
        /// </summary>
        Process CurentProcess = null;

        /// <summary>
        /// One WebClient per instance, so each episode has at most one http transfer in flight;
        /// Download returns early while it is busy.
        /// </summary>
        WebClient client = new WebClient();
        DateTime _StartDlTime;

        /// <summary>
        /// Shared log window and main window, fetched once through their GetInstance accessors.
        /// </summary>
        term LogWindow = term.GetInstance();
        Window1 MainWindow = Window1.GetInstance();

        bool _UseSwfVfy;
        string _SwfVfyUrl = null;

        public EmissionHelper(string nomEmission, string dateDiffusion, string finDateDiffusion, string resume, string imgUrl, string fileName, string videoUrl, string lenght, string width, string height, object objEmission, object objConfig, bool useSwfVfy, string swfVfyUrl) {
            _NomEmission = nomEmission;
            _DateDiffusion = dateDiffusion;
            _FinDateDiffusion = finDateDiffusion;
            _Resume = resume;
            _ImgUrl = imgUrl;
            _ObjEmission = objEmission;
            _ObjConfig = objConfig;
            _videoUrl = videoUrl;
            _fileName = fileName;
            _lenght = lenght;
            _width = width;
            _height = height;
            // The path is the configured download folder joined to the file name with a backslash.
            _downloadPath = Properties.Settings.Default.DownloadFolder + "\\" + _fileName;
            _UseSwfVfy = useSwfVfy;
            _SwfVfyUrl = swfVfyUrl;
            // Handlers are attached once here, so repeated http downloads on this instance reuse
            // the same two handlers.
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DlAsyncDataReceived);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(DlAsyncCompleted);
        }

        /// <summary>
        /// Kills the running process if it has not exited, otherwise cancels a busy WebClient; that
        /// cancel later reaches DlAsyncCompleted with Cancelled set, which returns early.
        /// Downloading is cleared in every case, even when nothing was running.
        /// </summary>
        public void KillDownload() {
            if (this.Downloading) {
                if (CurentProcess != null && ! CurentProcess.HasExited) {
                    CurentProcess.Kill();
                    CurentProcess.Close();
                }
                else if (client.IsBusy) {
                    client.CancelAsync();
                }
            }
            this.Downloading = false;
        }

        public void Download()
        {
            // The order of tests matters: a URL starting with "rtmp" never reaches the mms/asx
            // test, and an http URL ending in "asx" goes to MSdl rather than to the WebClient.
            if (VideoUrl.StartsWith("rtmp"))
            {
                Rtmpdump r = new Rtmpdump(DownloadPath, VideoUrl, _SwfVfyUrl, _UseSwfVfy, true);
                if (MainWindow.CurChannelLoader.Value == "TOU")
                {
                    string patternrmtp = @"(.*?)(?=<break>)";
                    MatchCollection matchesrmtp = Regex.Matches(VideoUrl, patternrmtp, RegexOptions.IgnoreCase);

                    string patternApp = @"(ondemand.*?)(?=<)";
                    MatchCollection matchesApp = Regex.Matches(VideoUrl, patternApp, RegexOptions.IgnoreCase);

                    string patternplaypath = @"(?<=<break>)(.*)";
                    MatchCollection matchesplaypath = Regex.Matches(VideoUrl, patternplaypath, RegexOptions.IgnoreCase);

                    string patternAuth = @"(auth=.*?)(?=&)";
                    MatchCollection matchesAuth = Regex.Matches(VideoUrl, patternAuth, RegexOptions.IgnoreCase);

                    r.app = matchesApp[0].ToString();
                    r.auth = matchesAuth[0].ToString();
                    r.swfVfy = Properties.Settings.Default.TOUswfVfy;
                    r.tcUrl = matchesrmtp[0].ToString();
                    r.rtmp = matchesrmtp[0].ToString();
                    r.playpath = matchesplaypath[0].ToString();
                    r.flashVer = "WIN 10,0,22,87";
                }

                // Each output line of the process goes to Downloader_DataReceivedEvent, which
                // hands it to UpdateUI on the UI thread.
                r.DataReceivedEvent += new DataReceivedEventHandler(Downloader_DataReceivedEvent);
                CurentProcess = r.Start();
            }
            else if (VideoUrl.StartsWith("mms") || VideoUrl.EndsWith("asx"))
            {
                MSdl m = new MSdl(DownloadPath, VideoUrl);
                m.DataReceivedEvent += new DataReceivedEventHandler(Downloader_DataReceivedEvent);
                CurentProcess = m.Start();
            }

            else if (VideoUrl.StartsWith("http"))
            {
                // For LEQUIPE, a path that is empty or ends in a backslash gets a file name built
                // from the episode name up to its first "(" and the URL; if the path is still
                // empty nothing is started.
                if (MainWindow.CurChannelLoader.Value == "LEQUIPE") 
                {
                    if (DownloadPath.EndsWith("\\") || DownloadPath == "") 
                    {
                        DownloadPath += ChannelLoader.FileName(NomEmission.Split('(')[0], VideoUrl);
                    }
                    if (DownloadPath == "") 
                    {
                        return;
                    }
                }
                // A busy client means a transfer is already running, so the call returns without
                // changing any state.
                if (client.IsBusy)
                {
                    return;
                }
                // This start time is the base for the ETA and speed computed in
                // DlAsyncDataReceived.
                this.StartDlTime = DateTime.Now;
                client.DownloadFileAsync(new Uri(VideoUrl), DownloadPath);
            }
            else
            {
                // Unsupported schemes return before Downloading is set.
                return;
            }

            // Only external processes are registered in the main window's process list; the
            // WebClient transfer is not.
            if (CurentProcess != null)
                MainWindow.Process.Add(CurentProcess);
            this.Downloading = true;
        }

        /// <summary>
        /// ETA is elapsed seconds divided by percent done times percent left: 30 s at 25% gives 30
        /// / 25 * 75 = 90 s, shown as "01:30". Minutes and seconds are prefixed with "00" and cut
        /// to their last two characters, so only two digits of minutes remain. Speed is bytes
        /// received per elapsed second in units of 1024 bytes, truncated.
        /// </summary>
        protected virtual void DlAsyncDataReceived(object sender, DownloadProgressChangedEventArgs e) {
            DlProgress = e.ProgressPercentage;
            double elapsed = (DateTime.Now - StartDlTime).TotalSeconds;
            double tsEta = Math.Round(elapsed/DlProgress*(100.0-DlProgress),0);

            string min = "00" + ((int)tsEta /60 ).ToString();
            string sec = "00" + ((int)tsEta %60).ToString();
            DlETA = min.Substring(min.Length - 2) + ":" + sec.Substring(sec.Length - 2);
            if (elapsed > 0)
                DlSpeed = ((long)(e.BytesReceived / elapsed /1024)).ToString() + " Ko/s ";
        }

        /// <summary>
        /// Downloading is cleared before branching, so it ends false on cancel, on error and on
        /// success alike.
        /// </summary>
        protected virtual void DlAsyncCompleted(object sender, AsyncCompletedEventArgs e) {
            Downloading = false;
            if (e.Cancelled)
                return;
            if (e.Error != null) {
                LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), NomEmission + " : " + e.Error.Message + Environment.NewLine);
            }
            else {
                // DownloadComplete has no setter, so the field is written and the change raised by
                // hand.
                _downloadComplete = true;
                OnPropertyChanged("DownloadComplete");
                if (MainWindow.WindowState == WindowState.Minimized) {
                    MainWindow.MinimizeToTrayI.ShowBaloon("Téléchargement de '" + NomEmission + "' términé :)");
                }
                DlProgress = 100;
                LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), "Téléchargement de '" + NomEmission + "' términé :)" + Environment.NewLine);
            }
        }

        /// <summary>
        /// Process output arrives off the UI thread; each non-empty line is passed with its sender
        /// through a synchronous Dispatcher.Invoke to UpdateUI. Lines are dropped when
        /// Application.Current is null.
        /// </summary>
        private void Downloader_DataReceivedEvent(object sender, DataReceivedEventArgs e) {
            if (!string.IsNullOrEmpty(e.Data)) {
                if (Application.Current != null) {
                    //Add the text to the collection
                    object[] data = new object[2];
                    data[0] = e.Data;
                    data[1] = sender;
                    Application.Current.Dispatcher.Invoke(new SetTextHandler(UpdateUI), data);
                }
            }
        }

        public delegate void SetTextHandler(string s, object sender);
        /// <summary>
        /// Dispatches on the sender's type name, then on the first matching substring in a fixed
        /// order, so a line holding both "ERROR" and "%" is logged as an error and not parsed as
        /// progress.
        /// </summary>
        public void UpdateUI(string s, object sender) {
            try {
                if (sender.GetType().Name == "Rtmpdump") {
                    if (s.Contains("Download complete")) {
                        _downloadComplete = true;
                        OnPropertyChanged("DownloadComplete");
                        if (MainWindow.WindowState == WindowState.Minimized) {
                            MainWindow.MinimizeToTrayI.ShowBaloon("Téléchargement de '" + NomEmission + "' términé :)");
                        }
                        DlProgress = 100;
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), "Téléchargement de '" + NomEmission + "' términé :)" + Environment.NewLine);
                    }
                    else if (s.Contains("duration"))
                    {
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                        // Takes the second whitespace-separated token and its integer part:
                        // "duration   125.40" gives 125, shown as "02:05".
                        int val = int.Parse((s.Split(new char[] { ' '}, StringSplitOptions.RemoveEmptyEntries))[1].Split('.')[0]);
                        string min = "00" + (val / 60).ToString();
                        string sec = "00" + (val % 60).ToString();
                        Lenght = min.Substring(min.Length - 2) + ":" + sec.Substring(sec.Length - 2);
                        LogWindow.textBox1.ScrollToEnd();
                    }
                    else if (s.Contains("CHANGIT"))
                    {
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                        LogWindow.textBox1.ScrollToEnd();
                    }
                    else if (s.Contains("try resuming")) {
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), "Tentative de recuperation" + Environment.NewLine);
                        // Restarts through Download, which starts a new Rtmpdump process with the
                        // same path and URL.
                        Download();
                    }
                    else if (s.Contains("Last tag size must be greater")) {
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), "Supression de l'ancien fichier" + Environment.NewLine);
                        try {
                            // The old file is deleted before restarting; a failed delete or
                            // restart is logged with the line and the exception message.
                            File.Delete(DownloadPath);
                            Download();
                        }
                        catch (Exception ex) {
                            LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                            LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), ex.Message + Environment.NewLine);
                        }
                    }
                    else if (s.Contains("ERROR")) {
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                        LogWindow.textBox1.ScrollToEnd();
                    }
                    else if (s.Contains("%")) {
                        // While DownloadCancel is set, progress is forced to 0.
                        DlProgress = DownloadCancel == true ? 0 : GetProgressValue(s, sender);
                        // Speed is the number before the first "k" divided by the seconds found
                        // between the first "/" and the next "s": "1234.5 kB / 10.2 sec (12.3%)"
                        // gives 1234.5 / 10.2, rounded to "121 Ko/s".
                        DlSpeed = Math.Round(double.Parse(s.Split('k')[0].Trim().Replace(",", Separateur).Replace(".", Separateur)) / double.Parse(s.Split('/')[1].Split('s')[0].Trim().Replace(".", Separateur)), 0).ToString() + " Ko/s ";
                        // The ETA reuses those seconds: 10.2 / 12.3 * 87.7 rounds to 73 s, shown
                        // as "01:13"; TimeSpan.Minutes drops whole hours.
                        TimeSpan tsEta = TimeSpan.FromSeconds(Math.Round(double.Parse(s.Split('/')[1].Split('s')[0].Trim().Replace(".", Separateur)) / DlProgress * (100.0 - DlProgress), 0));
                        string min = "00" + tsEta.Minutes.ToString();
                        string sec = "00" + tsEta.Seconds.ToString();
                        DlETA = min.Substring(min.Length - 2) + ":" + sec.Substring(sec.Length - 2);
                    }
                    else {
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                        LogWindow.textBox1.ScrollToEnd();
                    }
                }
                else if (sender.GetType().Name == "MSdl") {
                    // MSdl completion also clears speed and ETA, and names the file rather than
                    // the episode in its messages.
                    if (s.Contains("FINISHED")) {
                        _downloadComplete = true;
                        DlProgress = 100;
                        DlSpeed = "";
                        DlETA = "";
                        OnPropertyChanged("DownloadComplete");
                        if (MainWindow.WindowState == WindowState.Minimized) {
                            MainWindow.MinimizeToTrayI.ShowBaloon("Téléchargement de '" + FileName + "' términé :)");
                        }
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), "Téléchargement de '" + FileName + "' términé :)" + Environment.NewLine);
                    }
                    else if (s.ToLower().Contains("cygwin") || s.Contains("MS-DOS") || s.Contains("POSIX"))
                    {
                    }
                    else if (s.Contains("%")) {
                        DlProgress = DownloadCancel == true ? 0 : GetProgressValue(s, sender);
                        // Speed is the text between the first "%" and the next "E"; ETA is the
                        // text after the first "A", assigned only when an "A" exists.
                        DlSpeed = s.Split('%')[1].Split('E')[0].Trim();
                        string[] dlOk = s.Split('A');
                        if (dlOk.Length > 1)
                            DlETA = dlOk[1];
                    }
                    else {
                        LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                        LogWindow.textBox1.ScrollToEnd();
                    }
                }
                else {
                    LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                    LogWindow.textBox1.ScrollToEnd();
                }
            }
            catch (Exception ex) {
                // Exceptions whose message mentions TimeSpan are dropped silently, which covers
                // TimeSpan.FromSeconds rejecting an infinite or NaN estimate when progress is 0;
                // any other failure logs the line and the message.
                if (!ex.Message.Contains("TimeSpan")) {
                    LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), s + Environment.NewLine);
                    LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), ex.Message + Environment.NewLine);
                    LogWindow.textBox1.ScrollToEnd();
                }
            }
        }

        /// <summary>
        /// Extracts the percentage from a progress line according to the sender's type name; an
        /// unknown sender or a line without "%" yields 0, and any parse failure logs the full
        /// exception and also yields 0.
        /// </summary>
        double GetProgressValue(string m, object sender) {
            try {
                double progress = 0;

                if (m.Contains("%")) {
                    if (sender.GetType().Name == "Rtmpdump") {
                        // Rtmpdump reports "(12.3%)": the text between the first "(" and the first
                        // "%" is normalized to the culture separator, giving 12.3.
                        int startIndex = m.IndexOf("(");
                        int endIndex = m.IndexOf("%");
                        string temp = m.Substring(startIndex + 1, endIndex - startIndex - 1);
                        temp = temp.Replace(".", ",");
                        progress = double.Parse(temp.Replace(",", Separateur).Replace(".", Separateur));
                    }
                    else if (sender.GetType().Name == "Wpro") {
                        // Only the two characters before "%" are read: " 7%" gives 7, while "100%"
                        // reads "00", that is 0, which the floor below raises to 1 like any value
                        // under 1.
                        int endIndex = m.IndexOf("%");
                        string temp = m.Substring(endIndex - 2, 2);
                        progress = double.Parse(temp.Replace(",", Separateur).Replace(".", Separateur));
                        if (progress < 1)
                            progress = 1;
                    }
                    else if (sender.GetType().Name == "MSdl") {
                        // Same two-character reading and floor of 1 as the Wpro case.
                        int endIndex = m.IndexOf("%");
                        string temp = m.Substring(endIndex - 2, 2);
                        progress = double.Parse(temp.Replace(",", Separateur).Replace(".", Separateur));
                        if (progress < 1)
                            progress = 1;
                    }
                }
                return progress;
            }
            catch (Exception e) {
                LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), e.ToString() + Environment.NewLine);
                return 0;
            }
        }

        public string NomEmission { get { return _NomEmission; } set { _NomEmission = value; } }
        public string DateDiffusion { get { return _DateDiffusion; } set { _DateDiffusion = value; } }
        public string FinDateDiffusion { get { return _FinDateDiffusion; } set { _FinDateDiffusion = value; } }
        public string Resume { get { return _Resume; } set { _Resume = value; } }
        public string ImgUrl { get { return _ImgUrl; } set { _ImgUrl = value; } }
        public object ObjEmission { get { return _ObjEmission; } set { _ObjEmission = value; } }
        public string Url { get { return _Url; } set { _Url = value; } }
        public object ObjConfig { get { return _ObjConfig; } set { _ObjConfig = value; } }
        /// <summary>
        /// Downloading raises no change notification, unlike DownloadCancel, Lenght, DlProgress,
        /// DlSpeed and DlETA.
        /// </summary>
        public bool Downloading { get { return _downloading; } set { _downloading = value; } }
        public bool DownloadCancel { get { return _downloadCancel; } set { _downloadCancel = value; OnPropertyChanged("DownloadCancel"); } }
        public string DownloadPath { get { return _downloadPath; } set { _downloadPath = value; } }
        public string VideoUrl { get { return _videoUrl; } }
        public string FileName { get { return _fileName; } }
        public string Size { get { return _size; } }
        public string Lenght { get { return _lenght; } set { _lenght = value; OnPropertyChanged("Lenght"); } }
        public string Width { get { return _width; } }
        public string Height { get { return _height; } }
        public double DlProgress { get { return _dlProgress; } set { _dlProgress = value; OnPropertyChanged("DlProgress"); } }
        public string DlSpeed { get { return _dlSpeed; } set { _dlSpeed = value; OnPropertyChanged("DlSpeed"); } }
        public string DlETA { get { return _dlETA; } set { _dlETA = value; OnPropertyChanged("DlETA"); } }
        public bool DownloadComplete { get { return _downloadComplete; } }
        public DateTime StartDlTime { get { return _StartDlTime; } set { _StartDlTime = value; } }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event synchronously on the calling thread; with no subscribers nothing
        /// happens.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
