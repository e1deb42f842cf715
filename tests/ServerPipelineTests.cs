using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Cryptography.Certificate;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server;
using ElvaLor.Enterprise.Server.Certificates;
using ElvaLor.Enterprise.Server.Handlers;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.Controllers;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ServerResources = ElvaLor.Enterprise.Server.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    [Collection(DatabaseCollection.Name)]
    public class ServerPipelineTests
    {
        private static HttpContext Caller(params RolePermissions[] held)
        {
            var context = new DefaultHttpContext
            {
                RequestServices = new ServiceCollection().AddSingleton<ISecurityEventsAccumulator, SecurityEventsAccumulator>().BuildServiceProvider()
            };
            if (held != null)
                context.Features.Set(new AuthorizationInfo { Username = "operator", Permissions = held });
            return context;
        }

        [Fact]
        public void PermissionCheckGrantsActAllowOrAnyListedPermissionOnly()
        {
            var attribute = new CustomAuthorizeAttribute(RolePermissions.RolesView, RolePermissions.RolesCreate);

            Assert.True(attribute.IsAuthorized(Caller(RolePermissions.ActAllow)));
            Assert.True(attribute.IsAuthorized(Caller(RolePermissions.ViewAll, RolePermissions.RolesCreate)));

            var notPermitted = Caller(RolePermissions.ViewAll);
            Assert.False(attribute.IsAuthorized(notPermitted));
            attribute.HandleUnauthorizedRequest(notPermitted);
            Assert.Equal(StatusCodes.Status403Forbidden, notPermitted.Response.StatusCode);

            var anonymous = Caller(null);
            Assert.False(attribute.IsAuthorized(anonymous));
            attribute.HandleUnauthorizedRequest(anonymous);
            Assert.Equal(StatusCodes.Status401Unauthorized, anonymous.Response.StatusCode);
        }

        private static async Task<HttpContext> Authenticate(Action<HttpContext> prepare)
        {
            var context = new DefaultHttpContext();
            prepare(context);
            bool passed = false;
            await new AuthenticationMiddleware(_ => { passed = true; return Task.CompletedTask; }).InvokeAsync(context);
            Assert.True(passed);
            return context;
        }

        [Fact]
        public async Task SessionHeaderIdentifiesTheConsoleOperator()
        {
            var sessionId = Guid.NewGuid();
            int unitId;
            string name = EntitiesRulesTests.Unique("pipeline");
            using (var db = new LogEntities(false))
            {
                var account = new Account { Name = name, OrganizationUnit = EntitiesRulesTests.AddUnit(db) };
                db.Sessions.Add(new Session { SessionId = sessionId, SessionAccount = account, SessionIp = "127.0.0.1", StartTime = DateTime.Now, LastRequestTime = DateTime.Now });
                db.SaveChanges();
                unitId = account.OrganizationUnit.ID;
            }
            string header = new SessionAuthHeaderHelper().Generate(sessionId).ToString();

            var known = await Authenticate(c => c.Request.Headers.Authorization = header);
            Assert.Equal(unitId, known.Items[ServerResources.OrgUnitId]);
            Assert.Equal(name, known.User.Identity.Name);
            var data = (AccumulatorData)known.Items[ServerResources.SecurityData];
            Assert.Equal(new Sha256Hasher().Hash(sessionId), data.RequestSessionIdHash);
            Assert.Equal(name, known.Features.Get<AuthorizationInfo>().Username);

            var unknown = await Authenticate(c => c.Request.Headers.Authorization = new SessionAuthHeaderHelper().Generate(Guid.NewGuid()).ToString());
            Assert.False(unknown.Items.ContainsKey(ServerResources.OrgUnitId));
            Assert.Null(unknown.Features.Get<AuthorizationInfo>());
            Assert.NotNull(unknown.Items[ServerResources.SecurityData]);
        }

        [Fact]
        public async Task ClientCertificateIdentifiesOnlyTheAgentItWasIssuedFor()
        {
            CertificatesManager.CheckCertificatesChain();
            var agent = Guid.NewGuid();
            var certificate = CertificateGenerator.GenerateClientCertificate(CertificatesManager.GetCaCertificate(true), agent);
            var attribute = new CustomAuthorizeAttribute(RolePermissions.ViewAgent);

            var own = await Authenticate(c => { c.Connection.ClientCertificate = certificate; c.Request.RouteValues["Guid"] = agent.ToString(); });
            Assert.Equal(agent, AuthenticationMiddleware.GetAgentGuid(own));
            Assert.True(attribute.IsAuthorized(own));

            var other = await Authenticate(c => { c.Connection.ClientCertificate = certificate; c.Request.RouteValues["Guid"] = Guid.NewGuid().ToString(); });
            Assert.Null(AuthenticationMiddleware.GetAgentGuid(other));
            Assert.False(attribute.IsAuthorized(other));

            var foreign = CertificateGenerator.GenerateClientCertificate(CertificateGenerator.GenerateCaCertificate(), agent);
            var forged = await Authenticate(c => { c.Connection.ClientCertificate = foreign; c.Request.RouteValues["Guid"] = agent.ToString(); });
            Assert.Null(AuthenticationMiddleware.GetAgentGuid(forged));
        }

        private static List<Event> Events(params long[] ids) => ids.Select(id => new Event { EventId = id }).ToList();

        [Fact]
        public void EventIdConsistenceKeepsOnlyTheContinuationOfTheSequence()
        {
            var handler = new EventsIDConsistenceHandler(5);
            var kept = handler.HandleEventsIDConsistence(Events(9, 4, 6, 0, 6, 5), "agent");
            Assert.Equal(new long[] { 6, 9 }, kept.Select(e => e.EventId));
            Assert.Equal(9, handler.EventIdsMax);

            var nothingNew = new EventsIDConsistenceHandler(5);
            Assert.Empty(nothingNew.HandleEventsIDConsistence(Events(3, 5), "agent"));
            Assert.Equal(5, nothingNew.EventIdsMax);
        }
    }
}
