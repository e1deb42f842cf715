using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Server;
using Newtonsoft.Json.Linq;
using Xunit;
using TS = ElvaLor.Enterprise.Entities.Domain.Tasks.ClientInfoTaskStatus;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Client tasks: the console creates, lists and cancels them; agents fetch their subtasks
    /// and report on them over api/tasks/{Guid}.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class TaskJobsTests
    {
        private readonly DatabaseFixture server;
        public TaskJobsTests(DatabaseFixture server) => this.server = server;

        /// <summary>
        /// The console creates a scan task for the agents and gives its ID.
        /// </summary>
        private async Task<int> CreateScanTask(AuthenticationHeaderValue session, params Client[] agents)
        {
            string body = "{\"Task\":{\"$type\":\"ElvaLor.Enterprise.Entities.Domain.Tasks.ScanClientTask, ElvaLor.Enterprise.Entities\",\"ScanMemory\":true}," +
                $"\"ClientIds\":[{string.Join(",", agents.Select(a => a.ID))}]}}";
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/tasks", body)).StatusCode);
            using var db = new LogEntities(false);
            return db.ClientInfoClientTasks.Where(t => t.ClientInfoID == agents[0].ClientInfo.ID).Max(t => t.TaskID);
        }

        private static async Task<JArray> Fetch(Client agent)
        {
            using var http = DatabaseFixture.Agent(agent.GUID);
            return JArray.Parse(await http.GetStringAsync($"api/tasks/{agent.GUID}"));
        }

        [Fact]
        public async Task ScanTaskIsHandedToEachAgentOnceAndFollowsTheirReports()
        {
            var agents = new[] { DatabaseFixture.AddAgent(), DatabaseFixture.AddAgent() };
            var session = await server.Login();
            int id = await CreateScanTask(session, agents);

            async Task<JToken> Listed() => JArray.Parse(await (await server.Send(session, HttpMethod.Get, "api/tasks")).Content.ReadAsStringAsync())
                .Single(t => (int)t["ID"] == id);
            async Task Report(TS status)
            {
                foreach (var agent in agents)
                {
                    using var http = DatabaseFixture.Agent(agent.GUID);
                    var answer = await http.PostAsync($"api/tasks/{agent.GUID}", new StringContent($"[{{\"ID\":{id},\"Status\":{(int)status}}}]", Encoding.UTF8, "application/json"));
                    Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                }
                new TaskStatusUpdateJob().Do();
            }

            foreach (var agent in agents)
            {
                var task = Assert.Single(await Fetch(agent));
                Assert.Equal((id, "ServerScanTask"), ((int)task["ID"], (string)task["Name"]));
                Assert.Equal("1", (string)task["Parameters"].Single(p => (string)p["Key"] == "ScanMemory")["Value"]);
                Assert.Empty(await Fetch(agent));
            }
            await Report(TS.InProcess);
            Assert.Equal((int)TS.InProcess, (int)(await Listed())["Status"]);
            await Report(TS.Completed);
            var done = await Listed();
            Assert.Equal((int)TS.Completed, (int)done["Status"]);
            Assert.All(done["ClientTasks"], t => Assert.Equal((int)TS.Completed, (int)t["Status"]));
        }

        [Fact]
        public async Task PendingTaskIsCanceledAndNoLongerHandedOut()
        {
            var agent = DatabaseFixture.AddAgent();
            var session = await server.Login();
            int id = await CreateScanTask(session, agent);
            async Task<CancelTaskStatus> Cancel(int task) =>
                (CancelTaskStatus)int.Parse(await (await server.Send(session, HttpMethod.Put, "api/tasks/cancel", task.ToString())).Content.ReadAsStringAsync());

            Assert.Equal(CancelTaskStatus.TaskCanceled, await Cancel(id));
            Assert.Empty(await Fetch(agent));
            Assert.Equal(CancelTaskStatus.TaskNotFound, await Cancel(int.MaxValue));

            // a task one agent has already taken is refused as a whole: the other agent still gets it
            var (waiting, taking) = (DatabaseFixture.AddAgent(), DatabaseFixture.AddAgent());
            int taken = await CreateScanTask(session, waiting, taking);
            Assert.Single(await Fetch(taking));
            Assert.Equal(CancelTaskStatus.TaskInProcess, await Cancel(taken));
            Assert.Single(await Fetch(waiting));
        }
    }
}
