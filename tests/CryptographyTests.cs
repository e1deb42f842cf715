using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ElvaLor.Enterprise.Cryptography.Certificate;
using ElvaLor.Enterprise.Cryptography.Cipher;
using ElvaLor.Enterprise.Cryptography.TOTP;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    public class CryptographyTests
    {
        [Theory]
        [InlineData("Key", "Plaintext", "BBF316E8D940AF0AD3")]
        [InlineData("Secret", "Attack at dawn", "45A01F645FC35B383552544B9BF5")]
        public void Rc4MatchesPublishedVectors(string key, string plain, string cipherHex)
        {
            var rc4 = new RC4(Encoding.ASCII.GetBytes(key));
            Assert.Equal(cipherHex, Convert.ToHexString(rc4.Crypt(Encoding.ASCII.GetBytes(plain))));
        }

        [Fact]
        public void Rc4WithBuiltInKeyRoundTrips()
        {
            byte[] data = Encoding.Unicode.GetBytes("<Configuration><Setting Name=\"a\" /></Configuration>");
            byte[] crypted = new RC4().Crypt(data);
            Assert.NotEqual(data, crypted);
            Assert.Equal(data, new RC4().Crypt(crypted));
        }

        // RFC 6238 appendix B, SHA-1 secret "12345678901234567890" in Base32.
        private const string RfcKey = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";

        [Theory]
        [InlineData(59L, "94287082")]
        [InlineData(1111111109L, "07081804")]
        [InlineData(2000000000L, "69279037")]
        public void TotpMatchesRfc6238(long unixTime, string expected)
        {
            DateTime time = DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;

            TOTP kbd = new KbdTOTPGenerator().GenerateTOTP(RfcKey, 30, time);
            TOTP plain = new NewTOTPGenerator().GenerateTOTP(RfcKey, 30, time);

            Assert.Equal(expected, kbd.Code);
            Assert.Equal(expected.Substring(2), plain.Code);
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds((unixTime / 30 + 1) * 30).UtcDateTime, plain.ValidTo);
        }

        [Fact]
        public void TotpKeyIsUsableAndBadKeyOrStepIsRefused()
        {
            var generator = new NewTOTPGenerator();
            string key = generator.GenerateTOTPKey();
            Assert.Equal(32, key.Length);
            Assert.Matches("^[0-9]{6}$", generator.GenerateTOTP(key, 30).Code);

            Assert.Throws<FormatException>(() => generator.GenerateTOTP("not base32!", 30));
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.GenerateTOTP(key, 0));
        }

        [Fact]
        public void CertificateChainIsIssuedByItsCaAndSurvivesPem()
        {
            var ca = CertificateGenerator.GenerateCaCertificate();
            var server = CertificateGenerator.GenerateServerCertificate(ca);
            var agent = Guid.NewGuid();
            var client = CertificateGenerator.GenerateClientCertificate(ca, agent);
            var otherCa = CertificateGenerator.GenerateCaCertificate();

            Assert.True(ca.IsCa());
            Assert.True(server.IsIssuedBy(ca));
            Assert.True(client.IsIssuedBy(ca));
            Assert.False(client.IsIssuedBy(otherCa));
            Assert.Contains(agent.ToString(), client.Subject, StringComparison.OrdinalIgnoreCase);

            string file = Path.Combine(TestEnvironment.DataHome, "client.pem");
            CertificateStorage.SaveToPem(file, client, "pem-Passw0rd");

            var loaded = CertificateStorage.LoadCertificateFromFile(file, "pem-Passw0rd");
            Assert.Equal(client.Thumbprint, loaded.Thumbprint);
            Assert.True(loaded.HasPrivateKey);
            Assert.True(loaded.IsIssuedBy(ca));

            Assert.Null(CertificateStorage.LoadCertificateFromFile(file, "wrong password"));
            Assert.Null(CertificateStorage.LoadCertificateFromFile(file + ".missing", "pem-Passw0rd"));
            // the machine store is not writable here: storing says so instead of passing for done
            Assert.ThrowsAny<CryptographicException>(() => CertificateStorage.StoreCertificate(client, StoreName.My));
        }
    }
}
