using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommonUtils.Tests
{
    /// <summary>
    /// WxlLocalization is static and takes each locale id once, so the main definition is loaded
    /// once for all tests; the broken definitions load under locale ids of their own.
    /// </summary>
    public class BundleDefinitionFixture : IDisposable
    {
        public const string Features =
            "<SelectableFeatureDefinitions>" +
            "<SelectableFeatureDef Id='Driver' Name='IDS_Feature_Driver' SourcePath='src/Driver' Extension='false'><File SourcePath='driver.inf' /><File SourcePath='driver.cat' /></SelectableFeatureDef>" +
            "<SelectableFeatureDef Id='Ext' Name='IDS_Feature_Ext' SourcePath='Extensions' Extension='true'><File SourcePath='ext.inf' /></SelectableFeatureDef>" +
            "</SelectableFeatureDefinitions>";

        public const string Modes =
            "<InstallationModes>" +
            "<InstallationMode Name='Full'><SelectableFeature Id='Driver' /><SelectableFeature Id='Ext' /></InstallationMode>" +
            "<InstallationMode Name='DriverOnly'><SelectableFeature Id='Driver' /></InstallationMode>" +
            "</InstallationModes>";

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "BundleDefinitionTests_" + Guid.NewGuid().ToString("N"));

        public UWDBundleDefinition Definition { get; }

        public BundleDefinitionFixture()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "en-us.wxl"), Wxl("en-us",
                "<String Id='IDS_Title'>Setup</String><String Id='IDS_Override'>Plain</String>" +
                "<String Id='IDS_Feature_Driver'>Driver</String><String Id='Error_1603'>Fatal error</String><String Id='IDS_Fixed' Overridable='no'>Fixed</String>"));
            File.WriteAllText(Path.Combine(Folder, "en-us.ext.wxl"), Wxl("en-us",
                "<String Id='IDS_Fixed'>Changed</String><String Id='IDS_Override'>Extended</String>"));
            File.WriteAllText(Path.Combine(Folder, "de-de.wxl"), Wxl("de-de", "<String Id='IDS_Title'>Installation</String>"));

            Definition = Load("en-us",
                "<Locale Id='de-DE' WxlFile='de-de.wxl' /><Locale Id='de-AT' WxlFile='de-de.wxl' /><Locale Id='ar-sa' WxlFile='de-de.wxl' /><Locale Id='he-il' WxlFile='de-de.wxl' />",
                "10.0",
                "<BlockExtensions><ExtensionId>{11111111-2222-3333-4444-555555555555}</ExtensionId></BlockExtensions>" +
                "<CustomBurnVariables><Variable Name='ProductLabel' Value='IDS_Title' Localization='true' /><Variable Name='Vendor' Value='Example' Localization='false' /></CustomBurnVariables>" +
                Features + Modes);
        }

        private static string Wxl(string culture, string strings)
        {
            return "<?xml version='1.0' encoding='utf-8'?><WixLocalization Culture='" + culture + "' xmlns='http://schemas.microsoft.com/wix/2006/localization'>" + strings + "</WixLocalization>";
        }

        public UWDBundleDefinition Load(string langId, string locales, string minSupportedOsVersion, string body)
        {
            string path = Path.Combine(Folder, langId + ".xml");
            File.WriteAllText(path,
                "<UWDBundleDefinition>" +
                "<WxlLocalization defaultLangId='" + langId + "' defaultWxlFile='en-us.wxl' defaultExtendedWxlFile='en-us.ext.wxl'>" + locales + "</WxlLocalization>" +
                "<MinSupportedOsVersion>" + minSupportedOsVersion + "</MinSupportedOsVersion>" + body +
                "</UWDBundleDefinition>");
            return new UWDBundleDefinition(path, Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("BundleDefinition")]
    public class BundleDefinitionCollection : ICollectionFixture<BundleDefinitionFixture>
    {
    }

    [Collection("BundleDefinition")]
    public class UWDBundleDefinitionTests
    {
        private readonly BundleDefinitionFixture m_fixture;

        public UWDBundleDefinitionTests(BundleDefinitionFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void Definition_ReadsFeaturesModesVariablesAndBlockedExtensions()
        {
            UWDBundleDefinition definition = m_fixture.Definition;

            Assert.Equal(new Version(10, 0), definition.MinSupportedOsVersion);
            SelectableFeatureDef driver = definition.SelectableFeatures["Driver"];
            Assert.Equal("Driver", driver.Name);
            Assert.False(driver.Extension);
            Assert.Equal(new[] { Path.Combine("Components", "Driver", "driver.inf"), Path.Combine("Components", "Driver", "driver.cat") }, driver.Files);
            Assert.True(definition.SelectableFeatures["Ext"].Extension);
            Assert.Equal(new[] { Path.Combine("Extensions", "ext.inf") }, definition.SelectableFeatures["Ext"].Files);

            Assert.Equal(new[] { "Driver", "Ext" }, definition.InstallationModes["Full"]);
            Assert.Equal(new[] { "Driver" }, definition.InstallationModes["DriverOnly"]);

            Assert.Equal(2, definition.CustomBurnVariables.Count);
            Assert.Equal("ProductLabel", definition.CustomBurnVariables[0].Name);
            Assert.Equal("IDS_Title", definition.CustomBurnVariables[0].Value);
            Assert.True(definition.CustomBurnVariables[0].Localization);
            Assert.False(definition.CustomBurnVariables[1].Localization);

            Assert.Equal(new[] { "{11111111-2222-3333-4444-555555555555}" }, definition.BlockExtensions);
        }

        [Fact]
        public void Definition_InvalidContentThrows()
        {
            Exception unknownFeature = Assert.Throws<Exception>(() => m_fixture.Load("x1", "", "10.0", BundleDefinitionFixture.Features +
                "<InstallationModes><InstallationMode Name='Full'><SelectableFeature Id='Missing' /></InstallationMode></InstallationModes>"));
            Assert.Contains("\"Missing\"", unknownFeature.Message);

            Exception emptyMode = Assert.Throws<Exception>(() => m_fixture.Load("x2", "", "10.0", BundleDefinitionFixture.Features +
                "<InstallationModes><InstallationMode Name='Empty' /></InstallationModes>"));
            Assert.Contains("\"Empty\"", emptyMode.Message);

            Exception illegalOs = Assert.Throws<Exception>(() => m_fixture.Load("x3", "", "ten", BundleDefinitionFixture.Features + BundleDefinitionFixture.Modes));
            Assert.Equal("Illegal MinSupportedOsVersion: ten", illegalOs.Message);
        }
    }

    [Collection("BundleDefinition")]
    public class WxlLocalizationTests
    {
        public WxlLocalizationTests(BundleDefinitionFixture fixture)
        {
            WxlLocalization.Locale = "en-US";
        }

        [Fact]
        public void UpdateLocale_TakesTheUICulturesTable()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                WxlLocalization.UpdateLocale();

                Assert.Equal("de-DE", WxlLocalization.Locale);
                Assert.Equal("de-DE", WxlLocalization.LocaleId);
                Assert.Equal("Installation", WxlLocalization.GetString("IDS_Title"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void Locale_FallsBackToLanguageThenToDefaultTable()
        {
            // An id is matched whatever its case, before the language alone
            WxlLocalization.Locale = "de-AT";
            Assert.Equal("de-AT", WxlLocalization.LocaleId);

            WxlLocalization.Locale = "de-CH";
            Assert.Equal("de-DE", WxlLocalization.LocaleId);
            Assert.Equal("Installation", WxlLocalization.GetString("IDS_Title"));

            WxlLocalization.Locale = "fr-FR";
            Assert.Equal("Setup", WxlLocalization.GetString("IDS_Title"));
            Assert.Null(WxlLocalization.GetString("IDS_Unknown"));
        }

        [Fact]
        public void GetString_ExtendedWxlOverridesAndVariablesRedirect()
        {
            // A string that is not overridable keeps its value, and the rest of the file still loads
            Assert.Equal("Fixed", WxlLocalization.GetString("IDS_Fixed"));
            Assert.Equal("Extended", WxlLocalization.GetString("IDS_Override"));
            WxlStringTable table = new WxlStringTable();
            table.LoadXml("<WixLocalization><String Id='IDS_Fixed' Overridable='no'>Fixed</String></WixLocalization>");
            table.SetString("IDS_Fixed", "Changed");
            Assert.Equal("Fixed", table.GetString("IDS_Fixed"));

            WxlLocalization.Variables["IDS_Alias"] = "IDS_Title";
            try
            {
                Assert.Equal("Setup", WxlLocalization.GetString("IDS_Alias"));
            }
            finally
            {
                WxlLocalization.Variables.Remove("IDS_Alias");
            }
        }

        [Fact]
        public void GetErrorString_TakesTheLow16Bits()
        {
            Assert.Equal("Fatal error", WxlLocalization.GetErrorString(unchecked((int)0x80070643)));
        }

        [Fact]
        public void FlowDirection_RightToLeftForArabicAndHebrew()
        {
            Assert.Equal(System.Windows.Forms.FlowDirection.LeftToRight, WxlLocalization.FlowDirection);
            Assert.Equal((System.Windows.Forms.MessageBoxOptions)0, WxlLocalization.MessageBoxFlow);

            foreach (string locale in new[] { "ar-SA", "he-IL" })
            {
                WxlLocalization.Locale = locale;
                Assert.Equal(System.Windows.Forms.FlowDirection.RightToLeft, WxlLocalization.FlowDirection);
                Assert.Equal(System.Windows.Forms.MessageBoxOptions.RightAlign | System.Windows.Forms.MessageBoxOptions.RtlReading, WxlLocalization.MessageBoxFlow);
            }
        }

        [Fact]
        public void LookupLegacyTLcid_MapsFullNameThenLanguage()
        {
            Assert.Equal("CHT", WxlLocalization.LookupLegacyTLcid("zh-TW"));
            Assert.Equal("DEU", WxlLocalization.LookupLegacyTLcid("de-AT"));
            Assert.Null(WxlLocalization.LookupLegacyTLcid("xx-YY"));
            Assert.Equal("ENU", WxlLocalization.LookupLegacyTLcid());
        }
    }
}
