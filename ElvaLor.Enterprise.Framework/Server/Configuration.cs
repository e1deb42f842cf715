/*
 * Defines the server's settings types and the Configuration singleton that holds them. Current
 * loads the XML file lazily under LockObj. Load then decrypts the connection string and each
 * update component's proxy password into plain properties that the serializer ignores, and Save
 * does the reverse before writing, so only the Encrypted* values reach disk. AuthorizationInfo is
 * a per-session snapshot whose copy constructor duplicates the roles and permissions but shares
 * the account policy object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using ElvaLor.Enterprise.Cryptography.Certificate;
using ElvaLor.Enterprise.Cryptography.Cipher;
using ElvaLor.Enterprise.Framework.Updates;

namespace ElvaLor.Enterprise.Framework.Server
{
    public class AuthorizationInfo
    {
        public Guid SessionId;
        public string Username;
        public string[] Roles;
        public IEnumerable<RolePermissions> Permissions;
        public int OrgUnitId;
        public Configuration.AccountPolicies AccountPolicy;

        /// <summary>
        /// With no argument every field is empty or null. With an argument, Roles gets its own
        /// array, so changing the copy's entries leaves the source alone.
        /// </summary>
        public AuthorizationInfo(AuthorizationInfo info = null)
        {
            // copy constructor
            if (info != null)
            {
                SessionId = info.SessionId;
                Username = info.Username;
                // An empty Roles array becomes null, so callers see null for no roles either way.
                if (info.Roles != null && info.Roles.Length != 0)
                {
                    Roles = new string[info.Roles.Length];
                    info.Roles.CopyTo(Roles, 0);
                }
                else
                {
                    Roles = null;
                }
                // Materialised into a new collection so the copy keeps its own list; a null or
                // empty source leaves Permissions null.
                if (info.Permissions != null && info.Permissions.Any())
                {
                    Permissions = new System.Collections.ObjectModel.Collection<RolePermissions>(info.Permissions.ToList());
                }
                OrgUnitId = info.OrgUnitId;
                // Shared reference: the policy object isn't cloned, so edits to its properties
                // show in both copies.
                AccountPolicy = info.AccountPolicy;
            }
            else
            {
                SessionId = Guid.Empty;
                Username = string.Empty;
                Roles = null;
                OrgUnitId = 0;
                AccountPolicy = null;

            }
        }
    }

    [Serializable]
    public class ProxyConf
    {
        [XmlAttribute]
        public TrueFalseFlag Enabled;

        [XmlAttribute]
        public string Url;
        [XmlAttribute]
        public int Port;

        [XmlAttribute]
        public string Username;
        /// <summary>
        /// Held only in memory. EncryptedPassword below is written under the attribute name
        /// Password, so that attribute in the file carries the Base64 ciphertext that
        /// Configuration.Save and Load produce for update-component proxies.
        /// </summary>
        [XmlIgnore]
        public string Password;
        [XmlAttribute("Password")]
        public string EncryptedPassword;

        public ProxyConf()
        {
            Enabled = TrueFalseFlag.False;
        }
    }

    [Serializable]
    public class UpdateComponent
    {
        [XmlAttribute]
        public int CheckPeriod;
        [XmlAttribute]
        public UpdateComponentName Name;
        [XmlAttribute]
        public ComponentUpdateMode Mode;
        [XmlAttribute]
        public string DestinationDir;
        [XmlAttribute]
        public string Url;
        /// <summary>
        /// Each URL is written as its own repeated AdditionalUrl element, not wrapped in a list
        /// element.
        /// </summary>
        [XmlElement("AdditionalUrl", typeof(string))]
        public List<string> AdditionalUrls = new List<string>();
        [XmlElement]
        public ProxyConf Proxy = new ProxyConf();
    }

    [Serializable]
    public class RescueAddress
    {
        [XmlAttribute]
        public string Uri;
        [XmlAttribute]
        public int Port;
    }

    /// <summary>
    /// The server's own configuration: one XML file in the data folder, read on first use of
    /// <see cref="Current"/> and written back by <see cref="Save"/>. Without the file the defaults
    /// hold and <see cref="IsConfigured"/> is false. The connection string and the proxy passwords
    /// are kept in the file encrypted.
    /// </summary>
    [Serializable]
    public class Configuration
    {
        private const string FileName = "Server.xml";

        /// <summary>
        /// Public so other code can hold it across several reads or a Save; it guards both current
        /// and Save.
        /// </summary>
        public static readonly object LockObj = new object();

        private static Configuration current;

        public static Configuration Current
        {
            get
            {
                lock (LockObj)
                {
                    // The first reader loads the file and caches it, and readers racing it wait on
                    // the lock, so Load runs once. Setting Current to null makes the next read
                    // load from disk again.
                    return current ?? (current = Load());
                }
            }
            set
            {
                lock (LockObj)
                {
                    current = value;
                }
            }
        }

        public bool IsConfigured { get; set; }
        public string Locale { get; set; }
        public bool TimeSyncServer { get; set; }
        public bool? InstallerFlag { get; set; }
        public bool UseOldSettingsProtocol { get; set; }

        public HostConf Host { get; set; } = new HostConf();
        public HostConf WebApiHost { get; set; } = new HostConf();
        public HostConf UpdatesHost { get; set; } = new HostConf();
        public HostConf RescueHost { get; set; } = new HostConf();

        public DatabaseConf Database { get; set; } = new DatabaseConf();

        /// <summary>
        /// Null while no CA (or no new CA) is configured.
        /// </summary>
        public CertificateConf CaCertificate { get; set; }
        public CertificateConf CaNewCertificate { get; set; }
        public CertificateConf Certificate { get; set; } = new CertificateConf();
        public CertificateConf ClientCertificate { get; set; } = new CertificateConf();

        public UpdatesConf UpdatesConfig { get; set; } = new UpdatesConf();
        public RescueConf RescueConfig { get; set; } = new RescueConf();
        public AccountPolicies AccountPolicy { get; set; } = new AccountPolicies();
        public BackupPolicy BackupEventsPolicy { get; set; } = new BackupPolicy();
        public BackupPolicy BackupSecurityEventsPolicy { get; set; } = new BackupPolicy();

        /// <summary>
        /// Writes the configuration to the data folder, secrets encrypted.
        /// </summary>
        public void Save()
        {
            lock (LockObj)
            {
                // Encrypted just before writing because only the Encrypted* values are serialized.
                // A null connection string or password yields null, and the attribute is left out
                // of the file.
                Database.EncryptedConnectionString = Encrypt(Database.ConnectionString);
                foreach (var component in UpdatesConfig.Components.Where(c => c.Proxy != null))
                    component.Proxy.EncryptedPassword = Encrypt(component.Proxy.Password);

                // CreateDirectory does nothing when the folder exists; otherwise it creates it so
                // the first save can write the file.
                Directory.CreateDirectory(ConfigurationHelper.AppDataFolder);
                this.Save(ConfigurationHelper.GenerateFilePathInAppData(FileName));
            }
        }

        private static Configuration Load()
        {
            string path = ConfigurationHelper.GetFilePath(FileName);
            // No file means defaults, which Current caches but which are not written until Save is
            // called.
            if (!File.Exists(path))
                return new Configuration();

            // The plain values are filled after deserializing, since the serializer skips them. A
            // malformed Base64 value throws FormatException out of Load and so out of Current.
            var config = XmlExtensions.Load<Configuration>(path);
            config.Database.ConnectionString = Decrypt(config.Database.EncryptedConnectionString);
            foreach (var component in config.UpdatesConfig.Components.Where(c => c.Proxy != null))
                component.Proxy.Password = Decrypt(component.Proxy.EncryptedPassword);
            return config;
        }

        private static string Encrypt(string value)
        {
            // UTF-16 bytes, then RC4().Crypt, then Base64. Decrypt runs the same steps in reverse
            // with the same Crypt call. Null passes through as null.
            return value == null ? null : Convert.ToBase64String(new RC4().Crypt(Encoding.Unicode.GetBytes(value)));
        }

        private static string Decrypt(string value)
        {
            return value == null ? null : Encoding.Unicode.GetString(new RC4().Crypt(Convert.FromBase64String(value)));
        }

        public class HostConf
        {
            [XmlAttribute]
            public string Uri { get; set; }
            [XmlAttribute]
            public int Port { get; set; }
            [XmlAttribute]
            public bool UseHttps { get; set; }
        }

        public class DatabaseConf
        {
            [XmlAttribute]
            public SqlProvider SqlProvider { get; set; } = SqlProvider.PostgreSQL;
            [XmlIgnore]
            public string ConnectionString { get; set; }
            [XmlAttribute("ConnectionString")]
            public string EncryptedConnectionString { get; set; }
        }

        public class CertificateConf
        {
            [XmlAttribute]
            public string Name { get; set; }
            [XmlAttribute]
            public LoadFrom Flags { get; set; }
            [XmlAttribute]
            public string Password { get; set; }
        }

        public class UpdatesConf
        {
            [XmlElement("Component")]
            public List<UpdateComponent> Components { get; set; } = new List<UpdateComponent>();
        }

        public class RescueConf
        {
            [XmlAttribute]
            public TrueFalseFlag Active { get; set; }
            [XmlElement("Component")]
            public List<RescueAddress> Components { get; set; } = new List<RescueAddress>();
        }

        public class BackupPolicy
        {
            [XmlAttribute]
            public bool BackupTurnedOn { get; set; }
            [XmlAttribute]
            public string BackupPath { get; set; }
            /// <summary>
            /// Stays 1 when the attribute is absent from the file.
            /// </summary>
            [XmlAttribute]
            public int BackupPeriodDays { get; set; } = 1;
            [XmlAttribute]
            public DateTime BackupTime { get; set; }
            [XmlAttribute]
            public DateTime LastBackupTime { get; set; }
            [XmlAttribute]
            public long LastEventID { get; set; }
        }

        /// <summary>
        /// Without Xml attributes, these properties are serialized as child elements. A fresh
        /// configuration gets 5 attempts, a 300-second lock, 90-day password validity, an
        /// 8-character minimum length and a lock after 90 unused days.
        /// </summary>
        public class AccountPolicies
        {
            public bool IsAttemptsInfinite { get; set; }
            public int PasswordAttempts { get; set; } = 5;
            /// <summary>
            /// -1 locks for good.
            /// </summary>
            public int LockForSeconds { get; set; } = 300;
            public bool IsPasswordInfinite { get; set; } = true;
            public int PasswordValidDays { get; set; } = 90;
            public int MinPasswordPeriodDays { get; set; }
            public int MinPasswordLength { get; set; } = 8;
            public int ForbidOldPasswordCount { get; set; }
            public bool DoLockUnused { get; set; }
            public int LockUnusedAfterDays { get; set; } = 90;
            public bool TwoFactorAuth { get; set; }
            public TokenPolicyConf TokenPolicy { get; set; } = new TokenPolicyConf();
            public OsAuthPolicyConf OsAuthPolicy { get; set; } = new OsAuthPolicyConf();
        }

        public class TokenPolicyConf
        {
            public bool AllowOneTokenForMultipleUsers { get; set; }
            public bool AllowUserToChangeToken { get; set; }
        }

        public class OsAuthPolicyConf
        {
            public int MaxSessionCount { get; set; }
            public int MaxAdminSessionCount { get; set; }
            public bool LoginUsingSoftControl { get; set; }
            public bool LastLoginNotification { get; set; }
        }
    }
}
