/*
 * Keeps all user-scoped settings in one synchronized instance, reached through Default. Each
 * property reads and writes the ApplicationSettingsBase store under a key equal to its own name,
 * and changes are written only when Save is called. The first region holds the download folder,
 * the proxy, the rtmpdump socks proxy and the update address. The second region holds the
 * addresses each channel's catalogue or video data comes from.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace MediaCUB.Properties
{
    /// <summary>
    /// Réglages de l'utilisateur (enregistrés par Save())
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access to its properties is thread-safe, and the
        /// static initializer creates it once per process.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        #region Réglages généraux

        /// <summary>
        /// Each indexer key must equal its property name, because ApplicationSettingsBase looks
        /// settings up by name. The default "." is a relative path meaning the current directory.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue(".")]
        public string DownloadFolder { get { return (string)this["DownloadFolder"]; } set { this["DownloadFolder"] = value; } }

        /// <summary>
        /// When this is empty, GetProxy falls back to the system proxy.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string MediaCUBProxy { get { return (string)this["MediaCUBProxy"]; } set { this["MediaCUBProxy"] = value; } }

        /// <summary>
        /// Credentials are attached only when this is non-empty, with the password taken from
        /// MediaCUBProxyPass.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string MediaCUBProxyUser { get { return (string)this["MediaCUBProxyUser"]; } set { this["MediaCUBProxyUser"] = value; } }

        //Mot de passe chiffré (Crypto.EncryptString)
        [UserScopedSetting, DefaultSettingValue("")]
        public string MediaCUBProxyPass { get { return (string)this["MediaCUBProxyPass"]; } set { this["MediaCUBProxyPass"] = value; } }

        //Proxy socks "hôte:port" donné à rtmpdump (-S)
        [UserScopedSetting, DefaultSettingValue("")]
        public string RtmpDumpHost { get { return (string)this["RtmpDumpHost"]; } set { this["RtmpDumpHost"] = value; } }

        /// <summary>
        /// DetectNewVersion reads the text file here, expecting the version on the first line and
        /// the download address on the second.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string UpdateUrl { get { return (string)this["UpdateUrl"]; } set { this["UpdateUrl"] = value; } }

        #endregion

        #region Adresses des chaines

        [UserScopedSetting, DefaultSettingValue("")]
        public string TF1HomeUrl { get { return (string)this["TF1HomeUrl"]; } set { this["TF1HomeUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TF1WatInterface { get { return (string)this["TF1WatInterface"]; } set { this["TF1WatInterface"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TF1GetUrlParam { get { return (string)this["TF1GetUrlParam"]; } set { this["TF1GetUrlParam"] = value; } }

        /// <summary>
        /// The collection is stored as XML, and the "&lt;ArrayOfString /&gt;" default gives an
        /// empty collection rather than null.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("<ArrayOfString />")]
        public StringCollection TF1AddCat { get { return (StringCollection)this["TF1AddCat"]; } set { this["TF1AddCat"] = value; } }

        /// <summary>
        /// M6Config writes both catalogue addresses, and the catalogue classes describe each one's
        /// XML as a template_exportation.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string M6CatalogueUrl { get { return (string)this["M6CatalogueUrl"]; } set { this["M6CatalogueUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string W9CatalogueUrl { get { return (string)this["W9CatalogueUrl"]; } set { this["W9CatalogueUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PLUZZListeUrl { get { return (string)this["PLUZZListeUrl"]; } set { this["PLUZZListeUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PLUZZEmissionUrl { get { return (string)this["PLUZZEmissionUrl"]; } set { this["PLUZZEmissionUrl"] = value; } }

        /// <summary>
        /// FTVConfig writes this address.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FTVConfigUrl { get { return (string)this["FTVConfigUrl"]; } set { this["FTVConfigUrl"] = value; } }

        /// <summary>
        /// This address points to the INIT_PLAYER document that lists thématiques and their
        /// sélections.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CPLUSInitUrl { get { return (string)this["CPLUSInitUrl"]; } set { this["CPLUSInitUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CPLUSSelectionUrl { get { return (string)this["CPLUSSelectionUrl"]; } set { this["CPLUSSelectionUrl"] = value; } }

        /// <summary>
        /// This address and V17StructureUrl are used together, because structure folders refer to
        /// media only by the mediaID found in the medias list.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string V17MediasUrl { get { return (string)this["V17MediasUrl"]; } set { this["V17MediasUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string V17StructureUrl { get { return (string)this["V17StructureUrl"]; } set { this["V17StructureUrl"] = value; } }

        /// <summary>
        /// ARTEConfig writes this address, and the list it points to is read as videos.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ARTEUrl { get { return (string)this["ARTEUrl"]; } set { this["ARTEUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string GULLIUrl { get { return (string)this["GULLIUrl"]; } set { this["GULLIUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TMCUrl { get { return (string)this["TMCUrl"]; } set { this["TMCUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ESUrl { get { return (string)this["ESUrl"]; } set { this["ESUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LEQUIPEUrl { get { return (string)this["LEQUIPEUrl"]; } set { this["LEQUIPEUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TOUUrl { get { return (string)this["TOUUrl"]; } set { this["TOUUrl"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TOUswfVfy { get { return (string)this["TOUswfVfy"]; } set { this["TOUswfVfy"] = value; } }

        #endregion
    }
}
