using System;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    [Collection(DatabaseCollection.Name)]
    public class AgentSmokeTests
    {
        public AgentSmokeTests(DatabaseFixture server)
        {
        }

        [Fact]
        public async Task AgentWithItsCertificateIsServedOthersAreRefused()
        {
            var agent = DatabaseFixture.AddAgent();
            using var own = DatabaseFixture.Agent(agent.GUID);
            var answer = await own.GetAsync($"api/certificates/{agent.GUID}");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);

            using var other = DatabaseFixture.Agent(Guid.NewGuid());
            Assert.Equal(HttpStatusCode.Unauthorized, (await other.GetAsync($"api/certificates/{agent.GUID}")).StatusCode);
            using var none = DatabaseFixture.Agent(null);
            Assert.Equal(HttpStatusCode.Unauthorized, (await none.GetAsync($"api/certificates/{agent.GUID}")).StatusCode);
        }
    }
}
