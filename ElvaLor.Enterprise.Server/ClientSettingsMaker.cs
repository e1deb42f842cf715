using System;
using System.IO;
using System.Linq;
using NLog;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework.Client;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Cryptography.Cipher;
using ElvaLor.Enterprise.Cryptography.Certificate;
using ElvaLor.Enterprise.Server.Localization;
using ElvaLor.Enterprise.Server.Certificates;


namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Builds the default agent configuration from the default unit's storage and writes it
    /// RC4-encrypted into the app data folder.
    /// </summary>
    public static class ClientSettingsMaker
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private static readonly String ClientConfigFileName = "ClientSettings.xml";

        public static bool Make()
        {
            Logger.Info(Resources.ClientConfigGenerating);

            // Without the default client certificate no file is written and false is returned,
            // since the configuration embeds that certificate.
            if (!CertificatesManager.CheckDefaultClientCertificateExist())
            {
                Logger.Warn(Resources.EXCEPTION_CLIENT_CERT_NOT_FOUND, ClientConfigFileName);
                return false;
            }

            // The name gets a "c" suffix, giving ClientSettings.xmlc. The XML is encoded as UTF-16
            // (Encoding.Unicode) before encryption, so readers must decode it the same way.
            File.WriteAllBytes(ConfigurationHelper.GenerateFilePathInAppData(ClientConfigFileName) + "c",
                new RC4().Crypt(System.Text.Encoding.Unicode.GetBytes(MakeDefaultClientConfiguration().ToXmlString())));

            Logger.Info(Resources.CilentConfigGenerated, ClientConfigFileName);

            return true;
        }

        private static Framework.Client.Configuration MakeDefaultClientConfiguration()
        {
            Storage GetDefaultStorage()
            {
                using (var logEntities = new LogEntities(false))
                {
                    return logEntities.GetDefaultUnit().NewStorage.GetStorage();
                }
            }

            var clientConfigration = new Framework.Client.Configuration();
            var storage = GetDefaultStorage();
            var serversIps = storage.GetServerIpsAsList();

            // Equals the number of indexed target settings written below, e.g. two addresses give
            // suffixes 0 and 1.
            clientConfigration.AddSetting(Entities.Properties.Resources.ServerCount, 0, 1, serversIps.Count.ToString());

            var serversCounter = 0;
            foreach (var serverIp in serversIps)
            {
                // Every address is paired with the same port from the current server
                // configuration.
                var apiUrl = ServerUriBuilder.Build(serverIp, Framework.Server.Configuration.Current.Host.Port);
                clientConfigration.AddSetting(Entities.Properties.Resources.ServerTarget + serversCounter, 2, 1, apiUrl);
                serversCounter++;
            }

            // First() throws when storage lists no server address. This setting holds the raw
            // first address, not a URL built by ServerUriBuilder.
            var firstServerIp = serversIps.First();
            clientConfigration.AddSetting("Enterprise.Server.Target", 2, 1, firstServerIp);

            var passwordForDefaultClientCertificate = Framework.Server.Configuration.Current.ClientCertificate.Password;
            clientConfigration.AddSetting(
                "Enterprise.Client.Cert", 2, 1,
                CertificatesManager.GetDefaultClientCertificate().ToPemString(passwordForDefaultClientCertificate)
            );
            clientConfigration.AddSetting("Enterprise.Client.Cert.Passwd", 2, 1, passwordForDefaultClientCertificate);

            var caCertificatePem = CertificatesManager.GetCaAsPemString(CertificatesManager.GetServerCertificate().IsIssuedBy(CertificatesManager.GetCaCertificate(true)));
            // A null or empty CA PEM is only logged. The file is still written, without
            // Enterprise.Server.Cert.
            if (String.IsNullOrEmpty(caCertificatePem))
            {
                Logger.Error("Failed to add CA to client settings file");
            }
            else
            {
                clientConfigration.AddSetting("Enterprise.Server.Cert", 2, 1, caCertificatePem);
            }


            clientConfigration.AddSetting(Entities.Properties.Resources.HeartbeatPeriod, 0, 1, storage.GetSettingValue(Entities.Properties.Resources.HeartbeatPeriod, ClientType.Default));
            clientConfigration.AddSetting("EnableRemoteManagement", 0, 1, "2");
            clientConfigration.AddSetting("Enterprise.Client.Updates.Port", 0, 1, Convert.ToString(Framework.Server.Configuration.Current.UpdatesHost.Port));
            return clientConfigration;
        }
    }

    /// <summary>
    /// Key/value pair whose Type records the CLR type of Value: 0 Int32, 1 Double, 2 String, 3
    /// Int64.
    /// </summary>
    public class ResponseParameter
    {
        public String Key;
        public Int32 Type;
        public String Value;
        public ResponseParameter(String key, Int32 type, String value)
        {
            Key = key;
            Value = value;
            Type = type;
        }

        public ResponseParameter()
        {

        }

        public ResponseParameter(String key, Int32 value)
        {
            SetParameters(key, value);
        }
        public ResponseParameter(String key, Double value)
        {
            SetParameters(key, value);
        }
        public ResponseParameter(String key, String value)
        {
            SetParameters(key, value);
        }
        public ResponseParameter(String key, Int64 value)
        {
            SetParameters(key, value);
        }
        /// <summary>
        /// Value goes through ToString with the current culture, so 1.5 can become "1,5". A null
        /// string value throws here.
        /// </summary>
        private void SetParameters<T>(String key, T value)
        {
            Key = key;
            Value = value.ToString();

            switch (value)
            {
                case Int32 _:
                    this.Type = 0;
                    break;
                case Double _:
                    this.Type = 1;
                    break;
                case String _:
                    this.Type = 2;
                    break;
                case Int64 _:
                    this.Type = 3;
                    break;
            }
        }
    }
}
