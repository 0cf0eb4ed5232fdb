/*
 * Maps the Canal+ player configuration for XmlSerializer as two levels: thématiques, each with an
 * ID and NOM, and within each thématique its sélections with their own ID and NOM.
 */
using System.Xml.Serialization;

namespace CPLUS
{
    /// <summary>
    /// Configuration Canal + (CPLUSInitUrl) : thématiques et leurs sélections
    /// </summary>
    public class INIT_PLAYER
    {
        /// <summary>
        /// XmlArrayItem expects the entries inside a wrapping THEMATIQUES element, with one
        /// THEMATIQUE child per entry.
        /// </summary>
        [XmlArrayItem("THEMATIQUE")]
        public INIT_PLAYERTHEMATIQUESTHEMATIQUE[] THEMATIQUES;
    }

    public class INIT_PLAYERTHEMATIQUESTHEMATIQUE
    {
        public string ID;
        public string NOM;

        [XmlArrayItem("SELECTION")]
        public INIT_PLAYERTHEMATIQUESTHEMATIQUESELECTIONSSELECTION[] SELECTIONS;
    }

    public class INIT_PLAYERTHEMATIQUESTHEMATIQUESELECTIONSSELECTION
    {
        public string ID;
        public string NOM;
    }
}
