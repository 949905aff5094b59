using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using CommonUtils;
using Xunit;

namespace BootstrapperUX.Tests
{
    /// <summary>
    /// Loads the data that the build copies beside BootstrapperUX.dll, as LoadConfiguration loads it
    /// </summary>
    public class ShippedDataFixture
    {
        public string ProjectFolder { get; }

        public string ResourcesFolder { get; } = AppDomain.CurrentDomain.BaseDirectory;

        public UWDBundleDefinition Definition { get; }

        public ShippedDataFixture()
        {
            string folder = ResourcesFolder;
            while (!Directory.Exists(Path.Combine(folder, "BootstrapperUX")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            ProjectFolder = Path.Combine(folder, "BootstrapperUX");
            Definition = new UWDBundleDefinition(Path.Combine(ResourcesFolder, "UWDBundleDefinition.xml"), ResourcesFolder);
        }
    }

    public class ShippedDataTests : IClassFixture<ShippedDataFixture>
    {
        private readonly ShippedDataFixture m_fixture;

        public ShippedDataTests(ShippedDataFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void DefinitionAndWxl_GiveAStringForEveryIdTheSourcesAskFor()
        {
            string[] ids = Directory.GetFiles(Path.Combine(m_fixture.ProjectFolder, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "\"((?:IDS|Error)_\\w+)\"").Cast<Match>())
                .Select(match => match.Groups[1].Value)
                .Concat(m_fixture.Definition.CustomBurnVariables.Where(variable => variable.Localization).Select(variable => variable.Value))
                .Distinct()
                .ToArray();

            Assert.Contains("IDS_Bundle_Title", ids);
            Assert.Equal(new string[0], ids.Where(id => string.IsNullOrEmpty(WxlLocalization.GetString(id))).ToArray());
            Assert.All(m_fixture.Definition.SelectableFeatures.Values, feature => Assert.False(string.IsNullOrEmpty(feature.Name), feature.Id));
        }

        [Fact]
        public void SetupXml_NamesAModeOfTheDefinitionAndHoldsTheRequiredFlags()
        {
            XmlDocument settings = new XmlDocument();
            settings.Load(Path.Combine(m_fixture.ResourcesFolder, "setup.xml"));
            XmlNode flags = settings.SelectSingleNode("//UWDInstallerSettings/SetupFlags");

            int minBatteryLevel = int.Parse(flags.SelectSingleNode("MinBatteryLevel").InnerText);
            Assert.InRange(minBatteryLevel, 0, 100);
            Assert.True(Version.Parse(flags.SelectSingleNode("MinSupportedOsVersion").InnerText) >= m_fixture.Definition.MinSupportedOsVersion);
            Assert.Contains(flags.SelectSingleNode("InstallationMode").InnerText, m_fixture.Definition.InstallationModes.Keys);
            Assert.NotNull(settings.SelectSingleNode("//UWDInstallerSettings/UnsupportedAdapterList"));
        }
    }
}
