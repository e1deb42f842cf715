using System;
using System.Linq;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.Handlers;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using NLog;

namespace ElvaLor.Enterprise.Server.WebApi.ExtensionPoints
{
    /// <summary>
    /// Marks an action as open to the console accounts holding ActAllow or any of the given
    /// permissions, and to the agent whose Guid the route names. The caller is the one
    /// <see cref="AuthenticationMiddleware"/> found; <see cref="Handlers.AuthorizationMiddleware"/>
    /// asks this attribute before the action runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class CustomAuthorizeAttribute : System.Attribute
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly RolePermissions[] permissions;

        public CustomAuthorizeAttribute(params RolePermissions[] permissions)
        {
            this.permissions = permissions ?? new RolePermissions[0];
        }

        public bool IsAuthorized(HttpContext context)
        {
            var info = context.Features.Get<AuthorizationInfo>();
            if (info != null)
            {
                return info.Permissions != null
                    && info.Permissions.Any(p => p == RolePermissions.ActAllow || permissions.Contains(p));
            }

            return AuthenticationMiddleware.GetAgentGuid(context) is Guid agent
                && Guid.TryParse(context.GetRouteValue("Guid")?.ToString(), out var routeGuid)
                && agent == routeGuid;
        }

        /// <summary>
        /// 401 when the caller brought no valid session or certificate, 403 when it is known but
        /// not permitted; either way the refusal goes into the security log.
        /// </summary>
        public void HandleUnauthorizedRequest(HttpContext context)
        {
            bool known = context.Features.Get<AuthorizationInfo>() != null || AuthenticationMiddleware.GetAgentGuid(context) != null;
            Logger.Warn("Request {0} refused: {1}", context.Request.Path, known ? "not permitted" : "not authenticated");

            var accumulator = context.RequestServices.GetService<ISecurityEventsAccumulator>();
            accumulator?.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = context.Items[Properties.Resources.OrgUnitId] as int?,
                Action = known ? SecurityEventAction.InsufficientPermissions : SecurityEventAction.Unauthorize,
                UnauthCause = known ? null : UnauthorizeCause.SessionMissing
            }, context.Items[Properties.Resources.SecurityData] as AccumulatorData);

            context.Response.StatusCode = known ? StatusCodes.Status403Forbidden : StatusCodes.Status401Unauthorized;
        }
    }
}
