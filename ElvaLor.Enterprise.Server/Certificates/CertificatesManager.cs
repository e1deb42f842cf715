/*
 * Keeps the CA, server and default client certificates current, storing each as a
 * password-protected PEM file in app data and recording its name, flags and password in
 * Configuration.Current. CheckCertificatesChain is the entry point and checks the CA first,
 * because the server and client certificates are signed with it. There are two CA slots: the
 * current CA and a new CA prepared before the current one expires. ClientInfo.CertificateIssuedBy
 * in the database records which slot issued each used client's certificate: true means current and
 * false means new. The set, replace and clear methods refuse to act while used clients depend on
 * the slot they would change, unless forced.
 */
using System;
using System.IO;
using System.Linq;
using NLog;
using ElvaLor.Enterprise.Cryptography.Certificate;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.Properties;
using System.Security.Cryptography.X509Certificates;
using ElvaLor.Enterprise.Entities.Domain;

namespace ElvaLor.Enterprise.Server.Certificates
{
	public static class CertificatesManager
	{
		/// <summary>
		/// Length of every password generated here, both for stored PEM files and for client
		/// certificates issued through GenerateClientCertificate.
		/// </summary>
		private const int PasswordLength = 12;
		private const int NumberOfNonAlphanumericCharacters = 3;
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Compares the configured Name of the chosen slot. Entries written by
		/// SetCaCertificateAsNew are named by thumbprint, while file-only entries carry a file
		/// name, so a thumbprint matches only the former.
		/// </summary>
		public static bool IsItCa(string caThumbprint, bool isCurrentCa)
		{
			return GetCaCertificateName(isCurrentCa) == caThumbprint;
		}

		/// <summary>
		/// If CheckServerCertificate returns false, the server certificate was just regenerated,
		/// and the default client certificate is then regenerated without being checked. Merging
		/// runs last, after any CA replacement above has settled both slots.
		/// </summary>
		public static void CheckCertificatesChain()
		{
			CheckCaCertificate();
			if (CheckServerCertificate())
			{
				CheckDefaultClientCertificate();
			}
			else
			{
				GenerateDefaultClientCertificate();
			}

			MergeCaCertificatesIfDuplicates();
		}

		/// <summary>
		/// Returns true only when neither regeneration step acted. Because of the &amp;&amp;
		/// short-circuit, the expiry step is skipped when the absence step already produced a CA.
		/// </summary>
		private static bool CheckCaCertificate()
		{
			return !ReGenerateCaCertificateIfAbsent() && !ReGenerateCaCertificateIfExpire();
		}

		/// <summary>
		/// Each step returns true when it regenerated the certificate, which stops the remaining
		/// checks. A freshly generated certificate needs no further checks.
		/// </summary>
		private static bool CheckServerCertificate()
		{
			return !ReGenerateServerCertificateIfAbsent() && !ReGenerateServerCertificateIfExpire() &&
				!ReGenerateServerCertificateIfCaChangedOrNotValid() && !ReGenerateServerCertificateIfServerChanged();
		}

		private static bool CheckDefaultClientCertificate()
		{
			return !ReGenerateDefaultClientCertificateIfAbsent() && !ReGenerateDefaultClientCertificateIfExpire() &&
				!ReGenerateDefaultClientCertificateIfCaChanged();
		}

		public static bool CheckCaCertificateExist(bool? isCurrentCa = null) => GetCaCertificate(isCurrentCa) != null;

		private static bool CheckServerCertificateExist() => GetServerCertificate() != null;

		public static bool CheckDefaultClientCertificateExist() => GetDefaultClientCertificate() != null;

		#region Validation methods
		/// <summary>
		/// With the current slot empty, an existing new CA is promoted with force, even if used
		/// clients are attributed to the old CA. Otherwise a brand-new CA is generated.
		/// </summary>
		private static bool ReGenerateCaCertificateIfAbsent()
		{
			Logger.Trace(Localization.Resources.CertInStorageChecking);

			var isAbsent = !CheckCaCertificateExist(true);
			if (isAbsent)
			{
                Logger.Info(Localization.Resources.CertsInStorageMissing);
				// check are there a new CA and replace
				if (CheckCaCertificateExist(false))
				{
					// in this case we are forced to replace new CA with CA
					ReplaceCaWithCaNew(true);
				}
				else
				{
					GenerateCaCertificate();
				}
			}

			return isAbsent;
		}

