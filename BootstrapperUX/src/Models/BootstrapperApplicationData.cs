using System.Collections.Generic;
using System.IO;
using System.Xml;
using CommonUtils;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Reads the bundle, its packages and their payloads from the BootstrapperApplicationData.xml
    /// that Burn writes beside this assembly
    /// </summary>
    public class BootstrapperApplicationData
    {
        private const string DATA_FILE = "BootstrapperApplicationData.xml";
        private const string DATA_NAMESPACE = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public Bundle Bundle { get; private set; }

        public BootstrapperApplicationData(UWDInstallBundle model)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Path.Combine(model.BundlePaths.ModulePath, DATA_FILE));
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlnsManager.AddNamespace("p", DATA_NAMESPACE);

            XmlNode bundleNode = xmlDoc.SelectSingleNode("/p:BootstrapperApplicationData/p:WixBundleProperties", xmlnsManager);
            Bundle = new Bundle();
            Bundle.DisplayName = Attribute(bundleNode, "DisplayName");
            Bundle.PerMachine = Attribute(bundleNode, "PerMachine") == "yes";
            Bundle.Packages = new Dictionary<string, Package>();

            foreach (XmlNode packageNode in xmlDoc.SelectNodes("/p:BootstrapperApplicationData/p:WixPackageProperties", xmlnsManager))
            {
                string id = Attribute(packageNode, "Package");
                // Selectable features are the INF packages; every other package is a plain one
                Package package;
                if (model.BundleDefinition.SelectableFeatures.TryGetValue(id, out SelectableFeatureDef feature))
                {
                    package = feature.Extension ? (Package)new InfExtensionPackage() : new InfComponentPackage();
                }
                else
                {
                    package = new Package();
                }
                package.Id = id;
                package.DisplayName = Attribute(packageNode, "DisplayName");
                package.Description = Attribute(packageNode, "Description");
                package.DisplayInternalUI = Attribute(packageNode, "DisplayInternalUI") == "yes";
                package.ProductCode = Attribute(packageNode, "ProductCode");
                package.Version = Attribute(packageNode, "Version");
                package.LogPathVariable = Attribute(packageNode, "LogPathVariable");
                Bundle.Packages.Add(id, package);
            }

            foreach (XmlNode payloadNode in xmlDoc.SelectNodes("/p:BootstrapperApplicationData/p:WixPayloadProperties", xmlnsManager))
            {
                string packageId = Attribute(payloadNode, "Package");
                if (packageId == null || !Bundle.Packages.TryGetValue(packageId, out Package package))
                {
                    continue;
                }
                Payload payload = package is InfComponentPackage ? new InfComponentPayload() : new Payload();
                payload.Name = Attribute(payloadNode, "Name");
                payload.Package = packageId;
                package.Payloads.Add(payload);
            }
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute != null ? attribute.Value : null;
        }
    }
}
