using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.Comms
{
    /// <summary>
    /// Reads the certificates from the folder that appSettings' CertificateFolder names: entity-{entityId}.pfx for each
    /// entity and dorvafen-{identifier}.pfx for each Dorvafen encryption certificate, all with the password
    /// CertificatePassword. DefaultEncryptionCertificate is the identifier of the default one.
    /// </summary>
    public class CertificateProvider : ICertificateProvider
    {
        readonly string _folder;
        readonly string _password;
        readonly string _defaultIdentifier;

        /// <summary>
        /// Read once; a missing key gives null, and a null folder makes every lookup throw.
        /// </summary>
        public CertificateProvider()
        {
            var settings = ConfigurationManager.AppSettings;
            _folder = settings["CertificateFolder"];
            _password = settings["CertificatePassword"];
            _defaultIdentifier = settings["DefaultEncryptionCertificate"];
        }

        public X509Certificate2 GetEntityCertificate(string entityId)
        {
            var file = Path.Combine(_folder, "entity-" + entityId + ".pfx");
            // A missing file gives null, not an exception; a wrong password still throws.
            return File.Exists(file) ? new X509Certificate2(file, _password) : null;
        }

        public CertificateInfo GetDefaultEncryptionCertificate()
        {
            // Null when no file has the configured identifier; the match is case-sensitive.
            return GetSupportedEncryptionCertificates().FirstOrDefault(c => c.Identifier == _defaultIdentifier);
        }

        public List<CertificateInfo> GetSupportedEncryptionCertificates()
        {
            // Reopens every file on each call. dorvafen-A1.pfx gives the identifier A1.
            return Directory.GetFiles(_folder, "dorvafen-*.pfx")
                .Select(file => new CertificateInfo { Identifier = Path.GetFileNameWithoutExtension(file).Substring("dorvafen-".Length), Certificate = new X509Certificate2(file, _password) })
                .ToList();
        }
    }
}