		/// <summary>
		/// Works in two phases. First, a missing or expired current CA is replaced by the new CA,
		/// or a CA is generated if that still leaves none. Second, an almost-expired current CA
		/// gets a successor: if the new slot is empty or also almost expired, a new CA is
		/// generated. Example: the current CA is almost expired and the new CA has ample time left,
		/// so nothing changes and the method returns false.
		/// </summary>
		private static bool ReGenerateCaCertificateIfExpire()
		{
			Logger.Trace("Is Root CA expire");
			bool changed = false;

			X509Certificate2 ca = GetCaCertificate(true);
			// current ca not exist or expire
			if (ca == null || ca.IsExpired())
			{
				// Replace current CA with New CA
				changed = true;
				// If no new CA is configured, this leaves the current slot null, so the re-check
				// below falls through to GenerateCaCertificate.
				ReplaceCaWithCaNew(true);

				// then try current CA from config (it`s possible that the old CA was replaced by new CA)
				ca = GetCaCertificate(true);
				// The current CA not exist or expire
				if (ca == null || ca.IsExpired())
				{
					GenerateCaCertificate();
					ca = GetCaCertificate(true);
				}
			}
			
			if (ca.IsAlmostExpired())
			{
				X509Certificate2 newCa = GetCaCertificate(false);
				// NW CA not exist or almost expire
				if (newCa == null || newCa.IsAlmostExpired())
				{
					changed = true;
					GenerateCaNewCertificate();
				}
			}

			return changed;
		}

		/// <summary>
		/// Compares slot names, not certificates. On a match the new slot and its PEM file are
		/// dropped, and the two slots collapse into the current one.
		/// </summary>
		private static bool MergeCaCertificatesIfDuplicates()
		{
			// If New Ca and Ca have the same name merge them and delete the new CA
			bool merged = GetCaCertificateName(true) == GetCaCertificateName(false);
			if (merged)
			{
				Configuration.Current.CaNewCertificate = null;
				Configuration.Current.Save();
				File.Delete(ConfigurationHelper.GenerateFilePathInAppData(Resources.CACertNewName));
				using (var ctx = new LogEntities())
				{
					// Used clients attributed to the new slot (false) are re-attributed to the
					// current slot (true), because only the current slot remains.
					ctx.ClientInfoes
						.Where(ci => ci.Client.IsUsed && ci.CertificateIssuedBy != null && ci.CertificateIssuedBy == false)
						.ToList()
						.ForEach(ci => { ci.CertificateIssuedBy = true; });
					ctx.SaveChanges();
				}
			}

			return merged;
		}

		private static bool ReGenerateServerCertificateIfAbsent()
		{
			Logger.Trace("Is Server's certificate absent");
			bool isAbsent = !CheckServerCertificateExist();
			if (isAbsent)
			{
				GenerateServerCertificate();
			}

			return isAbsent;
		}

		/// <summary>
		/// Runs only after the absence check has guaranteed that a server certificate exists. It
		/// renews on almost-expired rather than expired, so replacement happens ahead of time.
		/// </summary>
		private static bool ReGenerateServerCertificateIfExpire()
		{
			Logger.Trace("Is Server's certificate expire");
			bool isAlmostExpired = GetServerCertificate()
				.IsAlmostExpired();
			if (isAlmostExpired)
			{
				GenerateServerCertificate();
			}

			return isAlmostExpired;
		}

		/// <summary>
		/// Regenerates only when the certificate fails against both slots, where failing means it
		/// was not issued by that CA or that CA is not a valid CA. Example: the certificate was
		/// issued by a valid new CA while the current CA changed; the second group is false, so the
		/// certificate is kept.
		/// </summary>
		private static bool ReGenerateServerCertificateIfCaChangedOrNotValid()
		{
			Logger.Trace("Is Root CA changed");
			bool isCaChanged = (!GetServerCertificate().IsIssuedBy(GetCaCertificate(true)) ||
					!GetCaCertificate(true).IsValidCa()) 
				&& (!GetServerCertificate().IsIssuedBy(GetCaCertificate(false)) ||
					!GetCaCertificate(false).IsValidCa());
			if (isCaChanged)
			{
				GenerateServerCertificate();
			}

			return isCaChanged;
		}

		private static bool ReGenerateServerCertificateIfServerChanged()
		{
			Logger.Trace("Is Server changed");
			// IsCurrentServer decides whether the stored certificate still belongs to the running
			// server. If not, a certificate is generated for it.
			bool isServerChanged = !GetServerCertificate().IsCurrentServer();
			if (isServerChanged)
			{
				GenerateServerCertificate();
			}

			return isServerChanged;
		}

