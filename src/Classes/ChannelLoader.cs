/*
 * Loads a channel's catalogue or video list from the web and pushes the results into the main
 * window. Every public method that returns object passes its body to Run, which clears the stop
 * flag, shows the wait cursor, writes any exception message to the log window and returns null.
 * Load*Config methods set Value to the current channel, read a catalogue (typed XML through
 * XmlSerializer, or RSS through XmlDocument) and usually clear and refill the category list.
 * Add*Item methods read one feed and turn each item into an EmissionHelper through Convert and
 * AddVideo. Each window update goes through Dispatcher.Invoke, so the pool thread waits until the
 * window has applied it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Chargeur de la chaine courante : chaque méthode object X(object param) est un travail du pool
    /// (WorkItemCallback) qui lit les adresses des réglages et remplit Window1 par son Dispatcher
    /// </summary>
    public class ChannelLoader
    {
        /// <summary>
        /// Singletons taken when the loader is built; every update in this class goes to these two
        /// windows.
        /// </summary>
        Window1 MainWindow = Window1.GetInstance();
        term LogWindow = term.GetInstance();

        /// <summary>
        /// Volatile because stop() can be called from another thread while a pool job reads the
        /// flag between items.
        /// </summary>
        volatile bool _stop;
        /// <summary>
        /// Set at the start of each Load job; Convert(XmlNode) reads it to give LEQUIPE and TOU
        /// their own file name and check behaviour.
        /// </summary>
        string _value;

        /// <summary>
        /// Filled by LoadV17Config and LoadM6Config and kept as the last catalogues read.
        /// </summary>
        public MediaCUB.V17.medias V17Medias;
        public MediaCUB.V17.structure V17Structure;
        public template_exportation M6ReplayCatalogue;

        /// <summary>
        /// The body that Run executes inside its try block.
        /// </summary>
        private delegate void Work();

        /// <summary>
        /// Chaine courante ("TOU", "LEQUIPE"...)
        /// </summary>
        public string Value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// Arrête la liste en cours
        /// </summary>
        public void stop()
        {
            // Only the loops check the flag, before each item; Run resets it when the next job
            // starts, so a stop sent before a job starts has no effect on it.
            _stop = true;
        }

        #region Chargement des chaines

        public object LoadM6Config(object param)
        {
            return Run(delegate
            {
                // Any param other than "M6" picks the W9 address; with "W9", Value becomes
                // "W9Replay".
                Value = param + "Replay";
                M6ReplayCatalogue = Read<template_exportation>((string)param == "M6" ? Settings.Default.M6CatalogueUrl : Settings.Default.W9CatalogueUrl);
                CleanCat();
                foreach (categorie c in M6ReplayCatalogue.categorie)
                {
                    // The first element of Items is cast to string and shown; a non-string first
                    // element throws, and Run logs the message and ends the job.
                    AddCat((string)c.Items[0]);
                }
            });
        }

        public object LoadPLUZZConfig(object param)
        {
            return Run(delegate
            {
                Value = "PLUZZ";
                MainWindow.PLUZZConfig = Read<PLUZZ.listeAutocompletion>(Settings.Default.PLUZZListeUrl);
                List<string> chaines = new List<string>();
                CleanCat();
                foreach (PLUZZ.listeAutocompletionItem p in MainWindow.PLUZZConfig.Items)
                {
                    // Skips items with no chaine_principale and repeated names; three items for
                    // one channel plus one item with no channel give a single category.
                    if ((p.chaine_principale != null) && !chaines.Contains(p.chaine_principale))
                    {
                        chaines.Add(p.chaine_principale);
                        AddCat(p.chaine_principale);
                    }
                }
            });
        }

        public object LoadFTVConfig(object param)
        {
            return Run(delegate
            {
                Value = "FTV";
                MainWindow.FTVConfig = Read<MediaCUB.FTV.configuration>(Settings.Default.FTVConfigUrl);
                // Two requests in order: the configuration supplies the catalogue address, so it
                // must be read first.
                MainWindow.FTVCatalogue = Read<MediaCUB.FTV.catalogue>(MainWindow.FTVConfig.catalogue);
                CleanCat();
                foreach (MediaCUB.FTV.FTcategorie c in MainWindow.FTVCatalogue.FTcategorie)
                {
                    // Only top-level names are added; souscategorie entries are not listed here.
                    AddCat(c.nom);
                }
            });
        }

        public object LoadCPLUSConfig(object param)
        {
            return Run(delegate
            {
                Value = "CPLUS";
                MainWindow.CplusConfig = Read<CPLUS.INIT_PLAYER>(Settings.Default.CPLUSInitUrl);
                CleanCat();
                foreach (CPLUS.INIT_PLAYERTHEMATIQUESTHEMATIQUE t in MainWindow.CplusConfig.THEMATIQUES)
                {
                    AddCat(t.NOM);
                }
            });
        }

        public object LoadV17Config(object param)
        {
            return Run(delegate
            {
                Value = "V17";
                V17Medias = Read<MediaCUB.V17.medias>(Settings.Default.V17MediasUrl);
                V17Structure = Read<MediaCUB.V17.structure>(Settings.Default.V17StructureUrl);
                CleanCat();
                foreach (MediaCUB.V17.folder f in V17Structure.Items)
                {
                    AddCat(f.name);
                }
            });
        }

        public object LoadTF1Config(object param)
        {
            return Run(delegate
            {
                Value = "TF1";
                CleanCat();
                // Feed items become categories with Name = title and Id = link, then each
                // TF1AddCat entry is added with the same string as Name and Id.
                AddRssList(Settings.Default.TF1HomeUrl, new Window1.AddObjCatCallBack(MainWindow.AddObjCat));
                foreach (string cat in Settings.Default.TF1AddCat)
                {
                    MainWindow.Dispatcher.Invoke(new Window1.AddObjCatCallBack(MainWindow.AddObjCat), new { Name = cat, Id = cat });
                }
            });
        }

        public object LoadArteConfig(object param)
        {
            return Run(delegate
            {
                Value = "ARTE7";
                MediaCUB.ARTE.videos videos = Read<MediaCUB.ARTE.videos>(Settings.Default.ARTEUrl);
                // ARTE has no category step: the counter is reset and every video is added
                // directly, and the category list is not cleared.
                MainWindow.Dispatcher.Invoke(new Window1.UpdateNumVideoStringCallBack(MainWindow.UpdateNumVideoString), "0");
                foreach (MediaCUB.ARTE.video v in videos.video)
                {
                    if (_stop)
                        break;
                    AddVideo(Convert(v));
                }
            });
        }

        public object LoadGULLIConfig(object param)
        {
            // GULLI and TMC feeds are video lists, so they go straight to AddRssVideos.
            return Run(delegate { Value = "GULLI"; AddRssVideos(Settings.Default.GULLIUrl); });
        }

        public object LoadTMCConfig(object param)
        {
            return Run(delegate { Value = "TMC"; AddRssVideos(Settings.Default.TMCUrl); });
        }

        public object LoadESConfig(object param)
        {
            return Run(delegate { Value = "ES"; AddRssCategories(Settings.Default.ESUrl); });
        }

        public object LoadLEQUIPEConfig(object param)
        {
            return Run(delegate { Value = "LEQUIPE"; AddRssCategories(Settings.Default.LEQUIPEUrl); });
        }

        public object LoadTOUConfig(object param)
        {
            return Run(delegate { Value = "TOU"; AddRssCategories(Settings.Default.TOUUrl); });
        }

        #endregion

        #region Chargement des émissions et des vidéos

        /// <summary>
        /// param : l'id, ou { id, région }
        /// </summary>
        public object AddFTVItem(object param)
        {
            // A single id becomes { id, "" }, so the videos template always gets two format
            // arguments and {1} becomes empty when no region is given.
            object[] ids = param as object[] ?? new object[] { param, "" };
            return Run(delegate { AddRssVideos(string.Format(MainWindow.FTVConfig.videos, ids)); });
        }

        public object AddPLUZZItem(object param)
        {
            // The emission name is escaped for the URL; spaces become %20 and & becomes %26.
            return Run(delegate { AddRssVideos(string.Format(Settings.Default.PLUZZEmissionUrl, Uri.EscapeDataString((string)param))); });
        }

        public object AddCPLUSItem(object param)
        {
            return Run(delegate { AddRssVideos(string.Format(Settings.Default.CPLUSSelectionUrl, param)); });
        }

        public object AddESItem(object param)
        {
            return Run(delegate { AddRssVideos((string)param); });
        }

        public object AddLEQUIPESubCat(object param)
        {
            // L'Equipe sub-categories go to the emission list through AddObjEm, not to the
            // category list.
            return Run(delegate { AddRssList((string)param, new Window1.AddObjEmCallBack(MainWindow.AddObjEm)); });
        }

        public object AddLEQUIPEItem(object param)
        {
            return Run(delegate { AddRssVideos((string)param); });
        }

        public object AddTOUItem(object param)
        {
            return Run(delegate { AddRssVideos((string)param); });
        }

        /// <summary>
        /// param : le chemin de la catégorie après TF1HomeUrl ; chaque guid du flux est un id WAT
        /// </summary>
        public object AddTF1Item(object param)
        {
            return Run(delegate
            {
                // Counter reset before the list, as in AddRssVideos.
                MainWindow.Dispatcher.Invoke(new Window1.UpdateNumVideoStringCallBack(MainWindow.UpdateNumVideoString), "0");
                foreach (XmlNode item in ReadRss(Settings.Default.TF1HomeUrl + param))
                {
                    if (_stop)
                        break;
                    MediaCUB.TF1.WatJson j;
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        // One extra JSON request per feed item; UTF-8 is set so accented titles
                        // decode. A failed request throws, so Run logs it and the remaining items
                        // are not added.
                        j = new JavaScriptSerializer().Deserialize<MediaCUB.TF1.WatJson>(client.DownloadString(Settings.Default.TF1WatInterface + Text(item, "guid") + Settings.Default.TF1GetUrlParam));
                    }
                    WatObject w = new WatObject(j.id, j.title, j.views, j.expl, j.embedkey, j.type, j.owner, j.homeurl, j.preview, j.description, j.hdurl, j.url, j.duration, j.width, j.height);
                    // The broadcast date comes from the RSS item, not from the JSON record.
                    w.DateDiffusion = Text(item, "pubDate");
                    AddVideo(Convert(w));
                }
            });
        }

        #endregion

        #region Conversions en EmissionHelper

        public EmissionHelper Convert(produit p)
        {
            // Each Convert maps one source record to an EmissionHelper, passes the record itself
            // along, and builds the file name from the title and the video address.
            return new EmissionHelper(p.nom, p.diffusion, p.fin, p.resume, p.image, FileName(p.nom, p.lien), p.lien, p.duree, null, null, p, null, false, null);
        }

        public EmissionHelper Convert(MediaCUB.V17.mediasMedia m)
        {
            return new EmissionHelper(m.title, m.date, null, m.description, m.image, FileName(m.title, m.video), m.video, m.duration, null, null, m, null, false, null);
        }

        public EmissionHelper Convert(MediaCUB.ARTE.video v)
        {
            return new EmissionHelper(v.title, v.date, null, v.resume, v.image, FileName(v.title, v.url), v.url, v.duration, null, null, v, null, false, null);
        }

        /// <summary>
        /// La vidéo TF1 : HDUrl, sinon Url
        /// </summary>
        public EmissionHelper Convert(WatObject w)
        {
            string video = string.IsNullOrEmpty(w.HDUrl) ? w.Url : w.HDUrl;
            // Only the TF1 conversion supplies width and height, as strings.
            return new EmissionHelper(w.Title, w.DateDiffusion, null, w.Description, w.Preview, FileName(w.Title, video), video, w.Duration, w.Width.ToString(), w.Height.ToString(), w, null, false, null);
        }

        /// <summary>
        /// Un item RSS : la vidéo est enclosure/@url ; L'Equipe nomme ses fichiers au téléchargement,
        /// Radio-Canada vérifie le swf (TOUswfVfy)
        /// </summary>
        public EmissionHelper Convert(XmlNode item)
        {
            string title = Text(item, "title");
            string video = Text(item, "enclosure/@url");
            // Missing nodes give "" through Text, so an item without enclosure gets video "" and,
            // outside LEQUIPE, a file name ending in .flv.
            return new EmissionHelper(title, Text(item, "pubDate"), null, Text(item, "description"), null, Value == "LEQUIPE" ? "" : FileName(title, video), video, null, null, null, item, null, Value == "TOU", Settings.Default.TOUswfVfy);
        }

        /// <summary>
        /// Le titre sans \/:*?"&lt;&gt;| et l'extension de l'adresse (.flv sans extension)
        /// </summary>
        internal static string FileName(string title, string video)
        {
            string extension = Path.GetExtension(video.Split('?')[0]);
            // Characters that are invalid in Windows file names are removed: "A/B: C?" with no
            // extension becomes "AB C.flv".
            return Regex.Replace(title, "[\\\\/:*?\"<>|]", "") + (extension == "" ? ".flv" : extension);
        }

        #endregion

        #region Outils

        /// <summary>
        /// Un travail du pool : curseur d'attente, et l'erreur éventuelle dans le journal
        /// </summary>
        object Run(Work work)
        {
            _stop = false;
            // The cursor is turned off after the catch as well, so it returns to normal after an
            // error; only the exception message reaches the log.
            MainWindow.Dispatcher.Invoke(new Window1.WaitCursorCallBack(MainWindow.WaitCursor), true);
            try
            {
                work();
            }
            catch (Exception exp)
            {
                LogWindow.Dispatcher.Invoke(new term.AddTextToLogCallBack(LogWindow.AddTextToLog), exp.Message + Environment.NewLine);
            }
            MainWindow.Dispatcher.Invoke(new Window1.WaitCursorCallBack(MainWindow.WaitCursor), false);
            // The pool callback result is always null; results reach the window only through the
            // dispatcher.
            return null;
        }

        static T Read<T>(string url)
        {
            using (WebClient client = new WebClient())
            using (Stream stream = client.OpenRead(url))
            {
                // The whole response is deserialized before the client and stream are disposed.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        static XmlNodeList ReadRss(string url)
        {
            XmlDocument doc = new XmlDocument();
            using (WebClient client = new WebClient())
            using (Stream stream = client.OpenRead(url))
            {
                doc.Load(stream);
            }
            // "//item" finds item elements at any depth, such as rss/channel/item.
            return doc.SelectNodes("//item");
        }

        static string Text(XmlNode item, string xpath)
        {
            XmlNode node = item.SelectSingleNode(xpath);
            // A missing node yields "" instead of null, so callers can concatenate and format
            // without checks.
            return node == null ? "" : node.InnerText;
        }

        void CleanCat()
        {
            MainWindow.Dispatcher.Invoke(new Window1.CleanCatCallBack(MainWindow.CleanCat));
        }

        void AddCat(string name)
        {
            MainWindow.Dispatcher.Invoke(new Window1.AddCatCallBack(MainWindow.AddCat), name);
        }

        /// <summary>
        /// Chaque item du flux devient { Name = title, Id = link } par add (AddObjCat ou AddObjEm)
        /// </summary>
        void AddRssList(string url, Delegate add)
        {
            foreach (XmlNode item in ReadRss(url))
            {
                if (_stop)
                    break;
                // The callback receives an anonymous object carrying Name and Id.
                MainWindow.Dispatcher.Invoke(add, new { Name = Text(item, "title"), Id = Text(item, "link") });
            }
        }

        void AddRssCategories(string url)
        {
            CleanCat();
            AddRssList(url, new Window1.AddObjCatCallBack(MainWindow.AddObjCat));
        }

        void AddRssVideos(string url)
        {
            // The displayed count starts at "0" for each new list and AddVideo then adds 1 per
            // item.
            MainWindow.Dispatcher.Invoke(new Window1.UpdateNumVideoStringCallBack(MainWindow.UpdateNumVideoString), "0");
            foreach (XmlNode item in ReadRss(url))
            {
                if (_stop)
                    break;
                AddVideo(Convert(item));
            }
        }

        void AddVideo(EmissionHelper Em)
        {
            // Three UI calls per video: add the row, add 1 to the count, show the current title.
            MainWindow.Dispatcher.Invoke(new Window1.AddHelperCallBack(MainWindow.AddHelper), Em);
            MainWindow.Dispatcher.Invoke(new Window1.UpdateNumVideoIntCallBack(MainWindow.UpdateNumVideoInt), 1);
            MainWindow.Dispatcher.Invoke(new Window1.UpdateCurVideoStringCallBack(MainWindow.UpdateCurVideoString), Em.NomEmission);
        }

        #endregion
    }
}
