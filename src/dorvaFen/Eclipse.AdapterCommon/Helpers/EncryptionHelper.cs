using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.Common.Helpers
{
    public static class EncryptionHelper
    {
        /// <summary>
        /// Encrypts a copy of the document to the certificate's public key; its encrypted key carries the identifier as key name.
        /// </summary>
        public static XmlDocument EncryptMessage(XmlDocument document, X509Certificate2 certificate, string identifier)
        {
            var encrypted = (XmlDocument)document.Clone();
            var data = new EncryptedXml().Encrypt(encrypted.DocumentElement, certificate);
            data.KeyInfo.OfType<KeyInfoEncryptedKey>().Single().EncryptedKey.KeyInfo.AddClause(new KeyInfoName(identifier));
            EncryptedXml.ReplaceElement(encrypted.DocumentElement, data, false);
            return encrypted;
        }

        /// <summary>
        /// Decrypts each encrypted element of a copy of the document with the private key of the certificate that it names.
        /// </summary>
        public static XmlDocument DecryptMessage(XmlDocument document, IEnumerable<CertificateInfo> certificates)
        {
            var decrypted = (XmlDocument)document.Clone();
            var exml = new EncryptedXml(decrypted);
            foreach (var element in decrypted.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl).OfType<XmlElement>().ToList())
            {
                var data = new EncryptedData();
                data.LoadXml(element);
                var key = data.KeyInfo.OfType<KeyInfoEncryptedKey>().Single().EncryptedKey;
                var name = key.KeyInfo.OfType<KeyInfoName>().Single().Value;
                var certificate = certificates.Single(c => c.Identifier == name).Certificate;
                using (var aes = new RijndaelManaged())
                {
                    aes.Key = EncryptedXml.DecryptKey(key.CipherData.CipherValue, certificate.GetRSAPrivateKey(), false);
                    exml.ReplaceData(element, exml.DecryptData(data, aes));
                }
            }
            return decrypted;
        }
    }
}
