/*
 * Main WPF window that lists replay videos by TV channel and manages their downloads. Choosing a
 * channel, then a category and up to three nested program levels, clears the grid and either fills
 * the next combo box from catalogue data held by the window or the ChannelLoader, or queues a
 * ChannelLoader method on a single-thread SmartThreadPool. When the pool is busy, the job is
 * parked in CurentWorkItem and WorkItemParam, and wig_OnIdle queues it once the group is idle.
 * Each new selection first unsubscribes that handler, so only the latest parked job runs. Rows in
 * Grille can be sent to Grille2 to download, previewed, cancelled, or have their URL copied.
 */
using CPLUS;
using DetectNewVersionSpace;
using Microsoft.JScript;
using Microsoft.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using MediaCUB.V17;
using MediaCUB.TF1;
using MediaCUB.FTV;
using MediaCUB.ARTE;
using Amib.Threading;
using PLUZZ;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        //Variables du curseur d'attente
        public delegate void WaitCursorCallBack(object booWait);

        //Variables des listeCheckBox
        public delegate void AddCatCallBack(string strCat);
        /// <summary>
        /// Delegate types whose signatures match AddObjCat, AddEm, AddObjEm, AddHelper and CleanCat
        /// below, so those window methods can be wrapped for Dispatcher.Invoke, the same way the
        /// log window is reached through term.AddTextToLogCallBack in this file.
        /// </summary>
        public delegate void AddObjCatCallBack(object objCat);
        public delegate void AddEmCallBack(string strEm);
        public delegate void AddObjEmCallBack(object ObjEm);
        public delegate void AddHelperCallBack(EmissionHelper Em);
        public delegate void CleanCatCallBack();

        //Variables latérale (la bande à gauche)
        public delegate void UpdateNumVideoStringCallBack(string S);
        /// <summary>
        /// Matches UpdateNumVideoInt, which adds to the integer already shown in lblNumVideo rather
        /// than replacing it.
        /// </summary>
        public delegate void UpdateNumVideoIntCallBack(int i);
        /// <summary>
        /// Matches UpdateCurVideoString, which writes lblCurentVideo; resetThreads writes the same
        /// label.
        /// </summary>
        public delegate void UpdateCurVideoStringCallBack(string S);

        ArrayList LoadedEmission = new System.Collections.ArrayList();

        /// <summary>
        /// France TV Info catalogue. The FTV branches index FTcategorie and its nested
        /// souscategorie arrays with the SelectedIndex of cbbCategorie, cbbEmission, cbbEmission2
        /// and cbbEmission3, so each combo box must list its entries in the same order as the
        /// matching array.
        /// </summary>
        public configuration FTVConfig = new configuration();
        public catalogue FTVCatalogue = new catalogue();

        /// <summary>
        /// Canal + configuration. THEMATIQUES is indexed by the category combo's SelectedIndex, and
        /// each SELECTIONS entry of the chosen theme becomes one cbbEmission item.
        /// </summary>
        public CPLUS.INIT_PLAYER CplusConfig;
        /// <summary>
        /// France TV autocompletion list. Its items are filtered by chaine_principale against the
        /// selected category text to fill cbbEmission.
        /// </summary>
        public PLUZZ.listeAutocompletion PLUZZConfig;
        /// <summary>
        /// Shared log window from term.GetInstance. Messages reach it through its Dispatcher, and
        /// image5 toggles its visibility.
        /// </summary>
        private term LogWindow = term.GetInstance();

        /// <summary>
        /// Index of the selected channel, written on each channel change.
        /// </summary>
        private int intCurChaine;

        //Variable d'accés principale de la classe : retourne une instance
        private static Window1 instance;

        //Variable contenant l'ensemble des Threads
        public Thread CurrentThread;

        //Variable contenant le chargeur de chaine courante 
        public volatile ChannelLoader CurChannelLoader;

        //Vars du thread pool

        public Amib.Threading.SmartThreadPool smartThreadPool;
        /// <summary>
        /// Result handle of the most recently queued work item, overwritten by every queue call in
        /// this class.
        /// </summary>
        private Amib.Threading.IWorkItemResult CurentWir;
        /// <summary>
        /// Group created from smartThreadPool with concurrency 1. Every loader job goes through it,
        /// and its OnIdle event drives the deferred queuing in wig_OnIdle.
        /// </summary>
        private Amib.Threading.IWorkItemsGroup wig;
        /// <summary>
        /// Callback parked while the pool was busy; wig_OnIdle queues it with WorkItemParam. A
        /// later selection overwrites it, so only the most recent parked job is run.
        /// </summary>
        private Amib.Threading.WorkItemCallback CurentWorkItem = null;
        /// <summary>
        /// Argument for the next queued or parked job. Depending on the branch it holds null, a
        /// channel key such as "M6", an id, a selected value string, a slash-joined path, or an
        /// object array of id and region.
        /// </summary>
        private object WorkItemParam;
        /// <summary>
        /// Pool settings; MaxWorkerThreads is set in the constructor before the pool is created
        /// from them.
        /// </summary>
        private Amib.Threading.STPStartInfo stpStartInfo = new Amib.Threading.STPStartInfo();

        /// <summary>
        /// Handle returned by MinimizeToTray.Enable in Window_Loaded.
        /// </summary>
        public MinimizeToTray.MinimizeToTrayInstance MinimizeToTrayI;

        public ArrayList Process = new System.Collections.ArrayList();

        /// <summary>
        /// Constructeur Principale
        /// </summary>
        public Window1()
        {

            #region Creation du SpoolThread

            // Every WebRequest created afterwards without its own proxy uses the proxy returned by
            // outils.GetProxy.
            WebRequest.DefaultWebProxy = outils.GetProxy();

            // Raises the per-host limit on concurrent HTTP connections from the .NET default of 2
            // for client applications to 25.
            ServicePointManager.DefaultConnectionLimit = 25;
            // A single worker thread means loader jobs run one at a time in queue order, and
            // IsIdle on the pool is false while any job is running.
            stpStartInfo.MaxWorkerThreads = 1;
            smartThreadPool = new SmartThreadPool(stpStartInfo);

            // Group with concurrency 1 through which every job is queued; its OnIdle event fires
            // once it has nothing left to run.
            wig = smartThreadPool.CreateWorkItemsGroup(1);
            // The version check is the first job. A channel chosen while it is still running finds
            // the pool busy and is parked through wig_OnIdle until the check returns.
            this.CurentWir = this.wig.QueueWorkItem(this.CheckNewVersion, null);
            #endregion

            // The XAML controls are built here. They must exist before cbbChaine is filled below,
            // and instance is published only after they are built.
            InitializeComponent();
            instance = this;

            // Each channel item uses Name as the key tested by the switch statements and Content
            // as the displayed text. For example, the item named "PLUZZ" shows "France TV", and
            // "FTV" shows "France TV Info".
            var NewItem = new ComboBoxItem();
            NewItem.Name = "TF1";
            NewItem.Content = "TF1";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "PLUZZ";
            NewItem.Content = "France TV";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "FTV";
            NewItem.Content = "France TV Info";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "CPLUS";
            NewItem.Content = "Canal +";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "ARTE7";
            NewItem.Content = "Arte";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "M6Replay";
            NewItem.Content = "M6";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "W9Replay";
            NewItem.Content = "W9";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "TMC";
            NewItem.Content = "TMC";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "V17";
            NewItem.Content = "Virgin 17";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "GULLI";
            NewItem.Content = "Gulli";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "LEQUIPE";
            NewItem.Content = "L'EQUIPE TV";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "ES";
            NewItem.Content = "Eurosport";
            cbbChaine.Items.Add(NewItem);

            NewItem = new ComboBoxItem();
            NewItem.Name = "TOU";
            NewItem.Content = "Radio-Canada";
            cbbChaine.Items.Add(NewItem);

            // SelectedValuePath "Name" makes cbbChaine.SelectedValue the key string, e.g. "ARTE7"
            // for the row shown as "Arte". That key is what every switch on
            // SelectedValue.ToString() matches.
            cbbChaine.SelectedValuePath = "Name";

             lblCurentVideo.Content = "";
             lblNumVideo.Content = "";

            // The ChannelLoader kept here is the target of the delegates queued later, such as
            // CurChannelLoader.LoadTF1Config, which bind to whatever instance the field holds when
            // they are created.
            CurChannelLoader = new ChannelLoader();
        }

        /// <summary>
        /// Runs on the pool thread as the first job. If a newer version exists and the user answers
        /// Yes, the download address is launched through Process.Start. Any exception is swallowed,
        /// and null is returned because WorkItemCallback must return an object.
        /// </summary>
        private object CheckNewVersion(object empty)
        {
            try
            {
                if ((DetectNewVersion.NewVersionExist()) && (MessageBox.Show("Une nouvelle version de MediaCUB est disponible.\nVoulez-vous la télécharger ?", "Nouvelle version", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes))
                {
                    Uri downloadUri;
                    // The address must parse as an absolute URI with the http or https scheme. A
                    // relative address or one with another scheme, such as file, fails this test,
                    // and nothing is launched.
                    if (Uri.TryCreate(DetectNewVersion.GetUrlInFile(), UriKind.Absolute, out downloadUri)
                        && (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process Download = new Process();
                        Download.StartInfo.FileName = downloadUri.AbsoluteUri;
                        Download.Start();
                        // Close releases this Process object's resources right after the launch;
                        // the started program keeps running.
                        Download.Close();
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the window stored by the constructor. It is null until a Window1 has run past
        /// InitializeComponent, and a later instance replaces an earlier one.
        /// </summary>
        public static Window1 GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Evenement du Loader : Chargement de la fenetre -> Mise en place de la minimisation dans la zone de notification
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Tray minimisation is set up only once the window has loaded; the returned handle is
            // kept in MinimizeToTrayI.
            MinimizeToTrayI = MinimizeToTray.Enable(this);

            // A download folder setting still equal to "." makes the user pick a folder through
            // outils.ChooseFolder.
            if (MediaCUB.Properties.Settings.Default.DownloadFolder == ".")
            {
                MediaCUB.outils.ChooseFolder();
            }       
        }

        /// <summary>
        /// Fires when the group has drained. It first removes its own subscription so it runs once
        /// per parking. It then queues whatever CurentWorkItem and WorkItemParam hold at that
        /// moment, so the last selection made while the pool was busy wins.
        /// </summary>
        private void wig_OnIdle(Amib.Threading.IWorkItemsGroup workItemsGroup)
        {
            wig.OnIdle -= new WorkItemsGroupIdleHandler(wig_OnIdle);
            this.CurentWir = workItemsGroup.QueueWorkItem(this.CurentWorkItem, this.WorkItemParam);
        }

        /// <summary>
        /// Recharge les paramètres de la chaine actuelle
        /// Cache tous les controls ne devant pas etre visible
        /// Identifie le provider de la chaine et charge les bonnes réglages :
        /// -> Grille de categorie pour M6
        /// -> XML pour V17
        /// </summary>
        public void reload()
        {
            // Nothing happens until a channel is selected, since SelectedValue is null before
            // then.
            if (cbbChaine.SelectedValue != null)
            {
                // Drops any job parked for the previous selection, then empties the grid.
                // resetThreads asks a running loader to stop.
                wig.OnIdle -= new WorkItemsGroupIdleHandler(wig_OnIdle);
                CleanGrid();
                resetThreads();
                // The placeholder is the only category until a loader adds more.
                // cbbCategorie_SelectedIndexChanged ignores a list of one item, so choosing the
                // placeholder does nothing.
                cbbCategorie.Items.Clear();
                cbbCategorie.Items.Add("Chargements...");
                // All program levels are hidden; they become visible again only through the
                // category and emission handlers.
                cbbEmission.Visibility = Visibility.Hidden;
                cbbEmission2.Visibility = Visibility.Hidden;
                cbbEmission3.Visibility = Visibility.Hidden;

                // Stop starts hidden and is shown again by every branch below except M6, W9 and
                // V17.
                Stop.Visibility = Visibility.Hidden;


                // Every branch follows one pattern: an idle pool gets the loader method queued at
                // once; otherwise wig_OnIdle is subscribed and the method and argument are parked.
                // Example: choosing TF1 during the version check parks LoadTF1Config. Choosing
                // Arte before the check ends removes that subscription through the -= above and
                // parks LoadArteConfig instead, so only Arte loads.
                switch (cbbChaine.SelectedValue.ToString())
                {
                    #region Chaine M6 / W9

                    // M6 and W9 share LoadM6Config. The string "M6" or "W9" passed as its argument
                    // is the only difference between the two branches.
                    case "M6Replay":
                        this.WorkItemParam = "M6";
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadM6Config, this.WorkItemParam);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadM6Config;
                        }
                        break;

                    case "W9Replay":
                        this.WorkItemParam = "W9";
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadM6Config, this.WorkItemParam);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadM6Config;
                        }
                        break;

                    #endregion

                    case "PLUZZ":

                        #region Chaine France TV (4 et O)

                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            // LoadPLUZZConfig is queued without an argument on this path.
                            // WorkItemParam is set to null first, so the parked path hands it null
                            // as well.
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadPLUZZConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadPLUZZConfig;
                        }

                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        break;

                    case "FTV":

                        #region Chaine France 2 et O émissions

                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadFTVConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadFTVConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        break;

                    case "V17":

                        #region Chaine Virgin 17

                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadV17Config);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadV17Config;
                        }
                        #endregion

                        break;

                    case "TF1":

                        #region Chaine TF1

                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadTF1Config);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadTF1Config;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        break;

                    case "CPLUS":

                        #region Chaine Canal +

                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadCPLUSConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadCPLUSConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        break;

                    case "ARTE7":

                        #region Chaine Arte

                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadArteConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadArteConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        // Arte, Gulli and TMC also hide the category list, which the other
                        // channels leave as set by cbbChaine_SelectionChanged.
                        cbbCategorie.Visibility = Visibility.Hidden;
                        break;

                    case "GULLI":

                        #region Chaine Gulli
                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadGULLIConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadGULLIConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        cbbCategorie.Visibility = Visibility.Hidden;
                        break;

                    case "ES":

                        #region Chaine Eurosport
                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadESConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadESConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        break;

                    case "LEQUIPE":

                        #region Chaine l'Equipe
                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadLEQUIPEConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadLEQUIPEConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        break;
                        
                    case "TMC":

                        #region Chaine TMC

                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadTMCConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            // On the TMC path, WorkItemParam is cleared only here, where the
                            // parked job will read it; the immediate call passes no argument.
                            this.WorkItemParam = null;
                            this.CurentWorkItem = this.CurChannelLoader.LoadTMCConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        cbbCategorie.Visibility = Visibility.Hidden;
                        break;

                    case "TOU" :
                        #region Chaine Radio-Canada
                        this.WorkItemParam = null;
                        //Méthode avec smartThreadPool
                        if (this.smartThreadPool.IsIdle)
                        {
                            this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.LoadTOUConfig);
                        }
                        else
                        {
                            wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                            this.CurentWorkItem = this.CurChannelLoader.LoadTOUConfig;
                        }
                        #endregion

                        Stop.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// Reload la fenetre suite au clic sur le bouton rafraichir (en haut a droite)
        /// </summary>
        private void image6_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The refresh button reruns reload for the current channel, which discards the grid
            // and any parked job.
            reload();
        }

        /// <summary>
        /// Methode thread-safe : permet d'ajouter une categorie sans italques dans la liste déroulante
        /// </summary>
        /// <param name="strCat">String à Ajouter</param>
        public void AddCat(string strCat)
        {
            // An empty DisplayMemberPath shows each item as its own text, so plain strings display
            // correctly even after AddObjCat has set the path to "Name".
            cbbCategorie.DisplayMemberPath = "";
            cbbCategorie.Items.Add(strCat);
        }

        /// <summary>
        /// Methode thread-safe : permet d'ajouter une categorie avec italques et définition de l'ID et DisplayPath
        /// </summary>
        /// <param name="objCat"></param>
        public void AddObjCat(object objCat)
        {
            // Objects are displayed by their Name property, and SelectedValue yields their Id. The
            // TF1, ES, TOU and LEQUIPE branches pass cbbCategorie.SelectedValue.ToString() to
            // their loader.
            cbbCategorie.DisplayMemberPath = "Name";
            cbbCategorie.SelectedValuePath = "Id";
            cbbCategorie.Items.Add(objCat);
        }

        /// <summary>
        /// Methode thread-safe : permet d'ajouter une emission sans italques dans la liste déroulante
        /// </summary>
        public void AddEm(string strEm)
        {
            cbbEmission.DisplayMemberPath = "";
            cbbEmission.Items.Add(strEm);
        }

        /// <summary>
        /// Methode thread-safe : permet d'ajouter une emission avec italques dans la liste déroulante
        /// </summary>
        public void AddObjEm(object ObjEm)
        {
            // Objects are shown by Name and give their Id as SelectedValue. The CPLUS, TF1 and
            // LEQUIPE paths of cbbEmission_SelectionChanged build their argument from that value.
            cbbEmission.DisplayMemberPath = "Name";
            cbbEmission.SelectedValuePath = "Id";
            cbbEmission.Items.Add(ObjEm);
        }

        /// <summary>
        /// Methode thread-safe : permet d'ajouter une Emission dans la grille
        /// </summary>
        /// <param name="Em">Emission à ajouter</param>
        public void AddHelper(EmissionHelper Em)
        {
            // Rows added here go straight into Grille, without the Contains check used on the
            // M6/W9 path.
            Grille.Items.Add(Em);
        }

        /// <summary>
        /// Methode thread-safe : Videz la liste déroulat de gauche
        /// </summary>
        public void CleanCat()
        {
            cbbCategorie.Items.Clear();
        }

        /// <summary>
        /// Methode thread-safe : Clean la grille d'affichage des émission
        /// </summary>
        public void CleanGrid()
        {
            // reload and each selection handler call this first, so every new load starts from an
            // empty grid.
            Grille.Items.Clear();
        }

        /// <summary>
        /// Evenement du changement de categorie (dans la liste déroulante) :
        /// Si l'index est altéré et qu'il n'y pas de critères de chaines connus -> interprête
        /// selon la méthode de selection de la chaine courante
        /// </summary>
        private void cbbCategorie_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // More than one item is required, so the lone "Chargements..." placeholder is ignored.
            // An index of -1 means there is no selection.
            if ((cbbCategorie.Items.Count > 1) && (cbbCategorie.SelectedIndex != -1))
            {
                // Every lower level is emptied and hidden, since its contents came from the
                // previous category.
                cbbEmission.Items.Clear();
                cbbEmission.Visibility = Visibility.Hidden;

                cbbEmission2.Items.Clear();
                cbbEmission2.Visibility = Visibility.Hidden;

                cbbEmission3.Items.Clear();
                cbbEmission3.Visibility = Visibility.Hidden;
                try
                {
                    // The whole sequence sits inside try. A failure, for example an index outside
                    // a catalogue array, is logged and reported instead of leaving the event
                    // handler.
                    wig.OnIdle -= new WorkItemsGroupIdleHandler(wig_OnIdle);
                    //Clean de la grille
                    CleanGrid();
                    resetThreads();

                    switch (cbbChaine.SelectedValue.ToString())
                    {
                        case "V17":

                            #region Comportements des emissions pour chaines Virgin 17
                            // V17 is filtered locally. Every media in V17Medias is compared with
                            // every mediaID listed in the selected folder, so a media listed twice
                            // in the folder is added twice.
                            foreach (MediaCUB.V17.mediasMedia l in CurChannelLoader.V17Medias.Items)
                            {
                                for (int i = 0; i < ((MediaCUB.V17.folder)CurChannelLoader.V17Structure.Items[cbbCategorie.SelectedIndex]).medias.Length; i++)
                                {
                                    if (l.mediaID == ((MediaCUB.V17.folder)CurChannelLoader.V17Structure.Items[cbbCategorie.SelectedIndex]).medias[i].mediaID)
                                    {
                                        Grille.Items.Add(CurChannelLoader.Convert(l));
                                    }
                                }
                            }
                            #endregion

                            break;

                        case "FTV":

                            #region Comportements des emissions pour chaines France TV (2 et O)
                            // A category with subcategories only fills cbbEmission. A leaf
                            // category sends its id alone to AddFTVItem.
                            if (FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie != null)
                            {
                                for (int j = 0; j < FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie.Length; j++)
                                {
                                    cbbEmission.Items.Add(FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[j].nom);

                                }
                                cbbEmission.Visibility = Visibility.Visible;
                            }
                            else if (FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie == null)
                            {
                                WorkItemParam = FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].id;
                                //Méthode avec smartThreadPool
                                if (this.smartThreadPool.IsIdle)
                                {
                                    this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddFTVItem, this.WorkItemParam);
                                }
                                else
                                {
                                    wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                    this.CurentWorkItem = this.CurChannelLoader.AddFTVItem;
                                }
                            }
                            #endregion

                            break;

                        case "M6Replay":
                        case "W9Replay":

                            #region Comportements des emissions pour chaine M6/W9
                            //M6 et W9
                            cbbEmission.Items.Clear();
                            // Program entries begin at index 2 of the category's Items, so
                            // cbbEmission row k maps to Items[k + 2] and shows element 0 of that
                            // entry's Items. Example: a category with 5 Items yields 3 rows, for
                            // Items[2], Items[3] and Items[4].
                            for (int i = 2; i < CurChannelLoader.M6ReplayCatalogue.categorie[cbbCategorie.SelectedIndex].Items.Length; i++)
                            {
                                cbbEmission.Items.Add(((categorie)CurChannelLoader.M6ReplayCatalogue.categorie[cbbCategorie.SelectedIndex].Items[i]).Items[0]);
                            }

                            cbbEmission.Visibility = Visibility.Visible;
                            #endregion

                            break;

                        case "PLUZZ":

                            #region Comportements des emissions pour chaines France TV (4 et O)

                            // An item joins cbbEmission when its chaine_principale equals the
                            // selected category text after both are lowercased, so "Abc" matches
                            // "aBC". Items without chaine_principale are skipped.
                            foreach (PLUZZ.listeAutocompletionItem p in PLUZZConfig.Items)
                            {
                                if ((p.chaine_principale != null) && (cbbCategorie.SelectedItem.ToString().ToLower() == p.chaine_principale.ToLower()))
                                {
                                    cbbEmission.Items.Add(p.Value.ToString());
                                }
                            }
                            // Clearing both paths makes SelectedValue the string itself; the PLUZZ
                            // branch of cbbEmission_SelectionChanged passes that string to
                            // AddPLUZZItem.
                            cbbEmission.DisplayMemberPath = "";
                            cbbEmission.SelectedValuePath = "";
                            cbbEmission.Visibility = Visibility.Visible;

                            #endregion

                            break;

                        case "TF1":

                            #region Comportements des emissions pour chaines TF1

                            // TF1, ES and TOU each send the category's SelectedValue string as the
                            // argument of their loader.
                            WorkItemParam = cbbCategorie.SelectedValue.ToString();
                            //Méthode avec smartThreadPool
                            if (this.smartThreadPool.IsIdle)
                            {
                                this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddTF1Item, this.WorkItemParam);
                            }
                            else
                            {
                                wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                this.CurentWorkItem = this.CurChannelLoader.AddTF1Item;
                            }
                            #endregion

                            break;

                        case "CPLUS":

                            #region Comportements des emissions pour Chanel Canal +
                            // Each Canal + selection becomes a ComboBoxItem named "Cat_" plus its
                            // ID, so ID 42 gives "Cat_42". With SelectedValuePath "Name", that
                            // name returns as SelectedValue and is split on '_' later to recover
                            // "42".
                            foreach (CPLUS.INIT_PLAYERTHEMATIQUESTHEMATIQUESELECTIONSSELECTION S in CplusConfig.THEMATIQUES[cbbCategorie.SelectedIndex].SELECTIONS)
                            {
                                var NewItem = new ComboBoxItem();
                                NewItem.Name = "Cat_" + S.ID.ToString();
                                NewItem.Content = S.NOM.ToString();
                                cbbEmission.Items.Add(NewItem);
                                cbbEmission.SelectedValuePath = "Name";

                                cbbEmission.Visibility = Visibility.Visible;
                            }
                            #endregion

                            break;

                        case "LEQUIPE":

                            #region Comportements des emissions pour Chaine Equipe

                            WorkItemParam = cbbCategorie.SelectedValue.ToString();
                            //Méthode avec smartThreadPool
                            if (this.smartThreadPool.IsIdle){
                                this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddLEQUIPESubCat, this.WorkItemParam);
                            }else{
                                wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                this.CurentWorkItem = this.CurChannelLoader.AddLEQUIPESubCat;
                            }

                            // The emission list is made visible immediately, before the queued
                            // L'Equipe job has run.
                            cbbEmission.Visibility = Visibility.Visible;
                            #endregion
                            break;

                        case "ES":

                            #region Comportements des émissions pour Eurosport

                            WorkItemParam = cbbCategorie.SelectedValue.ToString();
                            //Méthode avec smartThreadPool
                            if (this.smartThreadPool.IsIdle)
                            {
                                this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddESItem, this.WorkItemParam);
                            }
                            else
                            {
                                wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                this.CurentWorkItem = this.CurChannelLoader.AddESItem;
                            }

                            #endregion

                            break;

                        case "TOU":

                            #region Comportements des émissions pour Radio-Canada

                            WorkItemParam = cbbCategorie.SelectedValue.ToString();
                            //Méthode avec smartThreadPool
                            if (this.smartThreadPool.IsIdle)
                            {
                                this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddTOUItem, this.WorkItemParam);
                            }
                            else
                            {
                                wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                this.CurentWorkItem = this.CurChannelLoader.AddTOUItem;
                            }

                            #endregion

                            break;

                    }
                }
                catch (Exception exp)
                {
                    // The exception message goes to the log through its Dispatcher, followed by a
                    // generic message box.
                    LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), new object[] { exp.Message + Environment.NewLine });
                    MessageBox.Show("Erreur");
                }
            }
        }

        private void cbbEmission_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // An index of -1 means no selection, as after Items.Clear, and is ignored.
            if (cbbEmission.SelectedIndex != -1)
            {
                wig.OnIdle -= new WorkItemsGroupIdleHandler(wig_OnIdle);

                //Clean de la grille
                CleanGrid();
                resetThreads();

                // Only the levels below cbbEmission are reset; cbbEmission keeps its items.
                cbbEmission2.Items.Clear();
                cbbEmission2.Visibility = Visibility.Hidden;
                cbbEmission3.Items.Clear();
                cbbEmission3.Visibility = Visibility.Hidden;

                try
                {
                    switch (cbbChaine.SelectedValue.ToString())
                    {
                        case "M6Replay":
                        case "W9Replay":

                            #region Comportements des items pour M6/W9
                            // The +2 undoes the offset applied when cbbEmission was filled, so row
                            // 0 reads Items[2]. Each product is converted and added unless
                            // Grille.Items.Contains reports an equal EmissionHelper, which depends
                            // on how that class defines Equals.
                            foreach (produit p in ((categorie)CurChannelLoader.M6ReplayCatalogue.categorie[cbbCategorie.SelectedIndex].Items[cbbEmission.SelectedIndex + 2]).produit)
                            {
                                EmissionHelper Em = CurChannelLoader.Convert(p);
                                if (!Grille.Items.Contains(Em))
                                {
                                    Grille.Items.Add(Em);
                                }
                            }
                            #endregion

                            break;

                        case "FTV":

                            #region Comportements des items pour France 2,3,4 et O
                            // A second-level entry with children fills cbbEmission2. A leaf sends
                            // an object array of its id and region to AddFTVItem, so AddFTVItem
                            // receives either a bare id or this pair, depending on the level.
                            if (FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie != null)
                            {
                                cbbEmission2.Visibility = Visibility.Visible;
                                for (int i = 0; i < FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie.Length; i++)
                                {
                                    cbbEmission2.Items.Add(FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie[i].nom);
                                }
                            }
                            else if (FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie == null)
                            {
                                object[] dlparam = { FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].id, FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].region };

                                if (this.smartThreadPool.IsIdle)
                                {
                                    // The array is passed directly here. WorkItemParam is set only
                                    // in the parked branch, where wig_OnIdle reads it.
                                    this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddFTVItem, dlparam);
                                }
                                else
                                {
                                    wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                    this.WorkItemParam = dlparam;
                                    this.CurentWorkItem = this.CurChannelLoader.AddFTVItem;
                                }
                            }
                            #endregion

                            break;

                        default:
                            // The remaining channels are dispatched by a second switch on the same
                            // key. Channels with no case there, such as V17, do nothing beyond the
                            // clearing above.
                            switch (cbbChaine.SelectedValue.ToString())
                            {
                                case "PLUZZ":

                                    #region Comportements des emissions pour France TV (4 et O)

                                    // PLUZZ sends the selected program's text itself as the loader
                                    // argument.
                                    this.WorkItemParam = cbbEmission.SelectedValue.ToString();
                                    //Méthode avec smartThreadPool
                                    if (this.smartThreadPool.IsIdle)
                                    {
                                        this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddPLUZZItem, this.WorkItemParam);
                                    }
                                    else
                                    {
                                        wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                        this.CurentWorkItem = this.CurChannelLoader.AddPLUZZItem;
                                    }
                                    #endregion

                                    break;

                                case "TF1":

                                    #region Comportements des emissions pour TF1


                                    // TF1 joins the category and program values with a slash, so
                                    // "a" and "b" give "a/b".
                                    this.WorkItemParam = cbbCategorie.SelectedValue.ToString() + "/" + cbbEmission.SelectedValue.ToString();
                                    //Méthode avec smartThreadPool
                                    if (this.smartThreadPool.IsIdle)
                                    {
                                        this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddTF1Item, this.WorkItemParam);
                                    }
                                    else
                                    {
                                        wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                        this.CurentWorkItem = this.CurChannelLoader.AddTF1Item;
                                    }
                                    #endregion
                                    break;

                                case "CPLUS":
                                    #region Comportements des emissions pour Canal +

                                    // Takes the second '_'-separated segment of the item name, so
                                    // "Cat_42" gives "42".
                                    this.WorkItemParam = cbbEmission.SelectedValue.ToString().Split(new char[] { '_' })[1];
                                    //Méthode avec smartThreadPool
                                    if (this.smartThreadPool.IsIdle)
                                    {
                                        this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddCPLUSItem, this.WorkItemParam);
                                    }
                                    else
                                    {
                                        wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                        this.CurentWorkItem = this.CurChannelLoader.AddCPLUSItem;
                                    }
                                    #endregion

                                    break;

                                case "LEQUIPE":

                                    #region Comportements des émissions pour Equipes TV

                                    this.WorkItemParam = cbbEmission.SelectedValue.ToString();
                                    //Méthode avec smartThreadPool
                                    if (this.smartThreadPool.IsIdle)
                                    {
                                        this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddLEQUIPEItem, this.WorkItemParam);
                                    }
                                    else
                                    {
                                        wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                        this.CurentWorkItem = this.CurChannelLoader.AddLEQUIPEItem;
                                    }
                                    // The emission list stays shown after the L'Equipe item job is
                                    // queued.
                                    cbbEmission.Visibility = Visibility.Visible;
                                    #endregion
                                    break;


                            }

                            break;
                    }
                }
                catch (Exception exp)
                {
                    MessageBox.Show("Erreur");
                    LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), new object[] { exp.Message + Environment.NewLine });
                }
            }
        }

        private void cbbEmission2_SelectionChanged(object sender, RoutedEventArgs e)
        {

            // Only FTV has a third level. For other channels, this handler just clears the grid
            // and cbbEmission3.
            if (this.cbbEmission2.SelectedIndex != -1)
            {
                wig.OnIdle -= new WorkItemsGroupIdleHandler(wig_OnIdle);
                //Clean de la grille
                CleanGrid();
                resetThreads();

                cbbEmission3.Items.Clear();
                cbbEmission3.Visibility = Visibility.Hidden;

                try
                {
                    switch (cbbChaine.SelectedValue.ToString())
                    {
                        case "FTV":

                            #region Comportements des items pour France TV (2, 3 et O)
                            // At this level, a leaf queues AddFTVItem with its id alone. Otherwise
                            // its children fill cbbEmission3.
                            if (FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie[cbbEmission2.SelectedIndex].souscategorie == null)
                            {

                                WorkItemParam = FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie[cbbEmission2.SelectedIndex].id;
                                //Méthode avec smartThreadPool
                                if (this.smartThreadPool.IsIdle)
                                {
                                    this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddFTVItem, this.WorkItemParam);
                                }
                                else
                                {
                                    wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                                    this.CurentWorkItem = this.CurChannelLoader.AddFTVItem;
                                }
                            }
                            else
                            {
                                cbbEmission3.Visibility = Visibility.Visible;
                                for (int i = 0; i < FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie[cbbEmission2.SelectedIndex].souscategorie.Length; i++)
                                {
                                    cbbEmission3.Items.Add(FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie[cbbEmission2.SelectedIndex].souscategorie[i].nom);
                                }
                            }
                            #endregion
                            break;
                    }
                }
                catch (Exception exp)
                {
                    MessageBox.Show("Erreur");
                    LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), new object[] { exp.Message + Environment.NewLine });
                }
            }
        }

        private void cbbEmission3_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers, the grid is cleared and loaders are stopped before the -1
            // and channel checks. Any selection change here, including one to -1, empties the
            // grid.
            wig.OnIdle -= new WorkItemsGroupIdleHandler(wig_OnIdle);
            //Clean de la grille
            CleanGrid();
            resetThreads();

            try
            {
                if ((cbbEmission3.SelectedIndex != -1) && (cbbChaine.SelectedValue.ToString() == "FTV")) // France 2,3,4,O : Emission > émission > sous catégorie
                {
                    // Fourth-level entries are always treated as leaves, and their id goes to
                    // AddFTVItem.
                    WorkItemParam = FTVCatalogue.FTcategorie[cbbCategorie.SelectedIndex].souscategorie[cbbEmission.SelectedIndex].souscategorie[cbbEmission2.SelectedIndex].souscategorie[cbbEmission3.SelectedIndex].id;
                    //Méthode avec smartThreadPool
                    if (this.smartThreadPool.IsIdle)
                    {
                        this.CurentWir = this.wig.QueueWorkItem(this.CurChannelLoader.AddFTVItem, this.WorkItemParam);
                    }
                    else
                    {
                        wig.OnIdle += new WorkItemsGroupIdleHandler(wig_OnIdle);
                        this.CurentWorkItem = this.CurChannelLoader.AddFTVItem;
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("Erreur");
                LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), new object[] { exp.Message + Environment.NewLine });
            }
        }


        /// <summary>
        /// Asks the loader to stop only when the pool has a job running. The count label gets the
        /// grid's row count: blank after CleanGrid, but "12" for a 12-row grid when called from
        /// Stop, which does not clear it.
        /// </summary>
        private void resetThreads()
        {
            if (!this.smartThreadPool.IsIdle)
            {
                this.CurChannelLoader.stop();
            }
            lblCurentVideo.Content = (Grille.Items.Count != 0) ? Grille.Items.Count.ToString() : "";
            // lblNumVideo is blanked, so an integer must be written back into it before
            // UpdateNumVideoInt is used.
            lblNumVideo.Content = "";
        }

        //Evenement de liste déroulante : changement de chaine (au chargement)
        private void cbbChaine_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Records the index and shows only the category level before reloading. reload then
            // hides the lower levels again, and for Arte, Gulli and TMC it also hides the category
            // list.
            intCurChaine = cbbChaine.SelectedIndex;
            cbbCategorie.Visibility = Visibility.Visible;
            cbbEmission.Visibility = Visibility.Hidden;
            cbbEmission2.Visibility = Visibility.Hidden;
            cbbEmission3.Visibility = Visibility.Hidden;

           reload();
        }


        //Evenement de changement de items séléctionnés
        private void Grille_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Any grid selection enables and shows both context menus.
            ctxGrille.IsEnabled = true;
            ctxGrille2.IsEnabled = true;
            ctxGrille.Visibility = Visibility.Visible;
            ctxGrille2.Visibility = Visibility.Visible;
            // Row details appear for a single selected row and are collapsed when several rows are
            // selected.
            if (Grille.SelectedItems.Count > 1)
            {
                Grille.RowDetailsVisibilityMode = Microsoft.Windows.Controls.DataGridRowDetailsVisibilityMode.Collapsed;
            }
            else
            {
                Grille.RowDetailsVisibilityMode = Microsoft.Windows.Controls.DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
            }
        }


        //Evenement du context menu (permets des actions sur la grille2)
        private void ctxEmissionHandler(object sender, RoutedEventArgs e)
        {
            // Download starts for the single SelectedItem. The row moves into Grille2 only if
            // Downloading is true afterwards, so a download that did not start stays out of the
            // list.
            if (e.Source == this.DOWNLOAD)
            {
                ((EmissionHelper)Grille.SelectedItem).Download();
                if (((EmissionHelper)Grille.SelectedItem).Downloading)
                {
                    Grille2.Items.Add(Grille.SelectedItem);
                }
            }
            else if (e.Source == ctxUrl)
            {
                // Clipboard.SetText replaces the clipboard each time, so with several rows
                // selected only the last URL enumerated remains. Rows without a URL are skipped.
                foreach (EmissionHelper Em in Grille.SelectedItems)
                {
                    if (Em.VideoUrl != null)
                    {
                        System.Windows.Clipboard.SetText(Em.VideoUrl);
                    }
                }
            }
            else if (e.Source == this.ctxPreview)
            {
                try
                {
                    // Preview works on Grille2. A file that already exists on disk is opened with
                    // its associated program. A null path logs that loading has not begun. A set
                    // path with no file yet does nothing.
                    foreach (EmissionHelper Em in Grille2.SelectedItems)
                    {
                        if (File.Exists(Em.DownloadPath))
                        {
                            Process Preview = new Process();
                            Preview.StartInfo.FileName = Em.DownloadPath;
                            Preview.Start();
                            Preview.Close();
                        }
                        else if (Em.DownloadPath == null)
                        {
                            LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), new object[] { "Chargement non debuté ! Aperçu indisponible" + Environment.NewLine });
                        }
                    }
                }
                catch (Exception exp)
                {
                    LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), new object[] { exp.Message + Environment.NewLine });
                }
            }
            // This is a separate if rather than else-if. Cancel kills the selected download in
            // Grille2 and removes it from the list, and does nothing when no row is selected.
            if ((e.Source == this.CANCEL) && Grille2.SelectedItem != null)
            {
                ((EmissionHelper)Grille2.SelectedItem).KillDownload();
                Grille2.Items.Remove(Grille2.SelectedItem);
            }
        }

        private void imgShutDown_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every download listed in Grille2 is killed before the application shuts down.
            foreach (EmissionHelper Em in Grille2.Items)
            {
                Em.KillDownload();
            }
            System.Windows.Application.Current.Shutdown();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
           // Normal becomes Maximized; any other state, including Maximized, returns to Normal.
           if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        private void image3_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void image4_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The About dialog is modal, so the main window waits until it closes.
            About AboutForm = new About();
            AboutForm.ShowDialog();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is down, the state WPF requires for it
            // to move the window.
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void image5_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the log: Hidden becomes Visible, and Visible or Collapsed becomes Hidden.
            LogWindow.Visibility = (LogWindow.Visibility != Visibility.Hidden) ? Visibility.Hidden : Visibility.Visible;
        }

        private void image2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // M6 and W9 open the same M6Config dialog; FTV, V17, TF1 and ARTE7 have their own, and
            // other channels open nothing.
            if (cbbChaine.SelectedValue != null)
            {
                if (cbbChaine.SelectedValue.ToString() == "M6Replay")
                {
                    M6Config M6ConfigWindow = new MediaCUB.M6Config();
                    M6ConfigWindow.ShowDialog();
                }
                else if (cbbChaine.SelectedValue.ToString() == "W9Replay")
                {
                    M6Config M6ConfigWindow = new MediaCUB.M6Config();
                    M6ConfigWindow.ShowDialog();
                }
                else if (cbbChaine.SelectedValue.ToString() == "FTV")
                {
                    FTVConfig FTVConfigWindow = new MediaCUB.FTVConfig();
                    FTVConfigWindow.ShowDialog();
                }
                else if (cbbChaine.SelectedValue.ToString() == "V17")
                {
                    V17Config V17ConfigWindow = new MediaCUB.V17Config();
                    V17ConfigWindow.ShowDialog();
                }
                else if (cbbChaine.SelectedValue.ToString() == "TF1")
                {
                    TF1Config TF1ConfigWindow = new MediaCUB.TF1Config();
                    TF1ConfigWindow.ShowDialog();
                }
                else if (cbbChaine.SelectedValue.ToString() == "ARTE7")
                {
                    ARTEConfig ARTEConfigWindow = new MediaCUB.ARTEConfig();
                    ARTEConfigWindow.ShowDialog();
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The loader is stopped first. Then the shutdown handler kills every download and ends
            // the application; it receives null arguments, which it never reads.
            if (CurChannelLoader != null)
            {
                CurChannelLoader.stop();
            }

            imgShutDown_MouseDown(null, null);
        }

        private void btDl_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Expects a boxed bool. True shows the wait cursor; false sets Cursor to null, which
        /// removes the window's own cursor override.
        /// </summary>
        public void WaitCursor(object booWait)
        {
            this.Cursor = ((bool)booWait) ? Cursors.Wait : null;
        }

        public void UpdateNumVideoString(string S)
        {
            lblNumVideo.Content = S;
        }

        /// <summary>
        /// Adds i to the integer currently shown, so "3" with i = 2 becomes 5. The label must hold
        /// integer text, e.g. one set through UpdateNumVideoString after resetThreads blanks it.
        /// </summary>
        public void UpdateNumVideoInt(int i)
        {
            lblNumVideo.Content = int.Parse(lblNumVideo.Content.ToString()) + i;
        }

        public void UpdateCurVideoString(string S)
        {
            lblCurentVideo.Content = S;
        }

        private void Stop_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stop only calls resetThreads, so rows already loaded stay in the grid and the count
            // label shows how many there are.
            resetThreads();
        }

        private void Grille_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking adds the selected row to Grille2 first, then calls Download on the
            // last row of Grille2, which is that row. Unlike the context menu, the row stays
            // listed even if the download does not start.
            if (((Microsoft.Windows.Controls.DataGrid)sender).SelectedItems.Count > 0)
            {
                Grille2.Items.Add(Grille.SelectedItem);
                ((EmissionHelper)Grille2.Items[Grille2.Items.Count - 1]).Download();
            }
        }

        private void btPX_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the general Config dialog modally.
            Config ConfigForm = new Config();
            ConfigForm.ShowDialog();
        }
    }
}
