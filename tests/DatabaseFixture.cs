using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// One started server on a fresh PostgreSQL database (the role and server that .ci/run sets
    /// up), shared by the tests of the collection: the program's own host, as Program builds it,
    /// on loopback ports; its start migrates and seeds the database.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        public const string Database = "security_test";

        public static readonly string ConnectionString =
            Environment.GetEnvironmentVariable("SECURITY_TEST_CONNECTION")
            ?? $"Host=127.0.0.1;Port=5432;Database={Database};Username=security;Password=security";

        public const string AdminName = "admin";
        public static readonly string AdminHash = Sha256Hasher.GetSaltyPasswordHash("Passw0rd!");

        public IHost Host { get; }
        public DateTime StartedUtc { get; } = DateTime.UtcNow.AddSeconds(-1);
        public string DataFolder => ConfigurationHelper.AppDataFolder;
        public HttpClient Console { get; }

        public DatabaseFixture()
        {
            // LogEntities sets Npgsql's timestamp switch, which counts only before Npgsql's first use.
            RuntimeHelpers.RunClassConstructor(typeof(LogEntities).TypeHandle);
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString);
            string database = builder.Database;
            builder.Database = "postgres";
            using (var connection = new NpgsqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", connection);
                drop.ExecuteNonQuery();
            }

            lock (Configuration.LockObj)
            {
                var config = Configuration.Current;
                config.IsConfigured = true;
                config.Locale = "en-US";
                config.Host = new Configuration.HostConf { Uri = "127.0.0.1", Port = FreePort(2), UseHttps = true };
                config.WebApiHost = new Configuration.HostConf { Uri = "127.0.0.1", Port = FreePort(), UseHttps = false };
                config.UpdatesHost = new Configuration.HostConf { Uri = "127.0.0.1", Port = FreePort() };
                config.Database = new Configuration.DatabaseConf { SqlProvider = SqlProvider.PostgreSQL, ConnectionString = ConnectionString };
            }

            Host = StartHost().GetAwaiter().GetResult();
            CreateAccount(AdminName, AdminHash, Entities.Properties.Resources.NewAdminRoleName);
            Console = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Configuration.Current.WebApiHost.Port}/") };
        }

        /// <summary>
        /// Starts a host as Program.Main does and waits until the service's background start (the
        /// database, the agents' settings file, the WebSocket and the workers) is through.
        /// </summary>
        public async Task<IHost> StartHost()
        {
            var after = DateTime.UtcNow.AddSeconds(-1);
            var host = Program.CreateHostBuilder(new string[0]).Build();
            await host.StartAsync();
            string settings = Path.Combine(DataFolder, "ClientSettings.xmlc");
            for (int i = 0; i < 600 && !(File.Exists(settings) && File.GetLastWriteTimeUtc(settings) >= after); i++)
                await Task.Delay(100);
            await Task.Delay(500);
            return host;
        }

        public static int FreePort(int consecutive = 1)
        {
            while (true)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                if (Enumerable.Range(port + 1, consecutive - 1).All(p =>
                    {
                        try { var l = new TcpListener(IPAddress.Loopback, p); l.Start(); l.Stop(); return true; }
                        catch (SocketException) { return false; }
                    }))
                    return port;
            }
        }

        /// <summary>
        /// The SQL README gives for the first console account, for any role.
        /// </summary>
        public static void CreateAccount(string name, string passwordHash, string role)
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            using var command = new NpgsqlCommand(
                "INSERT INTO \"Accounts\" (\"Name\", \"PasswordHash\", \"OrganizationUnit_ID\", \"IsLocked\") " +
                "SELECT @name, @hash, \"ID\", false FROM \"OrganizationUnits\" WHERE \"Name\" = @unit; " +
                "INSERT INTO \"RoleAccounts\" (\"Role_ID\", \"Account_ID\") " +
                "SELECT r.\"ID\", a.\"ID\" FROM \"Roles\" r, \"Accounts\" a WHERE r.\"Name\" = @role AND a.\"Name\" = @name", connection);
            command.Parameters.AddWithValue("name", name);
            command.Parameters.AddWithValue("hash", passwordHash);
            command.Parameters.AddWithValue("unit", Entities.Properties.Resources.DefaultOrgUnitName);
            command.Parameters.AddWithValue("role", role);
            command.ExecuteNonQuery();
        }

        public static AuthenticationHeaderValue Basic(string name, string hash) =>
            new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(name + ":" + hash)));

        /// <summary>
        /// Logs in through GET api/console/getsessionid and gives the session header for later
        /// requests.
        /// </summary>
        public async Task<AuthenticationHeaderValue> Login(string name = AdminName, string hash = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "api/console/getsessionid");
            request.Headers.Authorization = Basic(name, hash ?? AdminHash);
            var response = await Console.SendAsync(request);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var sessionId = Guid.Parse((string)JObject.Parse(await response.Content.ReadAsStringAsync())["SessionId"]);
            return new SessionAuthHeaderHelper().Generate(sessionId);
        }

        /// <summary>
        /// Sends a console request with the given session; a body is sent as JSON.
        /// </summary>
        public Task<HttpResponseMessage> Send(AuthenticationHeaderValue session, HttpMethod method, string uri, string json = null)
        {
            var request = new HttpRequestMessage(method, uri) { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") };
            request.Headers.Authorization = session;
            return Console.SendAsync(request);
        }

        /// <summary>
        /// An agent's rows, as the agent registration (not part of this program) would leave them:
        /// a used client of the default org unit with its client info.
        /// </summary>
        public static Client AddAgent(ClientType type = ClientType.SysWatch, string status = null)
        {
            using var db = new LogEntities(false);
            var client = new Client
            {
                GUID = Guid.NewGuid(),
                Name = "agent-" + Guid.NewGuid().ToString("N").Substring(0, 8),
                IsUsed = true,
                OrganizationUnit = db.GetDefaultUnit(),
                ClientInfo = new ClientInfo
                {
                    StatusStringID = status ?? Entities.Properties.Resources.CLIENT_STATUS_ACTVE,
                    Type = type,
                    StorageType = StorageType.OrgUnitsStorage,
                    ProductVersion = "7.0.0.0",
                    ApplyState = ApplyStates.APPLY_STATE_OK.ToString(),
                    MachineGuid = Guid.NewGuid(),
                    OccurrenceTime = DateTime.Now
                }
            };
            db.Clients.Add(client);
            db.SaveChanges();
            return client;
        }

        /// <summary>
        /// An HTTPS client of the agents' port (Host) that presents a client certificate the
        /// server's CA issued for the given agent, as the agent does; null sends none.
        /// </summary>
        public static HttpClient Agent(Guid? agent)
        {
            var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true };
            if (agent != null)
            {
                var info = Server.Certificates.CertificatesManager.GenerateClientCertificate(agent.Value);
                handler.ClientCertificates.Add(Cryptography.Certificate.CertificateStorage.LoadAsPem(
                    new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(info.Certificate))), info.Password));
            }
            return new HttpClient(handler) { BaseAddress = new Uri($"https://127.0.0.1:{Configuration.Current.Host.Port}/") };
        }

        public void Dispose()
        {
            Console.Dispose();
            Host.StopAsync().GetAwaiter().GetResult();
            Host.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "database";
    }
}
