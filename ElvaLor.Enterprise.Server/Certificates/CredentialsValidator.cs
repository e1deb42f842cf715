/*
 * Accepts a client certificate only if it is present, was issued by either configured CA slot, and
 * has a subject containing the client's GUID.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ElvaLor.Enterprise.Cryptography.Certificate;

namespace ElvaLor.Enterprise.Server.Certificates
{
    public class CredentialsValidator
    {
        
        public static bool ValidateCredentials(Guid guid, X509Certificate2 clientCert)
        {
            // The null check comes first in the && chain, so the later checks never receive a null
            // certificate.
            return CertPresentInContext(clientCert) && CertIssuedByCa(clientCert) && CertSubjectContainsGUID(guid, clientCert);
        }

        private static bool CertIssuedByCa(X509Certificate2 cert)
        {
            return IsIssuedBy(cert, CertificatesManager.GetCaCertificate(true))
                || IsIssuedBy(cert, CertificatesManager.GetCaCertificate(false));
        }

        private static bool IsIssuedBy(X509Certificate2 cert, X509Certificate2 ca)
        {
            return ca != null && cert.IsIssuedBy(ca);
        }
        
        private static bool CertSubjectContainsGUID(Guid guid, X509Certificate2 cert)
        {
            // Both sides are lowercased, so the hyphenated default GUID text matches regardless of
            // case.
            return cert.Subject.ToLower().Contains(guid.ToString().ToLower());
        }
        
        private static bool CertPresentInContext(X509Certificate2 cert)
        {
            return cert != null;
        }
    }
}
