/*
 * Maps the M6 and W9 catalogue for XmlSerializer as a tree of categorie nodes, where nested
 * categories can go to any depth and each node also lists its produit entries.
 */
using System.Xml.Serialization;

namespace MediaCUB
{
    /// <summary>
    /// Catalogue M6 / W9 (M6CatalogueUrl, W9CatalogueUrl)
    /// </summary>
    public class template_exportation
    {
        [XmlElement("categorie")]
        public categorie[] categorie;
    }

    /// <summary>
    /// Items : nom, image puis les sous-catégories
    /// </summary>
    public class categorie
    {
        /// <summary>
        /// Items keeps the nom, image and child categorie elements in document order.
        /// ItemsElementName gives, at the same index, which element each item came from, which is
        /// needed because nom and image are both strings.
        /// </summary>
        [XmlElement("nom", typeof(string))]
        [XmlElement("image", typeof(string))]
        [XmlElement("categorie", typeof(categorie))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName;

        [XmlElement("produit")]
        public produit[] produit;
    }

    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        nom,
        image,
        categorie,
    }

    public class produit
    {
        public string nom;
        public string resume;
        public string diffusion;
        public string fin;
        public string image;
        public string lien;
        public string duree;
    }
}
