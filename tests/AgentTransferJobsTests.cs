using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Entities.Domain.ClientTasks;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server;
using Newtonsoft.Json.Linq;
using Xunit;
using WebSocketListener = ElvaLor.Enterprise.Server.WcfWebSocket.WcfWebSocket;
using ClientMessageType = ElvaLor.Enterprise.Server.WcfWebSocket.ClientMessageType;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Jobs in which agents move data to and from the server: uploads, update downloads, the
    /// Windows log-on integration and the WebSocket channel.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class AgentTransferJobsTests
    {
        private readonly DatabaseFixture server;

        public AgentTransferJobsTests(DatabaseFixture server)
        {
            this.server = server;
        }

        private static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static JToken Values(JToken token) => token is JObject o && o["$values"] != null ? o["$values"] : token;

        private static HttpContent Json(object body) => new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json");

        /// <summary>
        /// A plain success: 200 with no body (a failure of GenerateAResponse(code) is 200 + code).
        /// </summary>
        private static async Task Succeeds(Task<HttpResponseMessage> request)
        {
            var response = await request;
            Assert.Equal((HttpStatusCode.OK, ""), (response.StatusCode, await response.Content.ReadAsStringAsync()));
        }

        private static MultipartFormDataContent Upload(object meta, string part, string fileName, byte[] data)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(JToken.FromObject(meta).ToString())), "meta", "meta.json");
            if (part != null)
                form.Add(new ByteArrayContent(data), part, fileName);
            return form;
        }

        [Fact]
        public async Task AgentUploadsProfileInfoScreensAndShadowCopiesAndTheConsoleReadsThemBack()
        {
            var agent = DatabaseFixture.AddAgent();
            var other = DatabaseFixture.AddAgent();
            var screenGuid = Guid.NewGuid();
            string backupName = Unique("copy") + ".bak";
            string imageName = Unique("image");
            int otherTaskId;
            long eventId;
            using (var db = new LogEntities(false))
            {
                var task = new ProfileInfoTask
                {
                    CreationDate = DateTime.UtcNow, StartDate = DateTime.UtcNow, Status = ClientInfoTaskStatus.Pending, OrganizationUnit = db.GetDefaultUnit(),
                    ClientTasks = new[] { new ClientinfoClientTask { ClientInfoID = other.ClientInfo.ID, Status = ClientInfoTaskStatus.Pending } }
                };
                var evt = new Event { ClientID = agent.ID, EventId = 1, OccurrenceTime = DateTime.Now, Disc = "DlpVideoEvent", ScreenGuid = screenGuid, BackupFileName = backupName };
                db.AddRange(task, evt);
                db.SaveChanges();
                (otherTaskId, eventId) = (task.ID, evt.ID);
            }
            // The console takes a saved image of the agent; the agent fetches its ProfileInfoTask, then uploads.
            var session = await server.Login();
            await Succeeds(server.Send(session, HttpMethod.Post, "api/savedImages/new", $"{{\"TargetClientID\":{agent.ID},\"Image\":{{\"Name\":\"{imageName}\",\"Comment\":\"\"}}}}"));
            using var http = DatabaseFixture.Agent(agent.GUID);
            var fetched = Assert.Single(JArray.Parse(await http.GetStringAsync($"api/tasks/{agent.GUID}")));
            Assert.Equal("ProfileInfoTask", (string)fetched["Name"]);

            // Profile info: a ZIP whose entry is an object store (signature, 32-byte header, data).
            byte[] profile = BitConverter.GetBytes(12370169555311111083UL).Concat(new byte[24]).Concat(Encoding.UTF8.GetBytes("profile-data")).ToArray();
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry("profile.bin").Open())
                entry.Write(profile);
            byte[] screens = Guid.NewGuid().ToByteArray(), shadow = Encoding.UTF8.GetBytes("shadow " + backupName);

            string uri = $"api/upload/{agent.GUID}";
            await Succeeds(http.PostAsync(uri, Upload(new { UploadType = UploadType.SwProfileInfoUpload }, "profileinfo", "profileinfo.zip", zip.ToArray())));
            await Succeeds(http.PostAsync(uri, Upload(new { UploadType = UploadType.DlpScreensUpload, ScreenGuid = screenGuid }, "data", "screens.bin", screens)));
            await Succeeds(http.PostAsync(uri, Upload(new { UploadType = UploadType.DlpShadowUpload, BackupFileName = backupName }, "data", "shadow.bin", shadow)));
            // Harmless mistake: no meta part.
            var noMeta = await http.PostAsync(uri, new MultipartFormDataContent { { new ByteArrayContent(screens), "data", "screens.bin" } });
            Assert.Equal(HttpStatusCode.InternalServerError, noMeta.StatusCode);

            Assert.Equal("profile-data", File.ReadAllText(Path.Combine(server.DataFolder, "ProfileInfo", agent.GUID.ToString())));
            using (var db = new LogEntities(false))
            {
                Assert.Equal(ClientInfoTaskStatus.Finished, db.ClientInfoClientTasks.Single(t => t.TaskID == (int)fetched["ID"]).Status);
                Assert.Equal(ClientInfoTaskStatus.Pending, db.ClientInfoClientTasks.Single(t => t.TaskID == otherTaskId).Status);
                Assert.Equal(profile, db.SavedImages.Single(i => i.Name == imageName).ImageData);
            }

            var list = JObject.Parse(await (await server.Send(session, HttpMethod.Get, $"api/upload/list/{eventId}")).Content.ReadAsStringAsync());
            var ids = list.Properties().Where(p => !p.Name.StartsWith("$")).Select(p => (int)p.Value).ToList();
            Assert.Equal(2, ids.Count);
            var read = new List<byte[]>();
            foreach (int id in ids)
                read.Add(await (await server.Send(session, HttpMethod.Get, $"api/upload/{id}")).Content.ReadAsByteArrayAsync());
            Assert.Contains(screens, read);
            Assert.Contains(shadow, read);
            var missing = await server.Send(session, HttpMethod.Get, $"api/upload/{int.MaxValue}");
            Assert.Equal((HttpStatusCode.NotFound, "Upload not found"), (missing.StatusCode, missing.ReasonPhrase));
        }

        [Fact]
        public async Task AgentDownloadsUpdateFilesLegacyUpdatesAndSplitParts()
        {
            var config = Configuration.Current;
            var components = config.UpdatesConfig.Components;
            string modules = Unique("modules"), sns = Unique("sns");
            config.UpdatesConfig.Components = new List<UpdateComponent>
            {
                new UpdateComponent { Name = UpdateComponentName.Modules, Mode = ComponentUpdateMode.Disable, CheckPeriod = 60, DestinationDir = modules },
                new UpdateComponent { Name = UpdateComponentName.SNS, Mode = ComponentUpdateMode.Disable, CheckPeriod = 60, DestinationDir = sns }
            };
            try
            {
                byte[] a = Guid.NewGuid().ToByteArray(), b = Guid.NewGuid().ToByteArray(), sw = Guid.NewGuid().ToByteArray(), big = Guid.NewGuid().ToByteArray();
                void Put(string path, byte[] data)
                {
                    path = Path.Combine(server.DataFolder, path);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, data);
                }
                Put(Path.Combine(modules, "a.bin"), a);
                Put(Path.Combine(modules, "sub", "b.bin"), b);
                Put(Path.Combine(modules, "sw.bin"), sw);
                Put(Path.Combine(sns, "42", "big.bin"), big);
                var lastVersion = new LastVersion();
                lastVersion.Modules.Add(new UpdateModule { ProductId = 3, Version = "2.0.0.0", Name = "sw.bin" });
                Xml<LastVersion>.Save(Path.Combine(server.DataFolder, modules, "LastVersion.xml"), lastVersion);

                using var http = DatabaseFixture.Agent(Guid.NewGuid());
                async Task<byte[]> Download(string uri, string fileName)
                {
                    var response = await http.GetAsync(uri);
                    Assert.True(response.StatusCode == HttpStatusCode.OK, $"{uri}: {(int)response.StatusCode} {response.ReasonPhrase}");
                    Assert.Equal(fileName, response.Content.Headers.ContentDisposition.FileName);
                    return await response.Content.ReadAsByteArrayAsync();
                }
                Assert.Equal(a, await Download("api/updates/Modules/a.bin", "a.bin"));
                Assert.Equal(b, await Download("api/updates/SFC/Modules/sub/b.bin", "b.bin"));
                Assert.Equal(sw, await Download("GetUpdate/sw/1.0", "sw.bin"));
                Assert.Equal(HttpStatusCode.NoContent, (await http.GetAsync("GetUpdate/sw/2.0.0.0")).StatusCode);

                var split = await http.GetAsync("api/updates/SplitFileInParts/big.bin");
                Assert.Equal("1", await split.Content.ReadAsStringAsync());
                Assert.Equal(big, await Download("api/updates/SNS/file_0.part", "file_0.part"));

                // Harmless mistakes: unknown component, unknown agent type, no such file.
                var wrong = await http.GetAsync("api/updates/NoSuch/a.bin");
                Assert.Equal((HttpStatusCode.BadRequest, "Wrong component name: NoSuch"), (wrong.StatusCode, wrong.ReasonPhrase));
                Assert.Equal(HttpStatusCode.BadRequest, (await http.GetAsync("GetUpdate/xyz/1.0")).StatusCode);
                var none = await http.GetAsync("api/updates/Modules/none.bin");
                Assert.Equal((HttpStatusCode.NotFound, "File not found: none.bin"), (none.StatusCode, none.ReasonPhrase));
            }
            finally
            {
                config.UpdatesConfig.Components = components;
            }
        }

        [Fact]
        public async Task WindowsLogOnUsersPasswordsAndSessions()
        {
            var agent = DatabaseFixture.AddAgent(ClientType.WINDOWS);
            var second = DatabaseFixture.AddAgent(ClientType.WINDOWS);
            string name = Unique("winuser"), hash = Sha256Hasher.GetSaltyPasswordHash(name), newHash = Sha256Hasher.GetSaltyPasswordHash(name + "2"), sid = "S-1-5-21-" + Guid.NewGuid().GetHashCode();
            DatabaseFixture.CreateAccount(name, hash, Entities.Properties.Resources.ObserverRoleName);
            int accountId;
            using (var db = new LogEntities(false))
            {
                var account = db.Accounts.Single(a => a.Name == name);
                db.WindowsAccounts.Add(new WindowsAccount { Account = account, IsDomainUser = false, ComputerOrDomainName = agent.Name, WindowsUserLogin = "bob", WindowsUserSID = sid });
                db.SaveChanges();
                accountId = account.ID;
            }
            WindowsAccount Bound() { using var db = new LogEntities(false); return db.WindowsAccounts.Single(w => w.AccountId == accountId); }
            using var http = DatabaseFixture.Agent(agent.GUID);
            string root = "api/windowsaccounts/";

            var users = JToken.Parse(await (await http.PostAsync(root + $"updatelocalusers/{agent.GUID}",
                Json(new[] { new { ComputerSID = "S-1-5-21-9", SamAccountName = "bob", UserDisplayName = "Bob", UserSID = sid } }))).Content.ReadAsStringAsync());
            Assert.Equal("bob", (string)Values(Values(users).Single(u => (string)u["SoftControlLogin"] == name)["WindowsUsers"]).Single()["WindowsLogin"]);
            var catalog = Values(JToken.Parse(await (await server.Send(await server.Login(), HttpMethod.Get, root + $"getlocalusersbyclient/{agent.GUID}")).Content.ReadAsStringAsync()));
            Assert.Equal("Bob", (string)catalog.Single()["UserDisplayName"]);

            async Task<JToken> UserInfo(Guid guid, string passwordHash) =>
                JToken.Parse(await (await http.GetAsync(root + $"getuserinfo/{guid}/{name}/{passwordHash}/0/false")).Content.ReadAsStringAsync());
            Assert.Equal("INCORRECT_LOGIN_OR_PASSWORD", (string)await UserInfo(agent.GUID, "wrong"));
            using (var db = new LogEntities(false))
                Assert.Equal(1, db.Accounts.Single(a => a.ID == accountId).WrongPasswordAttempts);
            Assert.Equal("CLIENT_NOT_FOUND", (string)await UserInfo(Guid.NewGuid(), hash));
            var info = await UserInfo(agent.GUID, hash);
            Assert.Equal(name, (string)info["SoftControlLogin"]);
            Assert.Equal(sid, (string)Values(info["WindowsUsers"]).Single()["UserSID"]);

            // The agent saves the Windows password, then the user changes the account's password.
            var windowsUser = new[] { new { WindowsUserSID = sid, EncryptedWindowsPassword = "enc1", IsWindowsPasswordInstalled = true } };
            var denied = await http.PostAsync(root + $"setuserinfo/{agent.GUID}", Json(new { SoftControlLogin = name, SoftControlPasswordHash = "wrong", WindowsUsers = windowsUser }));
            Assert.Equal("ACCESS_DENIED", denied.ReasonPhrase);
            await Succeeds(http.PostAsync(root + $"setuserinfo/{agent.GUID}", Json(new { SoftControlLogin = name, SoftControlPasswordHash = hash, WindowsUsers = windowsUser })));
            Assert.Equal(("enc1", true, true), (Bound().WindowsUserPassword, Bound().IsWindowsPasswordSaved, Bound().IsWindowsPasswordInstalled));
            await Succeeds(http.PostAsync(root + $"setuserinfo/{agent.GUID}",
                Json(new { SoftControlLogin = name, SoftControlOldPasswordHash = hash, SoftControlPasswordHash = newHash, WindowsUsers = windowsUser })));
            Assert.Equal(name, (string)(await UserInfo(agent.GUID, newHash))["SoftControlLogin"]);

            // Windows password state.
            var state = new { Name = name, PasswordHash = newHash, WindowsAccounts = new[] { new { WindowsUserSID = sid, ComputerOrDomainName = agent.Name, WindowsUserLogin = "bob", WindowsUserPassword = "enc2", IsWindowsPasswordSaved = true, IsWindowsPasswordInstalled = false } } };
            await Succeeds(http.PutAsync(root + "updatewinusers", Json(state)));
            Assert.Equal(("enc2", false), (Bound().WindowsUserPassword, Bound().IsWindowsPasswordInstalled));
            var notBound = await http.PutAsync(root + "updatewinusers", Json(new { Name = name, WindowsAccounts = new object[0] }));
            Assert.Equal((HttpStatusCode.BadRequest, "NOT_BOUND"), (notBound.StatusCode, notBound.ReasonPhrase));

            // Windows sessions: the user logs on to both machines; a stale one is expired by the job.
            foreach (var client in new[] { agent, second })
            {
                using var machine = DatabaseFixture.Agent(client.GUID);
                var logon = JObject.Parse(await (await machine.PostAsync(root + $"updatewinses/{client.GUID}",
                    Json(new { SessionAction = WinSessionAction.LOGON, SoftControlLogin = name, SessionList = new[] { name } }))).Content.ReadAsStringAsync());
                Assert.Equal(1, (int)logon["Count"]);
            }
            using (var db = new LogEntities(false))
            {
                var sessions = db.WindowsSessions.Where(s => s.AccountId == accountId).ToList();
                Assert.Equal(new[] { agent.ID, second.ID }.OrderBy(i => i), sessions.Select(s => s.ClientId).OrderBy(i => i));
                sessions.Single(s => s.ClientId == agent.ID).LastActivityTime = DateTime.UtcNow.AddHours(-1);
                db.SaveChanges();
            }
            new DeleteObsoleteWindowsSessionsJob().Do();
            using (var db = new LogEntities(false))
                Assert.Equal(second.ID, db.WindowsSessions.Single(s => s.AccountId == accountId).ClientId);
        }

        /// <summary>
        /// The agent's buffer as the listener keeps it, or null when the Guid is not registered.
        /// </summary>
        private static byte[] KeptBuffer(Guid agent)
        {
            var agents = (IDictionary)typeof(WebSocketListener).GetField("Agents", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var connection = agents[agent];
            if (connection == null)
                return null;
            var buffer = (MemoryStream)connection.GetType().GetField("buffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connection);
            lock (buffer)
                return buffer.ToArray();
        }

        private static async Task<byte[]> WaitFor(Func<byte[]> read, Func<byte[], bool> done)
        {
            for (int i = 0; i < 100 && !done(read()); i++)
                await Task.Delay(50);
            return read();
        }

        [Fact]
        public async Task AgentWebSocketRegistersItsGuidAndKeepsItsBuffer()
        {
            var agent = Guid.NewGuid();
            var uri = new Uri($"ws://127.0.0.1:{Configuration.Current.Host.Port + 1}/");
            Task Send(ClientWebSocket socket, ClientMessageType type, byte[] payload) =>
                socket.SendAsync(new byte[] { (byte)type }.Concat(payload).ToArray(), WebSocketMessageType.Binary, true, CancellationToken.None);

            // Harmless mistake: a buffer before the Guid is ignored.
            using (var early = new ClientWebSocket())
            {
                await early.ConnectAsync(uri, CancellationToken.None);
                await Send(early, ClientMessageType.SetBuffer, Encoding.UTF8.GetBytes("early"));
                await Send(early, ClientMessageType.SendGuid, Encoding.UTF8.GetBytes(agent.ToString()));
                Assert.Equal(new byte[0], await WaitFor(() => KeptBuffer(agent), b => b != null));
                await early.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                Assert.Null(await WaitFor(() => KeptBuffer(agent), b => b == null));
            }

            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(uri, CancellationToken.None);
            await Send(socket, ClientMessageType.SendGuid, agent.ToByteArray());
            await Send(socket, ClientMessageType.SetBuffer, Encoding.UTF8.GetBytes("abc"));
            await Send(socket, ClientMessageType.AppendBuffer, Encoding.UTF8.GetBytes("def"));
            Assert.Equal("abcdef", Encoding.UTF8.GetString(await WaitFor(() => KeptBuffer(agent), b => b?.Length == 6)));
            await Send(socket, ClientMessageType.SetBuffer, Encoding.UTF8.GetBytes("xy"));
            Assert.Equal("xy", Encoding.UTF8.GetString(await WaitFor(() => KeptBuffer(agent), b => b?.Length == 2)));

            await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            Assert.Null(await WaitFor(() => KeptBuffer(agent), b => b == null));
        }
    }
}
