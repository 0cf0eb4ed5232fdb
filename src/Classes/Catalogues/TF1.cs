using System;

namespace MediaCUB.TF1
{
    /// <summary>
    /// Fiche JSON d'une vidéo WAT (TF1WatInterface + id + TF1GetUrlParam), lue par JavaScriptSerializer
    /// </summary>
    public class WatJson
    {
        public int id;
        public string title;
        public int views;
        public bool expl;
        public string embedkey;
        public string type;
        public string owner;
        public string homeurl;
        public string preview;
        public string description;
        /// <summary>
        /// A record without an hdurl field keeps this empty string rather than null when it is
        /// passed to WatObject.
        /// </summary>
        public string hdurl = "";
        public string url;
        public Int64 duration;
        public int width;
        public int height;
    }
}
