/*
 * Maps two Virgin 17 feeds for XmlSerializer. The medias feed lists each video with its mediaID
 * and details. The structure feed groups videos into named folders that hold only mediaID
 * references, so a folder's videos are found by matching those IDs against the medias list.
 */
using System.Xml.Serialization;

namespace MediaCUB.V17
{
    /// <summary>
    /// Vidéos Virgin 17 (V17MediasUrl)
    /// </summary>
    public class medias
    {
        [XmlElement("media")]
        public mediasMedia[] Items;
    }

    public class mediasMedia
    {
        public string mediaID;
        public string title;
        public string description;
        public string date;
        public string image;
        public string video;
        public string duration;
    }

    /// <summary>
    /// Dossiers Virgin 17 (V17StructureUrl) : les mediaID de chaque dossier
    /// </summary>
    public class structure
    {
        [XmlElement("folder")]
        public folder[] Items;
    }

    public class folder
    {
        public string name;

        [XmlArrayItem("media")]
        public folderMedia[] medias;
    }

    public class folderMedia
    {
        public string mediaID;
    }
}
