/*
 * Lists the IPv4 addresses from the third item of CertificateExtensions.GetServerNames() as
 * strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

using ElvaLor.Enterprise.Cryptography.Certificate;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// IP addresses collection.
    /// </summary>
    public class IPEnumerator
    {
        public static List<string> EnumerateIp()
        {
            // AddressFamily.InterNetwork keeps IPv4 only; IPv6 entries are dropped before
            // ToString.
            return CertificateExtensions.GetServerNames().Item3
                .Where(ip => ip.AddressFamily == AddressFamily.InterNetwork)
                .Select(ipAddress => ipAddress.ToString()).ToList();
        }
    }
}
