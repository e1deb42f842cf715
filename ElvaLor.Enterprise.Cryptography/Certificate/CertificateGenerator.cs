/*
 * Creates RSA certificates: a self-signed root CA, server certificates naming this machine, and
 * client certificates named by a GUID. Each public method configures a GeneratorByMs with a type,
 * an issuer, a subject and an extended key usage. For servers it also fills the SAN builder from
 * CertificateExtensions.GetServerNames. Reading Certificate then builds the certificate once and
 * caches it. Key size, lifetime and key usage follow from the certificate type, and an issued
 * certificate is clipped so it never outlives its issuer.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.OpenSsl;
using System.IO;

namespace ElvaLor.Enterprise.Cryptography.Certificate
{
    public static class CertificateGenerator
    {
        /// <summary>
        /// The root is built with no issuer, a 4096-bit key and a 20-year term, and is signed by
        /// its own new key.
        /// </summary>
        public static X509Certificate2 GenerateCaCertificate()
        {
            return new GeneratorByMs(GeneratorByMs.CertificateType.RootCa, null)
            {
                SignAlgorithm = "SHA384withRSA",
                Subject = new(X500DaemonSupport + ", CN=Root CA, " + X500ProductName)
            }.Certificate;
        }

        public static X509Certificate2 GenerateServerCertificate(X509Certificate2 caCertificate)
        {
            // DNS names are added before addresses, the same order IsCurrentServer later uses to
            // compare the certificate's SANs with the machine. caCertificate must hold its private
            // key for the signing step in Create.
            var (hostName, dnsNames, ipAddresses) = CertificateExtensions.GetServerNames();

            var eku = new Oid("1.3.6.1.5.5.7.3.1");

            GeneratorByMs generator = new(caCertificate, GeneratorByMs.CertificateType.End)
            {
                SignAlgorithm = "SHA384withRSA",
                ExtendedKeyUsage = new OidCollection { eku },
                Subject = new(X500DaemonSupport + ", CN=" + hostName + ", OU=Server, " + X500ProductName)
            };

            foreach (var dnsName in dnsNames)
            {
                generator.SanList.AddDnsName(dnsName);
            }

            foreach (var ipAddress in ipAddresses)
            {
                generator.SanList.AddIpAddress(ipAddress);
            }

            return generator.Certificate;
        }

        public static X509Certificate2 GenerateClientCertificate(X509Certificate2 caCertificate, Guid? guid = null)
        {
            var eku = new Oid("1.3.6.1.5.5.7.3.2");

            GeneratorByMs generator = new(caCertificate)
            {
                SignAlgorithm = "SHA384withRSA",
                ExtendedKeyUsage = new OidCollection { eku }
            };

            // The CN is the supplied guid, or a new random one. The subject is set here before
            // Certificate is first read, because Create uses it on that read.
            generator.Subject = new($"{X500DaemonSupport}, CN={guid ?? Guid.NewGuid()}, OU=Client, {X500ProductName}");

            return generator.Certificate;
        }

        private const string X500ProductName = "OU=Service Center, OU=ElvaLor, O=Ralvefen Security, C=Russia";
        private const string X500DaemonSupport = "E=support@service-center.example";

        /// <summary>
        /// All settings must be in place before Certificate is first read, since Create runs once
        /// on that read and the result is cached. Later changes to Subject, ExtendedKeyUsage or
        /// SanList have no effect.
        /// </summary>
        private class GeneratorByMs
        {
            private const int RsaRootKeyStrength = 4096;
            private const int RsaIntermediateKeyStrength = 2048;
            private const int RsaEndKeyStrength = 2048;

            private const int RootDuration = 20;
            private const int IntermediateDuration = 5;
            private const int EndDuration = 3;

            private readonly CertificateType _certificateType;
            private readonly X509Certificate2 _issuer;
            public int KeyStrength { get; }
            public int Duration { get; }
            public X500DistinguishedName Subject { get; set; }
            public X509KeyUsageFlags KeyUsage { get; }
            public string SignAlgorithm { get; set; } = "Sha512RSA";
            public OidCollection ExtendedKeyUsage { get; set; }
            public bool SubjectKeyIdentifier { get; } = true;
#pragma warning disable IDE0052 // Remove unread private members
            /// <summary>
            /// Stays null unless SanList is read, so Create adds a SAN extension only when a caller
            /// has used the builder.
            /// </summary>
            private SubjectAlternativeNameBuilder sanList;
#pragma warning restore IDE0052 // Remove unread private members

            public SubjectAlternativeNameBuilder SanList => sanList ??= new();

            /// <summary>
            /// Takes the issuer first so that new(issuer) makes an end certificate; validation
            /// happens in the constructor it forwards to.
            /// </summary>
            public GeneratorByMs(X509Certificate2 issuer, CertificateType certificateType = CertificateType.End) : this(certificateType, issuer)
            {
            }

            /// <summary>
            /// A root CA must have no issuer and every other type must have one. Each type then
            /// fixes the key size in bits, the lifetime in years and the key usage flags.
            /// </summary>
            public GeneratorByMs(CertificateType certificateType = CertificateType.RootCa, X509Certificate2 issuer = null)
            {
                if (certificateType == CertificateType.RootCa && issuer is not null)
                {
                    throw new ArgumentException("Self-signed Root CA certificate can not contain external issuer");
                }

                if (certificateType != CertificateType.RootCa && issuer is null)
                {
                    throw new ArgumentException("Intermediate CA or End certificate must contain external issuer");
                }

                _certificateType = certificateType;
                _issuer = issuer;

                switch (certificateType)
                {
                    case CertificateType.RootCa:

                        KeyStrength = RsaRootKeyStrength;
                        Duration = RootDuration;
                        KeyUsage = X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.DigitalSignature;
                        break;

                    case CertificateType.IntermediateCa:

                        KeyStrength = RsaIntermediateKeyStrength;
                        Duration = IntermediateDuration;
                        KeyUsage = X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.KeyCertSign;
                        break;

                    case CertificateType.End:
                    // Values outside the enum also get the end-certificate settings here.
                    default:

                        KeyStrength = RsaEndKeyStrength;
                        Duration = EndDuration;
                        KeyUsage = X509KeyUsageFlags.KeyAgreement | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.DigitalSignature;
                        break;
                }
            }

            public enum CertificateType
            {
                RootCa,
                IntermediateCa,
                End
            }

            /// <summary>
            /// Generates a fresh key pair and adds the extensions to the request. It then signs
            /// either with the new key (root) or with the issuer's key, and finally attaches the
            /// new private key.
            /// </summary>
            private X509Certificate2 Create()
            {
                var rsa = RSA.Create(KeyStrength);

                var notBefore = DateTime.UtcNow.AddDays(-1);

                // Validity starts at midnight UTC of the previous day. A call at 15:40 UTC gives a
                // start at 00:00 the day before, so clocks running up to a day behind already
                // accept the certificate.
                notBefore -= notBefore.TimeOfDay;
                var request = new CertificateRequest(Subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // The lifetime is Duration years from that start, cut to the issuer's NotAfter. A
                // 3-year end certificate under a CA with 1 year left therefore ends with the CA.
                var notAfter = notBefore.AddYears(Duration);
                if (_issuer is not null && notAfter > _issuer.NotAfter)
                {
                    notAfter = _issuer.NotAfter;
                }

                // The CA flag is set for root and intermediate certificates, but a path length
                // limit of 0 applies only to intermediates, so they cannot sign further CAs. The
                // extension is marked critical.
                request.CertificateExtensions.Add(
                    new X509BasicConstraintsExtension(
                        _certificateType != CertificateType.End, _certificateType == CertificateType.IntermediateCa, 0, true));

                if (SubjectKeyIdentifier)
                {
                    request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
                }

                if (KeyUsage != X509KeyUsageFlags.None)
                {
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(KeyUsage, true));
                }

                if (ExtendedKeyUsage?.Count > 0)
                {
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(ExtendedKeyUsage, false));
                }

                if (sanList is not null)
                {
                    request.CertificateExtensions.Add(sanList.Build());
                }

                // The random 8-byte serial is passed only when an issuer signs; CreateSelfSigned
                // takes no serial argument.
                byte[] serialNumber = new byte[8];
                RandomNumberGenerator.Fill(serialNumber);

                var cert = _certificateType switch
                {
                    CertificateType.RootCa => request.CreateSelfSigned(notBefore, notAfter),
                    CertificateType.IntermediateCa => request.Create(_issuer, notBefore, notAfter, serialNumber),
                    CertificateType.End => request.Create(_issuer, notBefore, notAfter, serialNumber),
                    _ => throw new ArgumentOutOfRangeException()
                };

                // Create with an issuer returns a certificate without a private key, while
                // CreateSelfSigned already includes one. Attaching rsa here gives both kinds a
                // usable key.
                if (!cert.HasPrivateKey)
                {
                    cert = cert.CopyWithPrivateKey(rsa);
                }

                return cert;
            }

            private X509Certificate2 _certificate;
            /// <summary>
            /// Built on first read and cached, so every read returns the same instance with the
            /// same key pair.
            /// </summary>
            public X509Certificate2 Certificate
            {
                get { return _certificate = _certificate ?? Create(); }
            }
        }
    }
}
