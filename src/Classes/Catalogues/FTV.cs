using System.Xml.Serialization;

namespace MediaCUB.FTV
{
    /// <summary>
    /// Configuration France TV Info (FTVConfigUrl) : adresse du catalogue, adresse des vidéos ({0} id, {1} région)
    /// </summary>
    public class configuration
    {
        public string catalogue;
        public string videos;
    }

    public class catalogue
    {
        [XmlElement("FTcategorie")]
        public FTcategorie[] FTcategorie;
    }

    public class FTcategorie
    {
        public string id;
        public string nom;
        public string region;

        [XmlElement("souscategorie")]
        public FTcategorie[] souscategorie;
    }
}
