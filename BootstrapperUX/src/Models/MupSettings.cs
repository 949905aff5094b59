/*
 * Reads registry-key descriptions from an XML definition file into a list. ParseMup loads the file
 * and registers the namespace prefix "p" that every XPath query in ParseMupRegistryKeys depends
 * on, so it must run first. If loading fails, it logs the exception, sets the model's
 * ResultMessage to a localized error and returns false. Each registrykey element becomes one
 * MupRegistryKey, and entries accumulate across calls because the list is never cleared.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Describes one registrykey element: each field holds the inner text of the matching child
    /// element, or null when that child is absent.
    /// </summary>
    public class MupRegistryKey
    {
        public string Name;
        public string Value;
        public string DisplayName;
        public string DisplayValue;
    }

    public class MupSettings
    {
        private UWDInstallBundle m_model;
        private XmlDocument m_xmlDoc;
        private XmlNamespaceManager m_xmlnsManager;
        public List<MupRegistryKey> MupRegistryKeys;

        public MupSettings(UWDInstallBundle model)
        {
            this.m_model = model;
            MupRegistryKeys = new List<MupRegistryKey>();
        }

        public bool ParseMup(string xmlFile)
        {
            m_xmlDoc = new XmlDocument();
            try
            {
                m_xmlDoc.Load(xmlFile);
                m_xmlnsManager = new XmlNamespaceManager(m_xmlDoc.NameTable);
                // The file's elements live in this namespace, so XPath names without the prefix
                // would match nothing.
                m_xmlnsManager.AddNamespace("p", "http://schemas.vendor.example/openmanage/cm/2/0/mupdefinition.xsd");
            }
            catch (Exception e)
            {
                Log.Error(e);
                m_model.ResultMessage = m_model.GetLocalizedString("Error_1603");
                return false;
            }
            
            // The result is ignored, so a file without a registrykeys node still returns true and
            // adds no entries.
            ParseMupRegistryKeys();
            
            return true;
        }

        private bool ParseMupRegistryKeys()
        {
            var registryKeysNode = m_xmlDoc.SelectSingleNode("/p:MUPDefinition/p:inventorymetadata/p:fullpackageidentifier/p:registrykeys", m_xmlnsManager);
            if(registryKeysNode != null)
            {
                var registryKeyNodes = registryKeysNode.SelectNodes("p:registrykey", m_xmlnsManager);
                foreach (XmlNode registryKeyNode in registryKeyNodes)
                {
                    var nameNode = registryKeyNode.SelectSingleNode("p:name", m_xmlnsManager);
                    var valueNode = registryKeyNode.SelectSingleNode("p:value", m_xmlnsManager);
                    var displayNameNode = registryKeyNode.SelectSingleNode("p:displayName", m_xmlnsManager);
                    var displayValueNode = registryKeyNode.SelectSingleNode("p:displayValue", m_xmlnsManager);

                    MupRegistryKey registryKey = new MupRegistryKey();
                    registryKey.Name = nameNode != null ? nameNode.InnerText : null;
                    registryKey.Value = valueNode != null ? valueNode.InnerText : null;
                    registryKey.DisplayName = displayNameNode != null ? displayNameNode.InnerText : null;
                    registryKey.DisplayValue = displayValueNode != null? displayValueNode.InnerText : null;
                    MupRegistryKeys.Add(registryKey);
                }
            }
            return true;
        }
    }
}
