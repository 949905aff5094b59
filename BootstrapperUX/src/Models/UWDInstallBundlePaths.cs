using System.IO;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// The places the bundle reads its files from
    /// </summary>
    public class UWDInstallBundlePaths
    {
        private const string DEFINITION_FILE = "UWDBundleDefinition.xml";
        private const string EULA_FILE = "Eula.rtf";
        private const string SETTINGS_FILE = "setup.xml";
        private const string MUP_FILE = "mup.xml";

        /// <summary>
        /// The folder where Burn unpacked this assembly and its payloads
        /// </summary>
        public string ModulePath { get; private set; }

        /// <summary>
        /// The bundle definition XML; the WXL files it names are relative to ModulePath
        /// </summary>
        public string DefinitionPath { get; private set; }

        /// <summary>
        /// The folder of the bundle exe the user ran, where setup.xml, mup.xml and Extensions sit
        /// </summary>
        public string StartupPath { get; private set; }

        /// <summary>
        /// The bundle's folder in Burn's package cache, where Pre_Install copies those files
        /// </summary>
        public string BundleCachePath { get; private set; }

        public string SettingsPath { get; private set; }

        public string MupPath { get; private set; }

        public string EulaPath { get; private set; }

        public UWDInstallBundlePaths(UWDInstallBundle model)
        {
            ModulePath = Path.GetDirectoryName(typeof(UWDInstallBundlePaths).Assembly.Location);
            DefinitionPath = Path.Combine(ModulePath, DEFINITION_FILE);
            EulaPath = Path.Combine(ModulePath, EULA_FILE);
            StartupPath = Path.GetDirectoryName(model.Engine.StringVariables["WixBundleOriginalSource"]);
            BundleCachePath = Path.Combine(model.Engine.StringVariables["CommonAppDataFolder"], "Package Cache", model.BundleId);
            SettingsPath = FindStartupOrCachedFile(SETTINGS_FILE);
            MupPath = FindStartupOrCachedFile(MUP_FILE);
        }

        /// <summary>
        /// The file beside the bundle exe if it is there, else the one in the bundle cache
        /// </summary>
        private string FindStartupOrCachedFile(string fileName)
        {
            string path = Path.Combine(StartupPath, fileName);
            return File.Exists(path) ? path : Path.Combine(BundleCachePath, fileName);
        }
    }
}
