/*
 * Declares the certificate lookups that CertificateProvider serves from its folder, and
 * CertificateInfo, which pairs a loaded certificate with the identifier taken from its file name.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace dorvaFen.Adapter.Common.Interfaces
{
    public interface ICertificateProvider
    {
        X509Certificate2 GetEntityCertificate(string entityId);
        CertificateInfo GetDefaultEncryptionCertificate();
        List<CertificateInfo> GetSupportedEncryptionCertificates();
    }

    public class CertificateInfo
    {
        public X509Certificate2 Certificate { get; set; }
        public string Identifier { get; set; }
    }
}
