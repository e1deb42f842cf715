/*
 * Moves X.509 certificates between the Windows certificate store, PFX files and PEM text. The
 * store methods open an X509Store, act on it and close it in a finally block.
 * LoadCertificateFromFile picks the PFX or PEM reader by file extension and returns null instead
 * of throwing. The PEM writers all funnel into SaveAsPem, which writes the private key (optionally
 * encrypted) before the certificate. LoadAsPem accepts PEM objects in any order, keeping the last
 * RSA key and the last certificate, and then joins them. The only shared state is the logger.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using StoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace ElvaLor.Enterprise.Cryptography.Certificate
{
    public static class CertificateStorage
    {
        /// <summary>
        /// One logger instance shared by every method of the class.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        #region Windows Storage

        /// <summary>
        /// Failures to open or add are logged and thrown on to the caller.
        /// </summary>
        public static void SaveToWindowStorage(X509Certificate2 certificate, StoreLocation storeLocation, StoreName storeName)
        {
            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Can not store certificate");
                throw;
            }
            finally
            {
                // Runs whether Open, Add or neither failed, so the store handle is released before
                // any rethrown exception leaves the method.
                store.Close();
            }
        }

        /// <summary>
        /// Returns the first match or null; exceptions from Open or Find propagate to the caller,
        /// as on the save path.
        /// </summary>
        public static X509Certificate2 LoadFromWindowsStorageByThumbprint(string thumbprint, StoreLocation storeLocation,
            StoreName storeName, bool validOnly)
        {
            X509Store store = new X509Store(storeName, storeLocation);

            try
            {
                store.Open(OpenFlags.ReadOnly);

                // With validOnly set, Find returns only certificates that pass validation, so a
                // stored but invalid match is not returned.
                var certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, validOnly);

                // FirstOrDefault yields null when nothing matches, and only the first of several
                // matches is returned.
                return certificates.Cast<X509Certificate2>().FirstOrDefault();
            }
            finally
            {
                store.Close();
            }
        }

        #endregion

        #region SaaS logic

        public static void StoreCertificate(X509Certificate2 cert, StoreName storeName)
        {
            // Always targets LocalMachine; because SaveToWindowStorage rethrows, the Info line is
            // logged only after a successful add.
            SaveToWindowStorage(cert, StoreLocation.LocalMachine, storeName);
            Logger.Info("Certificate stored in Windows Certificates Storage {0}: {1}", storeName, cert.FriendlyName);
        }

        public static X509Certificate2 LoadCertificateFromStorage(string thumbprint, StoreName storeName)
        {
            Logger.Trace("Loading certificate from storage: Name = " + thumbprint);
            // validOnly is always true here, so an expired or otherwise invalid certificate yields
            // null even when its thumbprint is present.
            return LoadFromWindowsStorageByThumbprint(thumbprint, StoreLocation.LocalMachine, storeName, true);
        }


        public static X509Certificate2 LoadCertificateFromFile(string certPathname, string certPassword)
        {
            Logger.Debug("Loading certificate from file: Certificate file = {0}", certPathname);
            // A missing file gives null with a warning, matching the null returned below for any
            // load error.
            if (!File.Exists(certPathname))
            {
                Logger.Warn("Certificate file '" + certPathname + "' does not exist.");
                return null;
            }

            X509Certificate2 x509;
            try
            {
                // The extension check ignores case, so any extension other than ".pfx" goes to
                // the PEM reader.
                if (string.Equals(Path.GetExtension(certPathname), ".pfx", StringComparison.OrdinalIgnoreCase))
                    x509 = new X509Certificate2(certPathname, certPassword);
                else
                    x509 = LoadFromPem(certPathname, certPassword);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to load X509Certificate2 from " + certPathname);
                return null;
            }

            return x509;
        }

        #endregion

        #region Pfx

        public static bool SaveToPfx(string filename, X509Certificate2 certificate, string password = null)
        {
            try
            {
                // A null or empty password exports the PFX through the overload without a
                // password.
                File.WriteAllBytes(filename, string.IsNullOrEmpty(password)
                    ? certificate.Export(X509ContentType.Pfx)
                    : certificate.Export(X509ContentType.Pfx, password)
                );
                return true;
            }
            catch
            {
                // ignored
            }
            // Any failure from exporting or writing ends here and is reported only as false, with
            // no log entry.
            return false;
        }

        #endregion

        #region Pem

        /// <summary>
        /// Adapts a plain string to BouncyCastle's IPasswordFinder so PemReader can decrypt
        /// encrypted keys.
        /// </summary>
        private class Password : IPasswordFinder
        {
            private readonly string _password;

            public Password(string password)
            {
                _password = password;
            }

            public char[] GetPassword()
            {
                return _password.ToCharArray();
            }
        }

        public static void SaveToPem(string filename, X509Certificate2 certificate, string password = null, bool isWindowsNewLine = false)
        {
            using (var sw = new StreamWriter(filename))
            {
                SaveAsPem(sw, certificate, password, isWindowsNewLine);
            }
        }

        public static void SaveToPem(Stream stream, X509Certificate2 certificate, string password = null, bool isWindowsNewLine = false)
        {
            // The StreamWriter is never disposed, so the caller's stream stays open; the Flush in
            // SaveAsPem is what pushes the text out.
            SaveAsPem(new StreamWriter(stream), certificate, password, isWindowsNewLine);
        }

        public static string SaveToPem(X509Certificate2 certificate, string password = null, bool isWindowsNewLine = false)
        {
            using (var sw = new StringWriter())
            {
                SaveAsPem(sw, certificate, password, isWindowsNewLine);
                return sw.ToString();
            }
        }

        public static void SaveAsPem(TextWriter tw, X509Certificate2 certificate, string password = null, bool isWindowsNewLine = false)
        {
            if (isWindowsNewLine)
            {
                // Without the flag the writer keeps its default NewLine.
                tw.NewLine = "\r\n";
            }

            // Convert the certificate to the BouncyCastle format:
            var pw = new PemWriter(tw);
            if (certificate.HasPrivateKey)
            {
                // Converts the .NET key to a BouncyCastle key pair and writes only its private
                // half.
                AsymmetricKeyParameter key = DotNetUtilities.GetKeyPair(certificate.PrivateKey).Private;
                if (string.IsNullOrEmpty(password))
                {
                    pw.WriteObject(key);
                }
                else
                {
                    // The key is encrypted with triple-DES in CBC mode, with randomness supplied
                    // by a new SecureRandom.
                    pw.WriteObject(key, "DES-EDE3-CBC", password.ToCharArray(), new SecureRandom());
                }
            }
            // The certificate is always written after any key, so the output is a key block
            // followed by a certificate block.
            pw.WriteObject(DotNetUtilities.FromX509Certificate(certificate));
            tw.Flush();
        }


        public static X509Certificate2 LoadFromPem(string filename, string password = null)
        {
            using (var sr = new StreamReader(filename))
            {
                return LoadAsPem(sr, password);
            }
        }

        public static X509Certificate2 LoadAsPem(StreamReader sr, string password = null)
        {
            // Convert the BouncyCastle format to the certificate:
            PemReader pr = (password == null) ? new PemReader(sr) : new PemReader(sr, new Password(password));

            var par = new RSAParameters();
            bool ok = false;
            X509Certificate bcCert = null;
            // Reads until ReadObject returns null; a later object of the same kind replaces an
            // earlier one, so the last key and the last certificate win.
            for (; ; )
            {
                var obj = pr.ReadObject();
                if (obj == null)
                    break;

                var pair = obj as AsymmetricCipherKeyPair;
                if (pair != null)
                    par = DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)pair.Private);
                else
                {
                    var crt = obj as RsaPrivateCrtKeyParameters;
                    if (crt != null)
                        par = DotNetUtilities.ToRSAParameters(crt);
                    else
                    {
                        var para = obj as RsaKeyParameters;
                        if (para != null)
                            par = DotNetUtilities.ToRSAParameters(para);
                        else
                        {
                            var cert = obj as X509Certificate;
                            if (cert != null)
                            {
                                bcCert = cert;
                                continue;
                            }

                            // Objects of any other type are skipped and do not set ok.
                            continue;
                        }
                    }
                }

                // Reached only through one of the three key branches, so ok means some RSA key was
                // read.
                ok = true;
            }

            /* Clean up and convert to Certificate */
            if (bcCert == null)
                return null;

            if (ok)
            {
                var key = RSA.Create();
                key.ImportParameters(par);
                var c = DotNetUtilities.ToX509Certificate(bcCert);
                // CopyWithPrivateKey returns a new certificate instance bound to the imported RSA
                // key.
                return new X509Certificate2(c).CopyWithPrivateKey(key);
            }

            // The certificate alone is returned when no key was found.
            return new X509Certificate2(DotNetUtilities.ToX509Certificate(bcCert));
        }

        #endregion
    }
}
