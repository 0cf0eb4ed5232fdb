using System.Xml.Serialization;

namespace PLUZZ
{
    /// <summary>
    /// Liste des émissions France TV (PLUZZListeUrl)
    /// </summary>
    public class listeAutocompletion
    {
        [XmlElement("item")]
        public listeAutocompletionItem[] Items;
    }

    public class listeAutocompletionItem
    {
        [XmlAttribute]
        public string chaine_principale;

        [XmlText]
        public string Value;
    }
}
