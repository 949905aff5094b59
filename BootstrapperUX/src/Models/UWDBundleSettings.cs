/*
 * Loads installer settings from an XML file, checks them and reports the first problem through the
 * model's ResultMessage. ParseBundleSettings runs the steps in order: load the file, read the
 * SetupFlags children into properties, check that the required ones were set, then read the
 * unsupported adapter list. A step that fails logs its message and returns false, and later steps
 * do not run. The model supplies localized messages, the bundle definition whose limits the flags
 * are checked against, and the engine that receives the minimum OS version.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BootstrapperUX.Models
{
    public class UWDBundleSettings
    {
        /// <summary>
        /// These are the element names under SetupFlags; the switch compares them case-sensitively
        /// and ignores any other child element.
        /// </summary>
        private const string MIN_BATTERY_LEVEL = "MinBatteryLevel";
        private const string PRE_INSTALL_HOOK = "PreInstallHookDLL";
        private const string MIN_OS_VERSION = "MinSupportedOsVersion";
        private const string INSTALLATION_MODE = "InstallationMode";
        private const string SKIP_BLOCK_EXTENSIONS = "SkipBlockExtensions";

        /// <summary>
        /// Stays null until the matching flag is parsed. ValidateSetupFlags treats a null battery
        /// level, OS version or installation mode as missing; the hook DLL and SkipBlockExtensions
        /// (default false) are optional.
        /// </summary>
        public int? MinBatteryLevel { get; set; }
        public Version MinSupportedOsVersion { get; set; }
        public string PreInstallHookDLL { get; set; }
        public string InstallationMode { get; set; }
        public bool SkipBlockExtensions { get; set; }
        public List<string> UnsupportedAdapters { get; set; }
        private UWDInstallBundle m_model;

        public UWDBundleSettings(UWDInstallBundle model)
        {
            m_model = model;
            UnsupportedAdapters = new List<string>();
        }

        public bool ParseBundleSettings(string xmlFile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(xmlFile);
            }
            catch(Exception e)
            {
                Log.Error(e);
                // A file that cannot be read or is not well-formed XML fails here, before any flag
                // is read.
                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_PARSE_FAIL");
                return false;
            }

            if(!ParseSetupFlags(xmlDoc))
            {
                return false;
            }

            // Validation must follow parsing because it only checks the properties that parsing
            // filled in.
            if(!ValidateSetupFlags())
            {
                return false;
            }
            
            return ParseUnsupportedAdapters(xmlDoc);
        }

        private bool ParseUnsupportedAdapters(XmlDocument xmlDoc)
        {
            // The list element is required even when it has no Adapter children. The leading //
            // finds UWDInstallerSettings at any depth, and the first match is used.
            XmlNode unsupportedAdapterListNode = xmlDoc.SelectSingleNode("//UWDInstallerSettings/UnsupportedAdapterList");
            if (unsupportedAdapterListNode == null)
            {
                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_PARSE_FAIL");
                Log.Error(m_model.ResultMessage);
                return false;
            }
            foreach (XmlNode unsupportedAdapterNode in unsupportedAdapterListNode.SelectNodes("Adapter"))
            {
                // Each Adapter's text is added as written, with no trimming and no duplicate
                // check.
                UnsupportedAdapters.Add(unsupportedAdapterNode.InnerText);
            }
            return true;
        }

        private bool ValidateSetupFlags()
        {
            var missingSettings = new List<string>();
            if (!MinBatteryLevel.HasValue)
                missingSettings.Add(m_model.GetLocalizedString("IDS_SETUP_XML_MINIMUM_BATTERY_LEVEL"));
            if (MinSupportedOsVersion == null)
                missingSettings.Add(m_model.GetLocalizedString("IDS_SETUP_XML_MINIMUM_OS"));
            if (InstallationMode == null)
                missingSettings.Add(m_model.GetLocalizedString("IDS_SETUP_XML_INSTALLATION_MODE"));
            
            if(missingSettings.Count > 0)
            {
                // All missing items go into one message: with battery level and OS missing, the
                // argument is the two localized labels joined as "label1, label2".
                var missingInformation = String.Join(", ", missingSettings);
                var arguments = new Dictionary<string, string>();
                arguments.Add("MissingInformation", missingInformation);
                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_MISSING_INFO", arguments);
                Log.Error(m_model.ResultMessage);
                return false;
            }
            return true;
        }

        private bool ParseSetupFlags(XmlDocument xmlDoc)
        {
            XmlNode setupFlagsNode = xmlDoc.SelectSingleNode("//UWDInstallerSettings/SetupFlags");
            if(setupFlagsNode == null)
            {
                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_MISSING_SETUP_FLAGS");
                Log.Error(m_model.ResultMessage);
                return false;
            }
            
            // Only direct children are read. A flag that appears twice is parsed twice and the
            // last valid value wins, but any invalid occurrence fails the whole parse.
            foreach (XmlNode setupFlag in setupFlagsNode.ChildNodes)
            {
                switch (setupFlag.Name)
                {
                    case MIN_BATTERY_LEVEL:
                        int minBatteryLevel = 0;
                        // Accepts whole numbers from 0 to 100 inclusive: "0" and "100" pass, while
                        // "101", "-1" and "50%" fail.
                        if (Int32.TryParse(setupFlag.InnerText, out minBatteryLevel) && (minBatteryLevel >= 0) && (minBatteryLevel <= 100))
                            MinBatteryLevel = minBatteryLevel;
                        else
                        {
                            var arguments = new Dictionary<string, string>();
                            arguments.Add(MIN_BATTERY_LEVEL, setupFlag.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_MIN_BATTERY_LEVEL", arguments);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }
                        break;
                    case PRE_INSTALL_HOOK:
                        PreInstallHookDLL = setupFlag.InnerText;
                        break;
                    case MIN_OS_VERSION:
                        Version minSupportedOsVersion;
                        // Version.TryParse needs at least a major and a minor part, so "10" fails
                        // while "10.0" passes.
                        if (Version.TryParse(setupFlag.InnerText, out minSupportedOsVersion))
                        {
                            // The file may raise the bundle's own minimum but not lower it.
                            // Against a bundle minimum of 10.0.17763, "10.0.15063" fails and
                            // "10.0.19041" passes. The error names the bundle's minimum, not the
                            // file's value.
                            if (m_model.BundleDefinition.MinSupportedOsVersion > minSupportedOsVersion)
                            {
                                var arguments = new Dictionary<string, string>();
                                arguments.Add(MIN_OS_VERSION, m_model.BundleDefinition.MinSupportedOsVersion.ToString());
                                m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS_VERSION", arguments);
                                Log.Error(m_model.ResultMessage);
                                return false;
                            }
                            MinSupportedOsVersion = minSupportedOsVersion;
                            // Publishes the accepted version as a Burn string variable named after
                            // the element.
                            m_model.Engine.StringVariables[MIN_OS_VERSION] = MinSupportedOsVersion.ToString();
                        }
                        else
                        {
                            var arguments = new Dictionary<string, string>();
                            arguments.Add(MIN_OS_VERSION, setupFlag.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS", arguments);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }
                        break;
                    case INSTALLATION_MODE:
                        string installationMode = setupFlag.InnerText;
                        // Accepts only modes that are keys of the bundle definition's
                        // InstallationModes dictionary.
                        if (m_model.BundleDefinition.InstallationModes.ContainsKey(installationMode))
                        {
                            InstallationMode = installationMode;
                        }
                        else
                        {
                            var arguments = new Dictionary<string, string>();
                            arguments.Add(INSTALLATION_MODE, setupFlag.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_INVALID_INSTALLATION_MODE", arguments);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }
                        break;
                    case SKIP_BLOCK_EXTENSIONS:
                        int skipBlockExtensions = 0;
                        if(Int32.TryParse(setupFlag.InnerText, out skipBlockExtensions))
                        {
                            // Only 0 or 1 is allowed. On success this break leaves the switch; any
                            // other input drops into the block below, which returns false.
                            if(skipBlockExtensions == 0 || skipBlockExtensions == 1)
                            {
                                SkipBlockExtensions = skipBlockExtensions == 1;
                                break;
                            }
                        }
                        {
                            var arguments = new Dictionary<string, string>();
                            arguments.Add(SKIP_BLOCK_EXTENSIONS, setupFlag.InnerText);
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_SETUP_XML_ILLEGAL_SKIP_BLOCK_EXTENSIONS", arguments);
                            Log.Error(m_model.ResultMessage);
                            return false;
                        }
                    default:
                        break;
                }
            }
            return true;
        }
    }
}
