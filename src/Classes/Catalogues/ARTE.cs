/*
 * Describes, for XmlSerializer, an ARTE video list in which each repeated video element becomes
 * one entry, with every field kept as raw text.
 */
using System.Xml.Serialization;

namespace MediaCUB.ARTE
{
    /// <summary>
    /// Vidéos Arte (ARTEUrl)
    /// </summary>
    public class videos
    {
        [XmlElement("video")]
        public video[] video;
    }

    public class video
    {
        public string title;
        public string date;
        public string resume;
        public string image;
        public string url;
        public string duration;
    }
}
