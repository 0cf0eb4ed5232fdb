/*
 * Holds one video entry's metadata, normalizing two values in the constructor: the HD URL is
 * trimmed or kept depending on its scheme, and the duration in seconds becomes "mm:ss" text.
 * Everything else is stored as given and exposed through plain get/set properties, and ToString
 * returns the title so a list control shows it directly.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Security.Cryptography;
using System.Windows;

namespace MediaCUB
{
    public class WatObject
    {
        int _id;
        string _title;
        int _views;
        bool _explicit;
        string _embedkey;
        string _type;
        string _owner;
        string _homeurl;
        string _preview;
        string _description;
        string _hdurl;
        string _url;
        string _duration;
        int _width;
        int _height;
        string _datedifusion;

        public WatObject(int id, string title, int views, bool expl, string embedkey, string type, string owner, string homeurl, string preview, string description, string hdurl, string url, Int64 duration, int width, int height)
        {
            _id = id;
            _title = title;
            _views = views;
            _explicit = expl;
            _embedkey = embedkey;
            _type = type;
            _owner = owner;
            _homeurl = homeurl;
            _preview = preview;
            _description = description;
            if ((hdurl != "") && (hdurl.StartsWith("rtmp")))
            {
                try
                {
                    _hdurl = hdurl.Split(',')[1].Split('?')[0];
                }
                catch { }
            }
            else if ((hdurl != "") && (hdurl.StartsWith("http")))
                _hdurl = hdurl;

            _url = url;
            // Int64 text is never empty, so this always runs; 125 s gives "02:05", and only the
            // last two digits of the minutes are kept.
            if (duration.ToString() != "")
            {
                string min = "00" + (duration / 60).ToString();
                string sec = "00" + (duration % 60).ToString();
                _duration = min.Substring(min.Length - 2) + ":" + sec.Substring(sec.Length - 2);
            }
            _width = width;
            _height = height;
        }

        public int Id { get { return _id; } set { _id = value; } }
        public string Title { get { return _title; } set { _title = value; } }
        public int Views { get { return _views; } set { _views = value; } }
        public bool Explicit { get { return _explicit; } set { _explicit = value; } }
        public string Embedkey{ get { return _embedkey; } set  { _embedkey = value; }}
        public string Type { get { return _type; } set { _type = value; } }
        public string Owner { get { return _owner; } set { _owner = value; } }
        public string Homeurl { get { return _homeurl;}set { _homeurl =value;}}
        public string Preview { get { return _preview; } set { _preview = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public string Url { get { return _url; } set { _url = value; } }
        public string HDUrl { get { return _hdurl; } set { _hdurl = value; } }
        public string Duration { get { return _duration; } set { _duration = value; } }
        public int Width { get { return _width; } set { _width = value; } }
        public int Height { get { return _height; } set { _height = value; } }

        public override string ToString()
        {
            try
            {
                return this.Title;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public string DateDiffusion { get { return _datedifusion; } set { _datedifusion = value; } }
    }
}