		private static bool ReGenerateDefaultClientCertificateIfAbsent()
		{
			Logger.Trace("Is Client's certificate absent");
			bool isAbsent = !CheckDefaultClientCertificateExist();
			if (isAbsent)
			{
				Logger.Info("Default Client certificate not found. Regenerating...");
				GenerateDefaultClientCertificate();
				Logger.Info("Default Client certificate regenerated!");
			}

			return isAbsent;
		}

		private static bool ReGenerateDefaultClientCertificateIfExpire()
		{
			Logger.Trace("Is Client's certificate expire");
			// Reached only after the absence check, so the certificate is present here.
			bool isAlmostExpired = GetDefaultClientCertificate()
				.IsAlmostExpired();
			if (isAlmostExpired)
			{
				Logger.Info("Default Client certificate expire. Regenerating...");
				GenerateDefaultClientCertificate();
				Logger.Info("Default Client certificate regenerated!");
			}

			return isAlmostExpired;
		}

		private static bool ReGenerateDefaultClientCertificateIfCaChanged()
		{
			Logger.Trace("Is Root CA changed");
			// With no argument, GetCaCertificate resolves to the new CA when one is configured. A
			// default client certificate signed by the current CA is therefore reissued as soon as
			// a new CA appears.
			bool isCaChanged = !GetDefaultClientCertificate().IsIssuedBy(GetCaCertificate());
			if (isCaChanged)
			{
				GenerateDefaultClientCertificate();
			}

			return isCaChanged;
		}
		#endregion

		#region Certificates generation methods
		private static void GenerateCaCertificate()
		{
			// All callers in this class pass only LoadFrom.File, so the StoreName argument has no
			// effect. The entry is named by the PEM file name.
			Configuration.Current.CaCertificate = StoreCertificate(CertificateGenerator.GenerateCaCertificate(),
				LoadFrom.File, StoreName.Root, Resources.CACertName);
			Configuration.Current.Save();
		}

		/// <summary>
		/// Returns the thumbprint of the generated CA, which callers can use to identify it.
		/// </summary>
		public static string GenerateCaNewCertificate()
		{
			Logger.Info(Localization.Resources.CertsNewGen);
			var ca = CertificateGenerator.GenerateCaCertificate();
			Logger.Trace("CA New Certificate generated. Store it ...");

			Configuration.Current.CaNewCertificate = StoreCertificate(ca,	LoadFrom.File, StoreName.Root, Resources.CACertNewName);
			Configuration.Current.Save();
			return ca.Thumbprint;
		}

		private static void GenerateServerCertificate()
		{
			var conf = Configuration.Current;
			// Signs with the first CA that is valid and not almost expired, checking the current
			// CA before the new one. If neither qualifies, it falls back to the default lookup:
			// the new CA if configured, otherwise the current one.
			var ca = GetValidCaCertificate() ?? GetCaCertificate();
			conf.Certificate = StoreCertificate(CertificateGenerator.GenerateServerCertificate(ca),
				LoadFrom.File, StoreName.My, Resources.ServerCertName);
			Configuration.Current.Save();
		}

		private static void GenerateDefaultClientCertificate()
		{
			Configuration.Current.ClientCertificate = StoreCertificate(CertificateGenerator.GenerateClientCertificate(GetCaCertificate()),
				LoadFrom.File, StoreName.My, Resources.ClientCertName);
			Configuration.Current.Save();
		}

		/// <summary>
		/// The certificate is exported as a PEM string encrypted with a fresh password. That
		/// password is returned alongside it, because nothing else keeps it.
		/// </summary>
		public static CertInfo GenerateClientCertificate(Guid guid)
		{
			string password = PasswordGenerator
				.GeneratePassword(PasswordLength, true, true, true, true, false, null, null);

			return new CertInfo
			{
				Certificate = CertificateGenerator.GenerateClientCertificate(GetCaCertificate(), guid)
					.ToPemString(password),
				Password = password
			};
		}
		#endregion

