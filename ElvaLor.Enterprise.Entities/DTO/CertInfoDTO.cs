/*
 * Turns an X509Certificate2 into a JSON-serializable snapshot: the constructor copies the name and
 * validity fields, classifies the certificate through GetCaStatus, and marks whether its
 * thumbprint equals either of the two thumbprints passed in. The parameterless constructor leaves
 * every property at its default, so NotBefore stays DateTime.MinValue and IsInitialized reports
 * false until the properties are filled in.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ElvaLor.Enterprise.Cryptography.Certificate;
using Newtonsoft.Json;

namespace ElvaLor.Enterprise.Entities.DTO
{
    public class CertInfoDTO
    {
        public CertInfoDTO() {}

        public CertInfoDTO(X509Certificate2 caCertificate, string caCertificateThumbprint,
            string caNewCertificateThumbprint)
        {
            Thumbprint = caCertificate.Thumbprint;
            FriendlyName =  caCertificate.FriendlyName;
            Subject = caCertificate.Subject;
            // Passing false selects the subject's simple name, not the issuer's.
            SimpleName = caCertificate.GetNameInfo(X509NameType.SimpleName, false);
            NotBefore = caCertificate.NotBefore;
            NotAfter = caCertificate.NotAfter;
            CaStatus = GetCaStatus(caCertificate);
            // Plain string equality is ordinal and case-sensitive, so the thumbprints must match
            // in case; a null argument gives false.
            IsCurrentCa = (caCertificate.Thumbprint == caCertificateThumbprint);
            IsNewCa = (caCertificate.Thumbprint == caNewCertificateThumbprint);
        }

        public string Thumbprint { get; set; }
        public string FriendlyName { get; set; }
        public string Subject { get; set; }
        public string SimpleName { get; set; }
        public DateTime NotBefore { get; set; }
        public DateTime NotAfter { get; set; }
        public CaStatusType CaStatus { get; set; }

        [JsonIgnore]
        public bool IsInitialized => NotBefore != DateTime.MinValue;

        public bool IsCurrentCa { get; set; }
        public bool IsNewCa { get; set; }

        /// <summary>
        /// The checks run in a fixed order, so an old CA is reported as Old even if it also matches
        /// the OidsCaRequired check. Next, a certificate for which IsEkuContains matches
        /// OidsCaRequired is reported as Other. Only the rest are sorted into Valid or Bad by
        /// IsValidCa.
        /// </summary>
        public static CaStatusType GetCaStatus(X509Certificate2 ca)
        {
            if (ca.IsOldCa())
                return CaStatusType.Old;

            if (ca.IsEkuContains(OidsCaRequired))
                return CaStatusType.Other;

            return ca.IsValidCa() ? CaStatusType.Valid : CaStatusType.Bad;
        }

        private static readonly string[] OidsCaRequired = {"1.3.6.1.5.5.7.3.1", "1.3.6.1.5.5.7.3.2", "1.3.6.1.5.5.7.3.8"};

        /// <summary>
        /// Bad is 0, so a default-constructed instance reports Bad.
        /// </summary>
        public enum CaStatusType
        {
            Bad,
            Old,
            Valid,
            Other,

            /// <summary>
            /// An alias with the same value as Valid (2), not a fifth status.
            /// </summary>
            VALID = Valid
        }
    }
}
