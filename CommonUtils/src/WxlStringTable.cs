/*
 * Holds one locale's strings by id and merges WXL XML into them. LoadXmlFile reads a file and
 * hands its text to LoadXml, which takes Culture and Codepage from the WixLocalization root and
 * adds each String element through AddString. An existing string is replaced only while its id is
 * overridable, which is true unless an Overridable attribute seen earlier set it false. The order
 * in which files are loaded therefore decides which text survives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CommonUtils
{
    /// <summary>
    /// Class to manage the Wxl string table
    /// </summary>
    public class WxlStringTable
    {
        /// <summary>
        /// Current culture (ie. en-US, etc)
        /// </summary>
        public string Culture { get; private set; }

        /// <summary>
        /// Localization codepage
        /// </summary>
        public string Codepage { get; private set; }

        /// <summary>
        /// String id to text; ids are case-sensitive.
        /// </summary>
        private Dictionary<string, string> _LocalStrings;
        /// <summary>
        /// Only ids with an explicit Overridable setting appear here; absent ids count as
        /// overridable.
        /// </summary>
        private Dictionary<string, bool> _Overridable;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sCulture"></param>
        /// <param name="sCodepage"></param>
        public WxlStringTable(string sCulture = "", string sCodepage = "")
        {
            Culture = sCulture;
            Codepage = sCodepage;
            _LocalStrings = new Dictionary<string, string>();
            _Overridable = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Gets a specific string by id
        /// </summary>
        /// <param name="sId">Id of the string in the string table to locate</param>
        /// <returns>The string value, or null if not found</returns>
        public string GetString(string sId)
        {
            // null for an unknown id.
            if (_LocalStrings.ContainsKey(sId))
            {
                return _LocalStrings[sId];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Override or add localizable string
        /// 
        /// </summary>
        /// <param name="sId">String value id. Should always be in the [MSP_NAME]_[String] identifier</param>
        /// <param name="sValue">String value to specify.</param>
        public void SetString(string sId, string sValue)
        {
            // Same rules as AddString: new ids are added, existing ones are replaced only if
            // overridable, and otherwise the call is ignored.
            if (_LocalStrings.ContainsKey(sId) && IsOverridable(sId))
            {
                _LocalStrings[sId] = sValue;
            }
            else if (!_LocalStrings.ContainsKey(sId))
            {
                _LocalStrings.Add(sId, sValue);
            }
        }

        /// <summary>
        /// Add a string, replacing an existing one only if it is overridable
        /// </summary>
        /// <param name="sId"></param>
        /// <param name="sValue"></param>
        public void AddString(string sId, string sValue)
        {
            // Example: after a base file adds A with Overridable no, an extension file's A is
            // ignored and the base text stays.
            if (_LocalStrings.ContainsKey(sId) && IsOverridable(sId))
            {
                _LocalStrings[sId] = sValue;
            }
            else if (!_LocalStrings.ContainsKey(sId))
            {
                _LocalStrings.Add(sId, sValue);
            }
        }

        /// <summary>
        /// Update the overridable state of the specified WL string id
        /// </summary>
        /// <param name="sId">String to override</param>
        /// <param name="overridable">True/False</param>
        public void SetOverrideState(string sId, bool overridable)
        {
            //Set the overridable property for the setting
            if (_Overridable.ContainsKey(sId))
            {
                // The last call wins, so a later file's Overridable attribute can lock or unlock
                // an id.
                _Overridable[sId] = overridable;
            }
            else
            {
                _Overridable.Add(sId, overridable);
            }
        }

        /// <summary>
        /// Returns whether the specified string value is overridable
        /// </summary>
        /// <param name="sId">String to check</param>
        /// <returns>True/False</returns>
        public bool IsOverridable(string sId)
        {
            // Defaulting to true covers ids never given an Overridable attribute.
            bool overridable = true;

            if (_Overridable.ContainsKey(sId))
            {
                overridable = _Overridable[sId];
            }
            return overridable;
        }

        /// <summary>
        /// Loads the string table from memory string
        /// </summary>
        /// <param name="xmlStr">The XML format string</param>
        public void LoadXml(string xmlStr)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The whole text is parsed before any string is added, so malformed XML adds nothing.
            xmlDoc.LoadXml(xmlStr);

            foreach (XmlNode rootNode in xmlDoc.ChildNodes)
            {
                // Only a root element named WixLocalization, in any case, is read; other top-level
                // nodes are skipped.
                if (string.Compare(rootNode.Name, "WixLocalization", true) == 0)
                {
                    //Parse document attributes
                    foreach (XmlAttribute attribute in rootNode.Attributes)
                    {
                        // Culture must match in exact case, while CodePage matches in any case.
                        if (string.Compare(attribute.Name, "Culture") == 0)
                        {
                            this.Culture = attribute.Value;
                        }
                        else if (string.Compare(attribute.Name, "CodePage", true) == 0)
                        {
                            this.Codepage = attribute.Value;
                        }
                    }

                    //Parse nodes to build string table
                    foreach (XmlNode wxlNode in rootNode.ChildNodes)
                    {
                        if (string.Compare(wxlNode.Name, "String", true) == 0)
                        {
                            //Parse what should be a string tag
                            string sKey = wxlNode.Attributes["Id"].Value;
                            // InnerText has entities decoded, so &amp; in the file arrives as a
                            // single & before the replacement.
                            string sValue = wxlNode.InnerText;
                            // Example: Save & Exit becomes Save _ Exit.
                            sValue = sValue.Replace('&', '_'); //Replace any & with underscores
                            // The string is added before its own Overridable attribute is read, so
                            // that attribute governs only later additions of the same id, not this
                            // one.
                            this.AddString(sKey, sValue);

                            //Parse the attributes on the 'String' tag
                            XmlNode attrOverridable = wxlNode.Attributes["Overridable"];
                            if (attrOverridable != null)
                            {
                                //If overridable attribute, record value. Default is true, anything else is false.
                                bool overridable = true;
                                string valueOverridable = attrOverridable.Value;

                                if ((string.Compare(valueOverridable, "true", true) == 0) ||
                                    (string.Compare(valueOverridable, "yes", true) == 0) ||
                                    (string.Compare(valueOverridable, "1", true) == 0))
                                {
                                    overridable = true;
                                }
                                else if ((string.Compare(valueOverridable, "false", true) == 0) ||
                                         (string.Compare(valueOverridable, "no", true) == 0) ||
                                         (string.Compare(valueOverridable, "0", true) == 0))
                                {
                                    overridable = false;
                                }

                                // Values other than the six recognised ones leave overridable
                                // true.
                                this.SetOverrideState(sKey, overridable);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the string table from external XML file
        /// </summary>
        /// <param name="Path">The WXL file</param>
        public void LoadXmlFile(string Path)
        {
            StreamReader reader = null;
            try
            {
                // Path here is the parameter, not System.IO.Path.
                reader = new StreamReader(Path);
                string xmlStr = reader.ReadToEnd();

                LoadXml(xmlStr);

                reader.Close();
            }
            catch (Exception ex)
            {
                // Read and parse errors are logged and swallowed, so callers such as
                // WxlLocale.LoadTable carry on; strings added before a failure, such as a String
                // element without Id, remain.
                Logger.Instance.Log(LogLevel.Error, ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    // Runs on both paths, including after Close on success.
                    reader.Dispose();
                }
            }
        }
    }
}
