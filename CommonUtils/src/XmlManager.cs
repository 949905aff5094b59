/*
 * Encrypts one element of an XML document in place with a symmetric key set in the constructor,
 * replacing it with an EncryptedData element. Decrypt reverses this for the first EncryptedData
 * element, and EncryptXmlFile applies Encrypt to a file's root element and saves the result. The
 * two exception types let callers tell an already encrypted document from one with nothing to
 * decrypt. IsEncrypted and both methods' checks look for any element named EncryptedData.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace CommonUtils
{
    /// <summary>
    /// Thrown by Decrypt when the document has no EncryptedData element.
    /// </summary>
    public class XmlNotEncryptedException : XmlException
    {
        public XmlNotEncryptedException()
            : base()
        {

        }

        public XmlNotEncryptedException(string message)
            : base(message)
        { }
    }

    /// <summary>
    /// Thrown by Encrypt when the document already contains an EncryptedData element.
    /// </summary>
    public class XmlAlreadyEncryptedException : XmlException
    {
        public XmlAlreadyEncryptedException()
            : base()
        {

        }

        public XmlAlreadyEncryptedException(string message)
            : base(message)
        { }
    }

    public class XmlManager
    {
        /// <summary>
        /// The same key and IV serve Encrypt and Decrypt, so a document decrypts only with an
        /// XmlManager whose constructor sets the same values.
        /// </summary>
        private RijndaelManaged m_key;

        public XmlManager()
        {
            m_key = new RijndaelManaged();
            m_key.IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            m_key.Key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        }

        /// <summary>
        /// Encrypt an XML document. The XML document path is expected to be sent in.
        /// This will encrypt the entire node with matching name (ie. passing in an <Authentication> 
        /// node name will encrypt all contents including element name).
        /// </summary>
        /// <param name="xmlFile">The path of the xml file to be encrypted</param>
        /// <param name="outFile">The output path of the encrypted file</param>
        public void EncryptXmlFile(string xmlFile, string outFile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlFile);
            // The root element is encrypted whole, so the saved file's root becomes the
            // EncryptedData element.
            Encrypt(xmlDoc, xmlDoc.DocumentElement.Name);
            xmlDoc.Save(outFile);
        }

        /// <summary>
        /// Encrypt contents of a specified node in the Xml Document
        /// </summary>
        /// <param name="doc">The XmlDocument to have its node encrypted</param>
        /// <param name="elementName">The name of the element to encrypt</param>
        public void Encrypt(XmlDocument doc, string elementName)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (elementName == null)
            {
                throw new ArgumentNullException("elementName");
            }

            if (m_key == null)
            {
                throw new ArgumentNullException("m_key");
            }

            // Check if the element wanted to encrypt exists or not
            XmlElement elementToEncrypt = doc.GetElementsByTagName(elementName)[0] as XmlElement;
            if (elementToEncrypt == null)
            {
                throw new XmlException("The specified element was not found");
            }

            // Check if the Xml document is already encrypted or not
            XmlElement encryptedData = doc.GetElementsByTagName("EncryptedData")[0] as XmlElement;
            // An EncryptedData element anywhere blocks encryption, even one not produced by this
            // class.
            if (encryptedData != null)
            {
                throw new XmlAlreadyEncryptedException("The xml document is already encrypted.");
            }

            // After verifying all conditions, encrypt the xml document
            EncryptedXml eXml = new EncryptedXml();
            // false encrypts the element itself, including its tag and attributes, which matches
            // the element type set below and the ReplaceElement call.
            byte[] encryptedElement = eXml.EncryptData(elementToEncrypt, m_key, false);  // The third argument specifies whether only the element's content is encrypted

            EncryptedData edElement = new EncryptedData();
            edElement.Type = EncryptedXml.XmlEncElementUrl;

            // Set the encryption method
            string encryptionMethod = null;
            // KeySize follows the length of the key assigned in the constructor; a size not listed
            // leaves the method URI null.
            switch (m_key.KeySize)
            {
                case 128:
                    encryptionMethod = EncryptedXml.XmlEncAES128Url;
                    break;
                case 192:
                    encryptionMethod = EncryptedXml.XmlEncAES192Url;
                    break;
                case 256:
                    encryptionMethod = EncryptedXml.XmlEncAES256Url;
                    break;
                default:
                    break;
            }

            // The URI is written into the output; Decrypt passes m_key directly, so the URI does
            // not choose the key there.
            edElement.EncryptionMethod = new EncryptionMethod(encryptionMethod);

            // Set the encrypted data to the cipher
            edElement.CipherData.CipherValue = encryptedElement;

            // Replace the element by the encrypted data
            EncryptedXml.ReplaceElement(elementToEncrypt, edElement, false);
        }

        /// <summary>
        /// The decrypted bytes are parsed as XML and take the EncryptedData element's place,
        /// restoring the element Encrypt replaced.
        /// </summary>
        public void Decrypt(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }
            if (m_key == null)
            {
                throw new ArgumentNullException("m_key");
            }

            // Only the first EncryptedData element is decrypted; call again for any further ones.
            XmlElement encryptedElement = doc.GetElementsByTagName("EncryptedData")[0] as XmlElement;
            if (encryptedElement == null)
            {
                throw new XmlNotEncryptedException("The EncryptedData element was not found.");
            }

            // Create an EncryptedData object and populate it.
            EncryptedData edElement = new EncryptedData();
            // LoadXml reads the cipher value and method from the element written by Encrypt.
            edElement.LoadXml(encryptedElement);

            // Create a new EncryptedXml object.
            EncryptedXml eXml = new EncryptedXml();

            // Decrypt the element using the specified key.
            byte[] decryptedElement = eXml.DecryptData(edElement, m_key);

            // Replace the encryptedElement with the decrypted data
            eXml.ReplaceData(encryptedElement, decryptedElement);
        }

        public bool IsEncrypted(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (m_key == null)
            {
                throw new ArgumentNullException("m_key");
            }

            // Only the presence of an element named EncryptedData is checked, not whether it
            // decrypts with m_key.
            if (doc.GetElementsByTagName("EncryptedData")[0] as XmlElement == null)
            {
                return false;
            }

            return true;
        }
    }
}
