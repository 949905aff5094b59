/*
 * Keeps a process-wide registry of WXL string tables per locale and picks the one used for
 * lookups. LoadConfiguration reads the WxlLocalization section of the bundle definition, eagerly
 * loads the default locale, and registers every other locale under its id and two-letter language
 * to be loaded lazily. The Locale setter, driven by UpdateLocale from the current UI culture,
 * selects a table by exact id, then language, then default. GetString and the text-direction
 * properties read that selection. WxlLocale wraps one base file plus queued extension files that
 * are merged into its WxlStringTable on first load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace CommonUtils
{
    /// <summary>
    /// Wxl Locale definition
    /// </summary>
    public class WxlLocale
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="localeId">The locale ID</param>
        /// <param name="wxlFile">The WXL file</param>
        public WxlLocale(string localeId, string wxlFile)
        {
            LocaleId = localeId;
            FilePath = wxlFile;
            IsLoaded = false;
            // Culture starts as the locale id; LoadXml replaces it with the file's Culture
            // attribute when present.
            StringTable = new WxlStringTable(localeId);
            Extensions = new Queue<string>();
        }

        /// <summary>
        /// Holds the locale ID
        /// </summary>
        public string LocaleId { get; private set; }
        /// <summary>
        /// Path of the WXL file
        /// </summary>
        public string FilePath { get; private set; }
        /// <summary>
        /// Table loaded or not
        /// </summary>
        public bool IsLoaded { get; private set; }
        /// <summary>
        /// Stores the string table
        /// </summary>
        public WxlStringTable StringTable { get; private set; }
        /// <summary>
        /// Extension WXL files waiting to be merged; LoadTable drains the queue so each file is
        /// read once.
        /// </summary>
        private Queue<string> Extensions;

        /// <summary>
        /// Init the message map
        /// </summary>
        public void InitErrorMessageMap()
        {
            //No need to do this, because the error codes are now in the WXL files.
        }

        /// <summary>
        /// Load locale string table
        /// </summary>
        public void LoadTable()
        {
            // The base file loads first, so extension strings replace base strings only where the
            // base entry is overridable.
            StringTable.LoadXmlFile(this.FilePath);

            while (Extensions.Count > 0)
            {
                string extFile = Extensions.Dequeue();
                StringTable.LoadXmlFile(extFile);
            }

            // Set even when a file failed to load, since LoadXmlFile logs errors instead of
            // throwing, so a failed load is not retried.
            IsLoaded = true;
        }

        /// <summary>
        /// Get the string value
        /// </summary>
        /// <param name="sId">String ID</param>
        /// <returns></returns>
        public string GetString(string sId)
        {
            // Loads on first use only; extensions queued after that are not applied by GetString,
            // which loads only while IsLoaded is false.
            if (!IsLoaded)
            {
                LoadTable();
            }

            return StringTable.GetString(sId);
        }

        /// <summary>
        /// Extend the locale string table with the extended-WXL file
        /// </summary>
        /// <param name="wxlFileExtended">The extended WXL file</param>
        public void Extend(string wxlFileExtended)
        {
            Extensions.Enqueue(wxlFileExtended);
        }
    }

    /// <summary>
    /// WXL string table localization support
    /// </summary>
    public static class WxlLocalization
    {
        /// <summary>
        /// Runs once before first use of the class; the registry starts empty and nothing is
        /// selected until LoadConfiguration.
        /// </summary>
        static WxlLocalization()
        {
            //Build the Locale table
            _Locales = new Dictionary<string, WxlLocale>(StringComparer.OrdinalIgnoreCase);
            _CurrentLocale = null;
            _CurrentLcid = null;
            _DefaultLocale = null;
            _DefaultLcid = null;
            _InitializeTLAMap();
        }

        private static void _InitializeTLAMap()
        {
            // Keys are lowercase and this map's comparer is case-sensitive, so LookupLegacyTLcid
            // lowers its input before lookup.
            _TLAMap = new Dictionary<string, string>();
            _TLAMap.Add("ar", "ARA");
            _TLAMap.Add("zh-hans", "CHS");
            _TLAMap.Add("zh-cn", "CHS");
            _TLAMap.Add("zh-hk", "CHT");
            _TLAMap.Add("zh-tw", "CHT");
            _TLAMap.Add("zh-hant", "CHT");
            _TLAMap.Add("cs", "CSY");
            _TLAMap.Add("da", "DAN");
            _TLAMap.Add("de", "DEU");
            _TLAMap.Add("el", "ELL");
            _TLAMap.Add("en", "ENU");
            _TLAMap.Add("es", "ESN");
            _TLAMap.Add("fi", "FIN");
            _TLAMap.Add("fr", "FRA");
            _TLAMap.Add("he", "HEB");
            _TLAMap.Add("hu", "HUN");
            _TLAMap.Add("it", "ITA");
            _TLAMap.Add("ja", "JPN");
            _TLAMap.Add("ko", "KOR");
            _TLAMap.Add("nl", "NLD");
            _TLAMap.Add("nb", "NOR");
            _TLAMap.Add("pl", "PLK");
            _TLAMap.Add("pt-br", "PTB");
            _TLAMap.Add("pt", "PTG");
            _TLAMap.Add("pt-pt", "PTG");
            _TLAMap.Add("ru", "RUS");
            _TLAMap.Add("sv", "SVE");
            _TLAMap.Add("th", "THA");
            _TLAMap.Add("tr", "TRK");
        }

        /// <summary>
        /// Locale name (en-us, en etc...). Setting the [Locale] property determines which locale to use. In most cases this will be the same as LocaleId. 
        /// </summary>
        public static string Locale
        {
            get { return _CurrentLcid; }
            set
            {
                // Setting the same id again is skipped, compared case-sensitively; a null value
                // throws on ToLower below.
                if (_CurrentLocale == null || (string.Compare(_CurrentLcid, value) != 0))
                {
                    //Try lookup exact value
                    string lowerValue = value.ToLower();
                    // _Locales ignores case, so de-DE and de-de find the same entry.
                    if (_Locales.ContainsKey(lowerValue))
                    {
                        _CurrentLcid = value;
                        _CurrentLocale = _Locales[lowerValue];
                    }
                    else if (lowerValue.Length >= 2 && _Locales.ContainsKey(lowerValue.Substring(0, 2)))
                    {
                        //Try language-only fallback
                        _CurrentLcid = value;
                        // Example: de-AT is not registered but de is, so de-AT is kept as
                        // _CurrentLcid while the table registered under de is used.
                        _CurrentLocale = _Locales[lowerValue.Substring(0, 2)];
                    }
                    else
                    {
                        // ok, use the default then
                        _CurrentLcid = _DefaultLcid;
                        // Reached when neither the exact id nor its first two letters are
                        // registered, and for any value shorter than two characters.
                        _CurrentLocale = _DefaultLocale;
                    }

                    // Non-default tables are loaded here the first time they are selected.
                    if (!_CurrentLocale.IsLoaded)
                    {
                        _CurrentLocale.LoadTable();
                    }
                }
            }
        }

        /// <summary>
        /// LCID value for the current language in BCP 47 format (e.g. "de-DE").
        /// </summary>
        public static string LocaleId
        {
            get
            {
                if (_CurrentLocale != null)
                {
                    // The table's own id, which can differ from Locale after a language fallback:
                    // de-DE for a requested de-AT.
                    return _CurrentLocale.LocaleId;
                }
                else
                {
                    return _DefaultLocale.LocaleId;
                }
            }
        }

        /// <summary>
        /// Return the suggested text direction.
        /// </summary>
        public static System.Windows.Forms.FlowDirection FlowDirection
        {
            get
            {
                // Needs a _CurrentLcid of at least two characters; the comparison is
                // case-sensitive, so only lowercase ar or he give right-to-left.
                string sLang = _CurrentLcid.Substring(0, 2);

                if ((string.Compare(sLang, "ar") == 0) ||
                    (string.Compare(sLang, "he") == 0))
                {
                    return System.Windows.Forms.FlowDirection.RightToLeft;
                }
                else
                {
                    return System.Windows.Forms.FlowDirection.LeftToRight;
                }
            }
        }

        /// <summary>
        /// Return the suggested text direction for message boxes.
        /// </summary>
        public static System.Windows.Forms.MessageBoxOptions MessageBoxFlow
        {
            get
            {
                // Same language test as FlowDirection.
                string sLang = _CurrentLcid.Substring(0, 2);

                if ((string.Compare(sLang, "ar") == 0) ||
                    (string.Compare(sLang, "he") == 0))
                {
                    return System.Windows.Forms.MessageBoxOptions.RightAlign | System.Windows.Forms.MessageBoxOptions.RtlReading;
                }
                else
                {
                    // 0 sets no message box options.
                    return (System.Windows.Forms.MessageBoxOptions)0;
                }
            }
        }

        /// <summary>
        /// Keyed case-insensitively by full locale id and by two-letter language; several keys can
        /// share one WxlLocale.
        /// </summary>
        private static Dictionary<string, WxlLocale> _Locales;
        private static WxlLocale _CurrentLocale;  //Current table
        /// <summary>
        /// The id last requested through Locale, kept even when a language fallback chose the
        /// table.
        /// </summary>
        private static string _CurrentLcid;   //Current lcid

        private static WxlLocale _DefaultLocale;
        private static string _DefaultLcid;

        private static Dictionary<string, string> _TLAMap;  //Maps Language (BCP-47 two character names) to TLA (Independent 3 character TLA 
        /// <summary>
        /// Aliases from one string id to another, consulted by GetString before the tables.
        /// </summary>
        private static Dictionary<string, string> _Variables = new Dictionary<string, string>();

        public static Dictionary<string, string> Variables
        {
            get { return _Variables; }
        }

        /// <summary>
        /// Load the WXL configuration from the bundle definition XML file
        /// </summary>
        /// <param name="bundleDefinitionXml">The bundle definition XML file</param>
        /// <param name="resourcesPath">The path of the WXL files</param>
        public static void LoadConfiguration(string bundleDefinitionXml, string resourcesPath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(bundleDefinitionXml);
            // Unlike the UWDBundleDefinition parsers, this path requires WxlLocalization directly
            // under a root UWDBundleDefinition element.
            XmlNode wxlLocalizationNode = xmlDoc.SelectSingleNode("/UWDBundleDefinition/WxlLocalization");
            if (wxlLocalizationNode == null)
            {
                throw new ArgumentNullException("wxlLocalizationNode");
            }

            // defaultLangId and defaultWxlFile are required, and file names are resolved relative
            // to resourcesPath.
            _DefaultLcid = wxlLocalizationNode.Attributes["defaultLangId"].Value;
            string defaultWxlFile = wxlLocalizationNode.Attributes["defaultWxlFile"].Value;
            string defaultExtendedWxlFile = null;

            XmlNode defaultExtendedWxlFileNode = wxlLocalizationNode.Attributes["defaultExtendedWxlFile"];

            defaultWxlFile = Path.Combine(resourcesPath, defaultWxlFile);

            if (defaultExtendedWxlFileNode != null)
            {
                defaultExtendedWxlFile = defaultExtendedWxlFileNode.Value;
                defaultExtendedWxlFile = Path.Combine(resourcesPath, defaultExtendedWxlFile);
            }
            if (File.Exists(defaultWxlFile))
            {
                _DefaultLocale = new WxlLocale(_DefaultLcid, defaultWxlFile);

                if (!string.IsNullOrEmpty(defaultExtendedWxlFile))
                {
                    if (File.Exists(defaultExtendedWxlFile))
                    {
                        _DefaultLocale.Extend(defaultExtendedWxlFile);
                    }
                    else
                    {
                        // A named extension file that does not exist is an error, while omitting
                        // the attribute is allowed.
                        throw new ApplicationException("Invalid Default Extended Localization Specification");
                    }
                }

                // The default table is loaded eagerly; the others wait until they are selected.
                _DefaultLocale.LoadTable();
                // _Locales is static and not cleared, so this Add throws ArgumentException if the
                // default id is already registered, as on a second call.
                _Locales.Add(_DefaultLcid, _DefaultLocale);
            }
            else
            {
                throw new ApplicationException("Invalid Default Localization Specification");
            }

            //Store current values equal to defaults...
            _CurrentLcid = _DefaultLcid;
            // Selecting the default first lets the Locale setter skip reselection when the UI
            // culture name equals the default id exactly.
            _CurrentLocale = _DefaultLocale;

            //Build the rest of the table from the config
            foreach (XmlNode childNode in wxlLocalizationNode.ChildNodes)
            {
                // Only Locale children are read, matched in any case; other children are ignored.
                if (string.Compare(childNode.Name, "Locale", true) == 0)
                {
                    string sId = childNode.Attributes["Id"].Value;
                    string wxlFile = childNode.Attributes["WxlFile"].Value;
                    string extendedWxlFile = null;
                    XmlNode extendedWxlFileNode = childNode.Attributes["ExtendedWxlFile"];

                    wxlFile = Path.Combine(resourcesPath, wxlFile);
                    if (extendedWxlFileNode != null)
                    {
                        extendedWxlFile = extendedWxlFileNode.Value;
                        extendedWxlFile = Path.Combine(resourcesPath, extendedWxlFile);
                    }
                    if (File.Exists(wxlFile))
                    {
                        WxlLocale locale = new WxlLocale(sId, wxlFile);
                        if (!string.IsNullOrEmpty(extendedWxlFile))
                        {
                            if (File.Exists(extendedWxlFile))
                            {
                                locale.Extend(extendedWxlFile);
                            }
                            else
                            {
                                throw new ApplicationException("Invalid Extended Localization Specification");
                            }
                        }

                        // The first entry for an id wins, so a locale whose id equals the default
                        // id is skipped here but can still claim the two-letter key below.
                        if (!_Locales.ContainsKey(sId))
                        {
                            _Locales.Add(sId, locale);
                        }
                        // zh-Hant is also registered as zh-tw and zh-hk; these Adds are
                        // unconditional, so either key already present makes them throw.
                        if (string.Compare(sId.ToLower(), "zh-hant") == 0)
                        {
                            _Locales.Add("zh-tw", locale);
                            _Locales.Add("zh-hk", locale);
                        }
                        // Needs an Id of at least two characters. The first locale of a language
                        // claims its short key, so with en-GB listed before en-US, a request for
                        // en-AU gets en-GB's table.
                        string shortLocalId = sId.Substring(0, 2);
                        if (!_Locales.ContainsKey(shortLocalId))
                        {
                            _Locales.Add(shortLocalId, locale);
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Invalid Localization Specification");
                    }
                }
            }

            //Update the locale based on the current UI culture
            UpdateLocale();
        }

        public static void UpdateLocale()
        {
            // Selects the table for the current thread's UI culture; call again after that culture
            // changes.
            Locale = System.Globalization.CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// Find the error string corresponding to an error code
        /// </summary>
        /// <param name="errCode">The error code</param>
        /// <returns></returns>
        public static string GetErrorString(int errCode)
        {
            // Only the low 16 bits are kept and formatted in decimal: 0x12345 gives 0x2345, so the
            // key is Error_9029.
            int code = errCode & 0xffff; // only take low 4 hex digits
            return GetString("Error_" + code);
        }

        /// <summary>
        /// Obtain a string resource
        /// </summary>
        /// <param name="sId">The ID of the string. Looks up for the string value in the locale's string table.</param>
        /// <returns>The found value, or null if not found.</returns>
        public static string GetString(string sId)
        {
            // A variable redirects to another id, which is itself looked up again, so aliases can
            // chain.
            if (!string.IsNullOrEmpty(sId) && _Variables.Keys.Contains(sId))
            {
                return GetString(_Variables[sId]);
            }
            try
            {
                // Returns null for an id absent from the selected table; a NullReferenceException
                // from an unselected table triggers one selection from the UI culture and a second
                // lookup.
                return _CurrentLocale.GetString(sId);
            }
            catch (NullReferenceException)
            {
                UpdateLocale();
            }
            return _CurrentLocale.GetString(sId);
        }

        /// <summary>
        /// LCID as a TLA (Three Letter Abbreviation) in 1033 style. Conforms more closely to the 1033 standard.
        /// </summary>
        /// <param name="LCid">Use an optional LCID string for conversion. Default is to use the current LocaleId.</param>
        /// <returns>3-letter Localization string (e.g. CHS, ENU)</returns>
        public static string LookupLegacyTLcid(string LCid = null)
        {
            string value;
            if (LCid == null)
            {
                // Without an argument the id requested through Locale is used, even when a
                // fallback table serves it.
                value = _CurrentLcid;
            }
            else
            {
                value = LCid;
            }

            if (value != null)
            {
                value = value.ToLower();
                if (_TLAMap.ContainsKey(value))
                {
                    // Exact match first: pt-br gives PTB while pt-pt and pt give PTG.
                    return _TLAMap[value];
                }
                else
                {
                    // Falls back to the language: de-at is not in the map but de gives DEU; the
                    // value needs at least two characters.
                    value = value.Substring(0, 2);
                    if (_TLAMap.ContainsKey(value))
                    {
                        return _TLAMap[value];
                    }
                }
            }

            // null when no id is available or neither the full id nor its language is mapped.
            return null;
        }
    }
}
