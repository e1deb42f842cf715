namespace ElvaLor.Enterprise.Server.Handlers
{
	using System;
	using System.Linq;
	using System.Net.Http.Headers;
	using System.Security.Claims;
	using System.Security.Principal;
	using System.Threading;
	using System.Threading.Tasks;
	using ElvaLor.Enterprise.Entities;
	using ElvaLor.Enterprise.Framework;
	using ElvaLor.Enterprise.Framework.Server;
	using ElvaLor.Enterprise.Server.Certificates;
	using ElvaLor.Enterprise.Server.SecurityEventsLog;
	using Microsoft.AspNetCore.Http;
	using Microsoft.AspNetCore.Http.Extensions;
	using Microsoft.AspNetCore.Routing;
	using NLog;

	/// <summary>
	/// Finds out who sends a request, before <see cref="AuthorizationMiddleware"/> decides on it:
	/// a console operator by the "Session" authorization header, an agent by the client
	/// certificate the server's CA issued for the Guid its route names. It fills what the
	/// controllers read: Items[OrgUnitId], Items[SecurityData], the current principal and, for a
	/// console operator, the <see cref="AuthorizationInfo"/> feature. A request of neither kind
	/// passes on unidentified.
	/// </summary>
	public class AuthenticationMiddleware
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private const string CertificateAuthenticationType = "ClientCertificate";
		private readonly RequestDelegate _next;

		public AuthenticationMiddleware(RequestDelegate next)
		{
			_next = next;
		}

		/// <summary>
		/// The Guid of the agent whose certificate the request carried, or null.
		/// </summary>
		public static Guid? GetAgentGuid(HttpContext context)
		{
			var identity = context.User?.Identity;
			return identity?.AuthenticationType == CertificateAuthenticationType && Guid.TryParse(identity.Name, out var guid) ? guid : null;
		}

		public async Task InvokeAsync(HttpContext context)
		{
			var data = new AccumulatorData
			{
				RequestRemoteAddress = new RemoteAddress { Ip = context.Connection.RemoteIpAddress?.ToString(), Port = context.Connection.RemotePort },
				RequestUri = context.Request.GetDisplayUrl(),
				RequestAccountName = Localization.Resources.UnknownAccountName,
				RequestSessionIdHash = Localization.Resources.NoSessionID
			};
			context.Items[Properties.Resources.SecurityData] = data;

			var header = AuthenticationHeaderValue.TryParse(context.Request.Headers.Authorization.ToString(), out var parsed) ? parsed : null;
			if (new SessionAuthHeaderHelper().Parse(header) is Guid sessionId)
			{
				var result = await new EntitiesSessionChecker().Check(sessionId);
				if (result.Error == AuthorizationError.NoError)
				{
					data.RequestAccountName = result.Info.Username;
					data.RequestSessionIdHash = new Sha256Hasher().Hash(sessionId);
					context.Items[Properties.Resources.OrgUnitId] = result.Info.OrgUnitId;
					context.Features.Set(result.Info);
					SetPrincipal(context, new GenericIdentity(result.Info.Username, "Session"), result.Info.Roles);
				}
				else
				{
					Logger.Warn("Session of request {0} not accepted: {1}", context.Request.Path, result.Error);
				}
			}
			else if (Guid.TryParse(context.GetRouteValue("Guid")?.ToString(), out var agentGuid))
			{
				var certificate = await context.Connection.GetClientCertificateAsync();
				if (certificate != null && CredentialsValidator.ValidateCredentials(agentGuid, certificate))
				{
					data.RequestAccountName = agentGuid.ToString();
					using (var entities = new LogEntities(false))
					{
						var orgUnit = entities.FindClient(agentGuid)?.OrganizationUnit;
						if (orgUnit != null)
							context.Items[Properties.Resources.OrgUnitId] = orgUnit.ID;
					}
					SetPrincipal(context, new GenericIdentity(agentGuid.ToString(), CertificateAuthenticationType), null);
				}
				else if (certificate != null)
				{
					Logger.Warn("Client certificate of request {0} not accepted for agent {1}", context.Request.Path, agentGuid);
				}
			}

			await _next(context);
		}

		private static void SetPrincipal(HttpContext context, IIdentity identity, string[] roles)
		{
			var principal = new GenericPrincipal(identity, roles);
			context.User = principal;
			Thread.CurrentPrincipal = principal;
		}
	}
}
