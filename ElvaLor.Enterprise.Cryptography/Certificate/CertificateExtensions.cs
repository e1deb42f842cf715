/*
 * Extension helpers classify X.509 certificates and collect the names of the local machine. The
 * issuer check converts both certificates to BouncyCastle form and verifies the signature against
 * the CA's public key. The CA tests combine that self-issued check with the basic constraints
 * extension. GetServerNames gathers host names and usable unicast addresses from the network
 * interfaces. IsCurrentServer builds alternative names from that result and compares them, in
 * order, with the certificate's subject alternative names.
 */
using NLog;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using X509Extension = System.Security.Cryptography.X509Certificates.X509Extension;

namespace ElvaLor.Enterprise.Cryptography.Certificate
{
    public static class CertificateExtensions
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns true only when the signature of certificate verifies with caCertificate's public
        /// key. A null argument, a failed verification or any other exception gives false, because
        /// the empty catch swallows them.
        /// </summary>
        public static bool IsIssuedBy(this X509Certificate2 certificate, X509Certificate2 caCertificate)
        {
            bool result = false;

            if (certificate != null && caCertificate != null)
            {
                try
                {
                    DotNetUtilities.FromX509Certificate(certificate).Verify(DotNetUtilities.FromX509Certificate(caCertificate).GetPublicKey());

                    result = true;
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// True when the certificate's signature verifies with its own public key; a null
        /// certificate gives false through IsIssuedBy.
        /// </summary>
        public static bool IsSelfIssued(this X509Certificate2 certificate)
        {
            return certificate.IsIssuedBy(certificate);
        }

        public static bool IsExpired(this X509Certificate2 certificate)
        {
            return certificate.NotAfter <= DateTime.UtcNow;
        }

        /// <summary>
        /// The threshold is the given fraction of the whole validity period. For a 3-year
        /// certificate (about 1096 days) and the default 0.1, this is true once about 110 days or
        /// fewer remain, and it stays true after expiry.
        /// </summary>
        public static bool IsAlmostExpired(this X509Certificate2 certificate, double remainderFactor = 0.1)
        {
            return certificate.NotAfter <= DateTime.UtcNow.AddDays((certificate.NotAfter - certificate.NotBefore).TotalDays * remainderFactor);
        }

        /// <summary>
        /// With a password, the certificate object goes to SaveToPem as it is. Without one, a new
        /// instance built from RawData carries no private key, so only the public certificate is
        /// written.
        /// </summary>
        public static string ToPemString(this X509Certificate2 certificate, string password = null)
        {
            if (password != null)
            {
                return CertificateStorage.SaveToPem(certificate, password, true);
            }

            return CertificateStorage.SaveToPem(new X509Certificate2(certificate.RawData), (string)null, true);
        }

        /// <summary>
        /// A self-signed certificate with no basic constraints extension at all is treated as a CA,
        /// because it lacks the flag that IsValidCa looks for.
        /// </summary>
        public static bool IsOldCa(this X509Certificate2 ca)
        {
            return
                ca.IsSelfIssued()
                && !ca.Extensions.Cast<X509Extension>().Any(e => e is X509BasicConstraintsExtension);
        }

        /// <summary>
        /// True only when there is one basic constraints extension and it sets the CA flag. Null
        /// input or a missing extension gives false, while two such extensions make SingleOrDefault
        /// throw.
        /// </summary>
        public static bool IsValidCa(this X509Certificate2 ca)
        {
            return ca?.Extensions.Cast<X509Extension>().Where(e => e is X509BasicConstraintsExtension).Cast<X509BasicConstraintsExtension>().SingleOrDefault()?.CertificateAuthority == true;
        }

        public static bool IsCa(this X509Certificate2 ca)
        {
            return ca.IsValidCa() || ca.IsOldCa();
        }

        /// <summary>
        /// Every requested OID must appear among the enhanced key usages. Without the extension the
        /// result is false even for an empty oids list; with it, an empty list gives true.
        /// </summary>
        public static bool IsEkuContains(this X509Certificate2 ca, params string[] oids)
        {
            var oidCollection = ca.Extensions
                .Cast<X509Extension>()
                .Where(e => e is X509EnhancedKeyUsageExtension)
                .Cast<X509EnhancedKeyUsageExtension>()
                .SingleOrDefault()
                ?.EnhancedKeyUsages.Cast<Oid>();

            return oidCollection is not null && oids.All(requiredOid => oidCollection.Any(oid => oid.Value == requiredOid));
        }

        public static bool IsKeyExportable(this X509Certificate2 certificate)
        {
            if (certificate.HasPrivateKey)
            {
                try
                {
                    // The certificate with its key is exported as PFX; a key marked
                    // non-exportable makes the export throw, which is reported as false.
                    certificate.Export(X509ContentType.Pfx);

                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        public static bool IsAutomaticPrivateIPAddressing(this IPAddress ipAddress)
        {
            return ipAddress.AddressFamily == AddressFamily.InterNetwork && ipAddress.GetAddressBytes()[0] == 169 && ipAddress.GetAddressBytes()[1] == 254;
        }

        public static (string hostName, IEnumerable<string> dnsNames, IEnumerable<IPAddress> ipAddresses) GetServerNames()
        {
            Logger.Trace("Server names enumerating...");
            var hostName = Dns.GetHostName();

            Logger.Debug("Hostname: " + hostName);

            Logger.Debug("Enumerating Alternate names for Server certificate...");
            // Sets collapse names and addresses that repeat across the host name, the domain and
            // the per-interface suffixes, so the Distinct calls at the end remove nothing further.
            HashSet<string> dnsNames = new() { hostName };
            HashSet<IPAddress> ipAddresses = new();
            var prop = IPGlobalProperties.GetIPGlobalProperties();

            Logger.Debug("DnsName: " + prop.HostName);
            dnsNames.Add(prop.HostName);

            var domain = prop.DomainName;
            // Host "srv1" with domain "corp.local" gives "srv1.corp.local"; a blank domain falls
            // back to the bare host name, which is already in the set.
            var fqdn = string.IsNullOrWhiteSpace(domain) ? prop.HostName : prop.HostName + "." + domain;

            Logger.Debug("DnsName: " + fqdn);
            dnsNames.Add(fqdn);

            // Each interface adds the host name joined with its own DNS suffix, plus its unicast
            // addresses minus loopback, IPv6 link-local and IPv4 169.254.x.x addresses.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                var dnsSuffix = nic.GetIPProperties().DnsSuffix;

                if (!string.IsNullOrEmpty(dnsSuffix))
                {
                    Logger.Debug("DnsName: " + prop.HostName + "." + dnsSuffix);
                    dnsNames.Add(prop.HostName + "." + dnsSuffix);
                }

                foreach (var addr in nic.GetIPProperties().UnicastAddresses.Where(a =>
                    !IPAddress.IsLoopback(a.Address) && !a.Address.IsIPv6LinkLocal && !a.Address.IsAutomaticPrivateIPAddressing()))
                {
                    Logger.Debug($"IPAddress = {addr.Address}");
                    ipAddresses.Add(addr.Address);
                }
            }

            Logger.Trace("Server names enumerated.");

            return (hostName, dnsNames.Distinct(), ipAddresses.Distinct());
        }

        /// <summary>
        /// Builds the expected names from the current host, DNS names first and then IP addresses,
        /// and compares them in order with the certificate's SAN entries. Any difference in order,
        /// count or content gives false.
        /// </summary>
        public static bool IsCurrentServer(this X509Certificate2 serverCertificate)
        {
            if (serverCertificate == null)
            {
                return false;
            }

            var (_, dnsNames, ipAddresses) = GetServerNames();

            var altNames = dnsNames.Select(dn => new GeneralName(GeneralName.DnsName, dn))
                .Union(ipAddresses.Select(ip => new GeneralName(GeneralName.IPAddress, ip.ToString())));

            // BouncyCastle returns each SAN as a list holding a tag number and a string value,
            // which is rebuilt into a GeneralName to match the ones built above. A certificate
            // without SANs yields an empty sequence.
            var certAltNames = DotNetUtilities.FromX509Certificate(serverCertificate).GetSubjectAlternativeNames()
                ?.Cast<IList>().Select(l => new GeneralName((int)l[0], (string)l[1])) ?? Array.Empty<GeneralName>();

            return altNames.SequenceEqual(certAltNames);
        }
    }
}