		#region CA New managment methods
		/// <summary>
		/// Set CA new or do nothing if some clients use the current CA or CA new
		/// </summary>
		public static bool SetCaCertificateAsNew(X509Certificate2 caCertificate, bool isCurrentCa)
		{
			Logger.Info("Storing (new)CA in configuration and file");

			// Refuses while any used client is attributed to the slot being overwritten, so those
			// clients keep the CA that signed their certificates.
			if (IsCaClientExist(isCurrentCa))
			{
				return false;
			}

			var cert =  StoreCertificate(caCertificate, LoadFrom.File, 
				StoreName.Root, isCurrentCa ? Resources.CACertName : Resources.CACertNewName);
			// Adding Storage makes GetCertificate look the CA up in the certificate store by
			// thumbprint, since the Storage flag is checked before File. The PEM file is still
			// written under the slot's file name.
			cert.Flags |= LoadFrom.Storage;
			cert.Name = caCertificate.Thumbprint;
			if (isCurrentCa)
			{
				Configuration.Current.CaCertificate = cert;
			}
			else
			{
				Configuration.Current.CaNewCertificate = cert;
			}

			Configuration.Current.Save();
			Logger.Info("(New)CA stored in configuration and file");
			return true;
		}

		/// <summary>
		/// Loads used clients with a non-null attribution, then looks for one in the requested
		/// slot: true means current and false means new. Clients with a null attribution never
		/// count.
		/// </summary>
		public static bool IsCaClientExist(bool isCurrentCa)
		{
			using var ctx = new LogEntities();
			return ctx.ClientInfoes.Where(ci => ci.Client.IsUsed && ci.CertificateIssuedBy != null).ToList().Any(ci => ci.CertificateIssuedBy == isCurrentCa);
		}

		/// <summary>
		/// Make new CA to CA
		/// </summary>
		public static bool ReplaceCaWithCaNew(bool force = false)
		{
			Logger.Info("Move all newCA configuration to CA");

			// Used clients still on the current CA block the move unless force is set. When
			// forced, the move proceeds and only a warning is logged.
			bool isClientsFound = IsCaClientExist(true);
			if (isClientsFound)
			{
				if (force)
				{
					Logger.Warn("Some clients certificates was issued by old CA");
				}
				else
				{
					return false;
				}
			}

			Configuration.Current.CaCertificate = Configuration.Current.CaNewCertificate;
			Configuration.Current.CaNewCertificate = null;
			// Only file-named entries are renamed. Thumbprint-named entries from
			// SetCaCertificateAsNew keep their names.
			if (Configuration.Current.CaCertificate?.Name == Resources.CACertNewName)
			{
				Configuration.Current.CaCertificate.Name = Resources.CACertName;
			}
			Configuration.Current.Save();

			// The old file must be deleted first, because File.Move throws if the destination file
			// already exists.
			File.Delete(ConfigurationHelper.GenerateFilePathInAppData(Resources.CACertName));
			// If no new CA existed, the current slot is now null, and no file or client is
			// touched. The method still returns true.
			if (Configuration.Current.CaCertificate != null)
			{
				File.Move(ConfigurationHelper.GenerateFilePathInAppData(Resources.CACertNewName),
					ConfigurationHelper.GenerateFilePathInAppData(Resources.CACertName));
				// then change client info CertificateIssuedBy
				// 1. CertificateIssuedBy != null
				// 2. Client is used to prevent changing prepared clients
				using var ctx = new LogEntities();
				// Shifts every attribution by one slot. True (the old current CA, now gone)
				// becomes null, and false (the new CA, now current) becomes true.
				ctx.ClientInfoes.Where(ci => ci.Client.IsUsed && ci.CertificateIssuedBy != null).ToList()
						.ForEach(ci => ci.CertificateIssuedBy = ci.CertificateIssuedBy == true ? (bool?)null : true);
				ctx.SaveChanges();
				Logger.Info("All newCA configuration moved to CA");
			}

			return true;
		}

		/// <summary>
		/// Clear CA new configuration
		/// </summary>
		public static bool ClearCaNew()
		{
			Logger.Info("Remove newCA from configuration and delete newCA pem file");

			// Refuses while any used client is attributed to the new CA, since clearing it would
			// remove their issuer.
			if (IsCaClientExist(false))
			{
				return false;
			}

			Configuration.Current.CaNewCertificate = null;
			Configuration.Current.Save();
			File.Delete(ConfigurationHelper.GenerateFilePathInAppData(Resources.CACertNewName));

			Logger.Info("NewCA removed from configuration and pem file deleted");
			return true;
		}
		#endregion

		#region Certificates getting methods
		/// <summary>
		/// An empty name, or no matching flag, yields null. When both flags are set, Storage wins:
		/// the name is a thumbprint for the store, or a file name resolved in app data.
		/// </summary>
		private static X509Certificate2 GetCertificate(LoadFrom loadFrom, StoreName storeName, string name, string password)
		{
			if (!string.IsNullOrEmpty(name))
			{
				if (loadFrom.HasFlag(LoadFrom.Storage))
				{
					return CertificateStorage.LoadCertificateFromStorage(name, storeName);
				}

				if (loadFrom.HasFlag(LoadFrom.File))
				{
					return CertificateStorage.LoadCertificateFromFile(ConfigurationHelper.GenerateFilePathInAppData(name), password);
				}
			}

			return null;
		}

