using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Cryptography.Cipher;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using Xunit;
using ClientConfiguration = ElvaLor.Enterprise.Framework.Client.Configuration;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// What the start of the shared server did, and a second start beside it.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class StartTests
    {
        private readonly DatabaseFixture server;

        public StartTests(DatabaseFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void StartMadeCertificatesAgentSettingsAndDatabase()
        {
            foreach (var pem in new[] { "ca.pem", "server.pem", "client.pem" })
                Assert.True(File.Exists(Path.Combine(server.DataFolder, pem)), pem);

            var agentSettings = XmlExtensions.FromXmlString<ClientConfiguration>(Encoding.Unicode.GetString(
                new RC4().Crypt(File.ReadAllBytes(Path.Combine(server.DataFolder, "ClientSettings.xmlc")))));
            Assert.Contains(agentSettings.Settings, s => s.Name == EntitiesResources.ServerTarget + "0" && s.Value.StartsWith("https://127.0.0.1:"));
            Assert.Contains(agentSettings.Settings, s => s.Name == "Enterprise.Server.Cert" && s.Value.Contains("BEGIN CERTIFICATE"));

            using var db = new LogEntities(false);
            Assert.Equal(4, db.Roles.Count());
            Assert.NotNull(db.GetDefaultUnit().NewStorage);
        }

        [Fact]
        public async Task StartedServerRefusesNoHeaderLogsTheReadmeAccountInAndAcceptsWebSockets()
        {
            var refused = await server.Console.GetAsync("api/console/getsessionid");
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("NO_BASIC_AUTH_HEADER", refused.ReasonPhrase);

            Assert.Equal("Session", (await server.Login()).Scheme);

            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{Configuration.Current.Host.Port + 1}/"), CancellationToken.None);
            Assert.Equal(WebSocketState.Open, socket.State);
        }

        [Fact]
        public async Task SecondStartKeepsTheCaAndTheDatabase()
        {
            var config = Configuration.Current;
            var hosts = (config.Host, config.WebApiHost);
            string ca = File.ReadAllText(Path.Combine(server.DataFolder, "ca.pem"));
            config.Host = new Configuration.HostConf { Uri = "127.0.0.1", Port = DatabaseFixture.FreePort(), UseHttps = true };
            config.WebApiHost = new Configuration.HostConf { Uri = "127.0.0.1", Port = DatabaseFixture.FreePort() };
            try
            {
                using var again = await server.StartHost();
                Assert.Equal(ca, File.ReadAllText(Path.Combine(server.DataFolder, "ca.pem")));
                using var http = new HttpClient();
                var refused = await http.GetAsync($"http://127.0.0.1:{config.WebApiHost.Port}/api/console/getsessionid");
                Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
                await again.StopAsync();
            }
            finally
            {
                (config.Host, config.WebApiHost) = hosts;
            }
            using var db = new LogEntities(false);
            Assert.Equal(4, db.Roles.Count());
        }
    }
}
