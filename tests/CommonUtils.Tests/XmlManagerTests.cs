/*
 * Checks that XmlManager encrypts a named element so its contents vanish from the XML, that a
 * fresh manager restores the exact original text, and that decrypting plain XML, encrypting twice
 * or naming an absent element each throw.
 */
using System.Xml;
using Xunit;

namespace CommonUtils.Tests
{
    public class XmlManagerTests
    {
        private const string Settings = "<UWDInstallerSettings><SetupFlags><MinBatteryLevel>20</MinBatteryLevel></SetupFlags></UWDInstallerSettings>";

        private static XmlDocument Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void EncryptThenDecrypt_GivesBackTheDocument()
        {
            XmlManager manager = new XmlManager();
            XmlDocument doc = Load(Settings);

            manager.Encrypt(doc, "SetupFlags");
            Assert.True(manager.IsEncrypted(doc));
            Assert.DoesNotContain("MinBatteryLevel", doc.OuterXml);

            // A second manager holds the same key
            XmlDocument reloaded = Load(doc.OuterXml);
            // Decrypting a reparsed copy shows that the serialized text alone is enough to restore
            // the document.
            new XmlManager().Decrypt(reloaded);
            Assert.False(manager.IsEncrypted(reloaded));
            Assert.Equal(Settings, reloaded.OuterXml);
        }

        [Fact]
        public void EncryptTwiceAndDecryptPlain_Throw()
        {
            XmlManager manager = new XmlManager();
            XmlDocument doc = Load(Settings);

            Assert.Throws<XmlNotEncryptedException>(() => manager.Decrypt(doc));
            manager.Encrypt(doc, "SetupFlags");
            // Once the document holds encrypted content, encrypting any other element, even the
            // root, is refused.
            Assert.Throws<XmlAlreadyEncryptedException>(() => manager.Encrypt(doc, "UWDInstallerSettings"));
            // A fresh copy keeps this missing-element failure apart from the earlier encryption.
            Assert.Throws<XmlException>(() => manager.Encrypt(Load(Settings), "Missing"));
        }
    }
}