		private static X509Certificate2 GetCertificate(Configuration.CertificateConf certificateConf,
			StoreName storeName = StoreName.Root) =>
			GetCertificate(certificateConf.Flags, storeName, certificateConf.Name, certificateConf.Password);

		public static Configuration.CertificateConf GetCaCertificateConfig(bool? isCurrentCa = null)
		{
			// Without an explicit slot, the result is the CA to sign with: the new CA if
			// configured, otherwise the current one.
			if (isCurrentCa == null)
			{
				// If not specified return new CA if exist else CA
				return Configuration.Current.CaNewCertificate ?? Configuration.Current.CaCertificate;
			}

			return isCurrentCa.Value ? Configuration.Current.CaCertificate : Configuration.Current.CaNewCertificate;
		}

		public static string GetCaCertificateName(bool? isCurrentCa = null)
		{
			return GetCaCertificateConfig(isCurrentCa)?.Name;
		}

		public static X509Certificate2 GetCaCertificate(bool? isCurrentCa = null)
		{
			var conf = GetCaCertificateConfig(isCurrentCa);
			if (conf == null)
			{
				return null;
			}

			// Tries the Root store first, then the CertificateAuthority store. The store only
			// matters for Storage-flagged entries; file entries ignore it.
			return GetCertificate(conf) ?? GetCertificate(conf, StoreName.CertificateAuthority);
		}

		public static X509Certificate2 GetValidCaCertificate(bool? isCurrentCa = null)
		{
			if (isCurrentCa == null)
			{
				// Prefers the current CA and falls back to the new CA. A CA that is not valid or
				// is almost expired counts as unavailable and yields null.
				return GetValidCaCertificate(true) ?? GetValidCaCertificate(false);
			}

			var certificate = GetCaCertificate(isCurrentCa);
			if (!certificate.IsValidCa() || certificate.IsAlmostExpired())
			{
				return null;
			}

			return certificate;
		}

		/// <summary>
		/// Use it to get CA certificate by thumbprint
		/// </summary>
		/// <param name="thumbprint">thumbprint of CA certificate</param>
		public static X509Certificate2 GetCaCertificate(string thumbprint)
			=> GetCertificate(LoadFrom.Storage, StoreName.Root, thumbprint, null);

		public static string GetCaAsPemString(bool isCurrentCa) => GetCaCertificate(isCurrentCa)?.ToPemString();

		public static CertInfo GetCaAsCertInfo(bool isCurrentCa)
		{
			var ca = GetCaAsPemString(isCurrentCa);
			// Password is empty because ToPemString is called here without a password. Null means
			// the slot holds no certificate.
			return ca == null ? null : new CertInfo { Certificate = ca, Password = string.Empty };
		}

		public static X509Certificate2 GetServerCertificate() =>
			GetCertificate(Configuration.Current.Certificate, StoreName.My);

		public static X509Certificate2 GetDefaultClientCertificate() =>
			GetCertificate(Configuration.Current.ClientCertificate);

		#endregion
		/// <summary>
		/// Each call generates a fresh password. File writes the encrypted PEM and names the entry
		/// by file, while Storage imports the certificate into the store and names the entry by
		/// thumbprint. If both flags are set, the thumbprint name wins because it is assigned last.
		/// </summary>
		private static Configuration.CertificateConf StoreCertificate(X509Certificate2 certificate, 
			LoadFrom loadFrom, StoreName storeName, string name)
		{
			var result =  new Configuration.CertificateConf
			{
				Flags = loadFrom,
				Password = PasswordGenerator.GeneratePassword(PasswordLength, true, true, true, true, false, null, null)
			};

			if (result.Flags.HasFlag(LoadFrom.File))
			{
				CertificateStorage.SaveToPem(ConfigurationHelper.GenerateFilePathInAppData(name), certificate, result.Password);
				Logger.Info("Certificate stored in file");
                result.Name = name;
            }

			if (result.Flags.HasFlag(LoadFrom.Storage))
			{
				CertificateStorage.StoreCertificate(certificate, storeName);
                result.Name = certificate.Thumbprint;
            }

            return result;
		}
	}
}
