/*
 * Reads a bundle definition XML file into the minimum OS version, blocked extension IDs, custom
 * burn variables, selectable features and installation modes. The constructor first loads
 * WxlLocalization from the same file, since feature names are resolved through
 * WxlLocalization.GetString. It then parses the sections in a fixed order in which features
 * precede modes, because each mode is checked against the features already read. A missing
 * required section or attribute, or an unknown reference, throws from the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CommonUtils
{
    /// <summary>
    /// Custom Burn Variable
    /// </summary>
    public class CustomBurnVariable
    {
        public string Name;
        public string Value;
        /// <summary>
        /// Parsed with bool.Parse from the Localization attribute.
        /// </summary>
        public bool Localization;
    }

    /// <summary>
    /// Selectable Feature definition
    /// </summary>
    public class SelectableFeatureDef
    {
        public string Id;
        public string Name;
        /// <summary>
        /// The feature's SourcePath attribute; only its last path segment is used when building
        /// non-extension file paths.
        /// </summary>
        public string SourcePath;
        /// <summary>
        /// Selects which folder prefix ParseSelectableFeatures gives the entries of Files.
        /// </summary>
        public bool Extension;
        /// <summary>
        /// Relative file paths built from each File child; as a set, repeated paths collapse to one
        /// entry.
        /// </summary>
        public HashSet<string> Files;
    }

    /// <summary>
    /// The bundle definition XML parser for UWD
    /// </summary>
    public class UWDBundleDefinition
    {
        /// <summary>
        /// Directory holding the WXL files, passed on to WxlLocalization.LoadConfiguration.
        /// </summary>
        private string m_resourcesPath;

        /// <summary>
        /// Minimum supported OS for installation
        /// </summary>
        public Version MinSupportedOsVersion { get; set; }

        /// <summary>
        /// A list of selectable features in the bundle
        /// </summary>
        public Dictionary<string, SelectableFeatureDef> SelectableFeatures { get; set; }

        /// <summary>
        /// The installation modes and list of features per mode
        /// </summary>
        public Dictionary<string, List<string>> InstallationModes { get; set; }

        /// <summary>
        /// List of custom burn variables
        /// </summary>
        public List<CustomBurnVariable> CustomBurnVariables { get; set; }

        /// <summary>
        /// The list of extention IDs to block in the bundle
        /// </summary>
        public List<string> BlockExtensions { get; set; }

        /// <summary>
        /// The constructor of bundle definition parser
        /// </summary>
        /// <param name="bundleDefXmlFile"></param>
        /// <param name="resourcesPath"></param>
        public UWDBundleDefinition(string bundleDefXmlFile, string resourcesPath)
        {
            m_resourcesPath = resourcesPath;
            SelectableFeatures = new Dictionary<string, SelectableFeatureDef>();
            InstallationModes = new Dictionary<string, List<string>>();
            CustomBurnVariables = new List<CustomBurnVariable>();
            BlockExtensions = new List<string>();

            XmlDocument xmlDoc = new XmlDocument();
            // The file is read here and again by LoadConfiguration, which needs its
            // WxlLocalization section.
            xmlDoc.Load(bundleDefXmlFile);

            //Initialize the localization object
            WxlLocalization.LoadConfiguration(bundleDefXmlFile, m_resourcesPath);

            // ParseSelectableFeatures must run before ParseInstallationModes, which rejects
            // references to feature ids not yet in SelectableFeatures.
            ParseMinSupportedOS(xmlDoc);
            ParseBlockExtensions(xmlDoc);
            ParseCustomBurnVariables(xmlDoc);
            ParseSelectableFeatures(xmlDoc);
            ParseInstallationModes(xmlDoc);
        }

        private void ParseBlockExtensions(XmlDocument xmlDoc)
        {
            XmlNode blockExtNode = xmlDoc.SelectSingleNode("//UWDBundleDefinition/BlockExtensions");
            // The BlockExtensions section is optional; without it the list stays empty.
            if (blockExtNode != null)
            {
                XmlNodeList items = blockExtNode.SelectNodes("ExtensionId");
                if (items != null)
                {
                    foreach (XmlNode item in items)
                    {
                        BlockExtensions.Add(item.InnerText);
                    }
                }
            }
        }

        private void ParseMinSupportedOS(XmlDocument xmlDoc)
        {
            // This section is required: a missing node makes the InnerText read below throw.
            XmlNode minSupportedOSNode = xmlDoc.SelectSingleNode("//UWDBundleDefinition/MinSupportedOsVersion");
            // Version.TryParse needs at least major.minor, so 10.0 or 10.0.1 parse but a bare 10
            // is rejected.
            if (Version.TryParse(minSupportedOSNode.InnerText, out Version minSupportedVersion))
            {
                MinSupportedOsVersion = minSupportedVersion;
            }
            else
            {
                throw new Exception("Illegal MinSupportedOsVersion: " + minSupportedOSNode.InnerText);
            }
        }

        private void ParseSelectableFeatures(XmlDocument xmlDoc)
        {
            // This section is required, and Id, Name, SourcePath and Extension are required on
            // each feature.
            XmlNode rootNode = xmlDoc.SelectSingleNode("//UWDBundleDefinition/SelectableFeatureDefinitions");
            foreach (XmlNode selFeatNode in rootNode.SelectNodes("SelectableFeatureDef"))
            {
                SelectableFeatureDef selFeatDef = new SelectableFeatureDef();
                selFeatDef.Id = selFeatNode.Attributes["Id"].InnerText;
                // Name holds the localized string for the attribute's id, or null when the
                // selected table has no string with that id.
                selFeatDef.Name = WxlLocalization.GetString(selFeatNode.Attributes["Name"].InnerText);
                selFeatDef.SourcePath = selFeatNode.Attributes["SourcePath"].InnerText;
                // bool.Parse accepts only True or False in any case; yes or 1 throw
                // FormatException.
                selFeatDef.Extension = bool.Parse(selFeatNode.Attributes["Extension"].InnerText);
                selFeatDef.Files = new HashSet<string>();
                foreach (XmlNode fileNode in selFeatNode.SelectNodes("File"))
                {
                    string filePath = fileNode.Attributes["SourcePath"].InnerText;
                    if (selFeatDef.Extension)
                    {
                        // Extension files go under Extensions, so a.inf becomes Extensions\a.inf.
                        filePath = Path.Combine("Extensions", filePath);
                    }
                    else
                    {
                        // Other files go under Components and the last segment of the feature's
                        // SourcePath: SourcePath src\Audio with file a.inf gives
                        // Components\Audio\a.inf.
                        filePath = Path.Combine("Components", Path.GetFileName(selFeatDef.SourcePath), filePath);
                    }
                    selFeatDef.Files.Add(filePath);
                }
                // A repeated feature Id makes Add throw ArgumentException.
                SelectableFeatures.Add(selFeatDef.Id, selFeatDef);
            }
        }

        private void ParseCustomBurnVariables(XmlDocument xmlDoc)
        {
            XmlNode customVarsNode = xmlDoc.SelectSingleNode("//UWDBundleDefinition/CustomBurnVariables");
            // Optional section; each Variable needs Name, Value and Localization attributes.
            if (customVarsNode != null)
            {
                foreach (XmlNode variableNode in customVarsNode.SelectNodes("Variable"))
                {
                    CustomBurnVariable customBurnVariable = new CustomBurnVariable();
                    customBurnVariable.Name = variableNode.Attributes["Name"].InnerText;
                    customBurnVariable.Value = variableNode.Attributes["Value"].InnerText;
                    customBurnVariable.Localization = bool.Parse(variableNode.Attributes["Localization"].InnerText);
                    CustomBurnVariables.Add(customBurnVariable);
                }
            }
        }

        private void ParseInstallationModes(XmlDocument xmlDoc)
        {
            XmlNode modesNode = xmlDoc.SelectSingleNode("//UWDBundleDefinition/InstallationModes");
            // Required section; without it SelectNodes is called on null and throws.
            foreach (XmlNode modeNode in modesNode.SelectNodes("InstallationMode"))
            {
                string modeName = modeNode.Attributes["Name"].InnerText;
                List<string> selectableFeatureRefs = new List<string>();
                foreach (XmlNode selFeatNode in modeNode.SelectNodes("SelectableFeature"))
                {
                    string selRefId = selFeatNode.Attributes["Id"].InnerText;
                    if (!SelectableFeatures.ContainsKey(selRefId))
                    {
                        // Each reference must name a feature parsed earlier.
                        throw new Exception("SelectableFeatures doesn't contain the feature \"" + selRefId + "\"");
                    }
                    selectableFeatureRefs.Add(selRefId);
                }
                // A mode with no SelectableFeature children is rejected.
                if (selectableFeatureRefs.Count == 0)
                {
                    throw new Exception("There are no features in \"" + modeName + "\"");
                }
                // A repeated mode Name makes Add throw; feature order within a mode follows the
                // document.
                InstallationModes.Add(modeName, selectableFeatureRefs);
            }
        }
    }
}
