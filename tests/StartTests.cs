using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Cryptography.Cipher;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Npgsql;
using Xunit;
using ClientConfiguration = ElvaLor.Enterprise.Framework.Client.Configuration;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Starts the program's host as Program builds it, on loopback ports and a database of its own.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class StartTests
    {
        public static int FreePort(int consecutive = 1)
        {
            while (true)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                if (Enumerable.Range(port + 1, consecutive - 1).All(p => { try { var l = new TcpListener(IPAddress.Loopback, p); l.Start(); l.Stop(); return true; } catch (SocketException) { return false; } }))
                    return port;
            }
        }

        /// <summary>
        /// The SQL README gives for the first console account, with this password hash.
        /// </summary>
        public static void CreateAdminAccount(string connectionString, string name, string passwordHash)
        {
            using var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(
                "INSERT INTO \"Accounts\" (\"Name\", \"PasswordHash\", \"OrganizationUnit_ID\", \"IsLocked\") " +
                "SELECT @name, @hash, \"ID\", false FROM \"OrganizationUnits\" WHERE \"Name\" = @unit; " +
                "INSERT INTO \"RoleAccounts\" (\"Role_ID\", \"Account_ID\") " +
                "SELECT r.\"ID\", a.\"ID\" FROM \"Roles\" r, \"Accounts\" a WHERE r.\"Name\" = @role AND a.\"Name\" = @name", connection);
            command.Parameters.AddWithValue("name", name);
            command.Parameters.AddWithValue("hash", passwordHash);
            command.Parameters.AddWithValue("unit", EntitiesResources.DefaultOrgUnitName);
            command.Parameters.AddWithValue("role", EntitiesResources.NewAdminRoleName);
            command.ExecuteNonQuery();
        }

        private static async Task<IHost> Start(string clientSettings, DateTime after)
        {
            var host = Program.CreateHostBuilder(new string[0]).Build();
            await host.StartAsync();
            // The database, the agents' settings file, the WebSocket and the workers come up in
            // the service's background task; the settings file marks its middle.
            for (int i = 0; i < 600 && !(File.Exists(clientSettings) && File.GetLastWriteTimeUtc(clientSettings) >= after); i++)
                await Task.Delay(100);
            return host;
        }

        [Fact]
        public async Task ProgramStartsMakesItsFilesAndDatabaseServesAndRestartsWithTheSameCa()
        {
            var config = Configuration.Current;
            var database = config.Database;
            var hosts = (config.Host, config.WebApiHost, config.UpdatesHost);
            var connection = new NpgsqlConnectionStringBuilder(DatabaseFixture.ConnectionString) { Database = DatabaseFixture.Database + "_start" };
            using (var admin = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(DatabaseFixture.ConnectionString) { Database = "postgres" }.ConnectionString))
            {
                admin.Open();
                using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{connection.Database}\" WITH (FORCE)", admin);
                drop.ExecuteNonQuery();
            }

            int port = FreePort(2);
            config.Host = new Configuration.HostConf { Uri = "127.0.0.1", Port = port, UseHttps = true };
            config.WebApiHost = new Configuration.HostConf { Uri = "127.0.0.1", Port = FreePort(), UseHttps = false };
            config.UpdatesHost = new Configuration.HostConf { Uri = "127.0.0.1", Port = FreePort() };
            config.Database = new Configuration.DatabaseConf { SqlProvider = SqlProvider.PostgreSQL, ConnectionString = connection.ConnectionString };
            string dataFolder = ConfigurationHelper.AppDataFolder;
            string clientSettings = Path.Combine(dataFolder, "ClientSettings.xmlc");
            try
            {
                var host = await Start(clientSettings, DateTime.UtcNow.AddSeconds(-1));
                string ca;
                using (host)
                {
                    foreach (var pem in new[] { "ca.pem", "server.pem", "client.pem" })
                        Assert.True(File.Exists(Path.Combine(dataFolder, pem)), pem);
                    ca = File.ReadAllText(Path.Combine(dataFolder, "ca.pem"));

                    var agentSettings = XmlExtensions.FromXmlString<ClientConfiguration>(
                        Encoding.Unicode.GetString(new RC4().Crypt(File.ReadAllBytes(clientSettings))));
                    Assert.Contains(agentSettings.Settings, s => s.Name == EntitiesResources.ServerTarget + "0" && s.Value == $"https://127.0.0.1:{port}/");
                    Assert.Contains(agentSettings.Settings, s => s.Name == "Enterprise.Server.Cert" && s.Value.Contains("BEGIN CERTIFICATE"));

                    using (var db = new LogEntities(false))
                    {
                        Assert.Equal(4, db.Roles.Count());
                        Assert.NotNull(db.GetDefaultUnit().NewStorage);
                    }

                    using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{config.WebApiHost.Port}/") };
                    var refused = await http.GetAsync("api/console/getsessionid");
                    Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
                    Assert.Equal("NO_BASIC_AUTH_HEADER", refused.ReasonPhrase);

                    string hash = Sha256Hasher.GetSaltyPasswordHash("Passw0rd!");
                    CreateAdminAccount(connection.ConnectionString, "admin", hash);
                    var login = new HttpRequestMessage(HttpMethod.Get, "api/console/getsessionid");
                    login.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:" + hash)));
                    var session = await http.SendAsync(login);
                    Assert.Equal(HttpStatusCode.OK, session.StatusCode);
                    Assert.Contains("\"SessionId\"", await session.Content.ReadAsStringAsync());

                    using var socket = new ClientWebSocket();
                    await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{port + 1}/"), CancellationToken.None);
                    Assert.Equal(WebSocketState.Open, socket.State);

                    await host.StopAsync();
                }

                using (var again = await Start(clientSettings, DateTime.UtcNow.AddSeconds(-1)))
                {
                    Assert.Equal(ca, File.ReadAllText(Path.Combine(dataFolder, "ca.pem")));
                    await again.StopAsync();
                }
            }
            finally
            {
                (config.Host, config.WebApiHost, config.UpdatesHost) = hosts;
                config.Database = database;
            }
        }
    }
}
