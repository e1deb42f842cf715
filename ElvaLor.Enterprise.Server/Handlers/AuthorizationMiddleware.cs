/*
 * Lets a request through only if its matched endpoint has no CustomAuthorizeAttribute in its
 * metadata, or if that attribute's IsAuthorized accepts the context. Otherwise the attribute's
 * HandleUnauthorizedRequest writes the outcome and the rest of the pipeline is not called. The
 * logger, the next delegate and the attribute are the only things InvokeAsync uses.
 */
namespace ElvaLor.Enterprise.Server.Handlers
{
	using System;
	using System.Threading.Tasks;
	using System.Web;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Http;
	using Server.WebApi.ExtensionPoints;
    using NLog;
	using Microsoft.AspNetCore.Mvc.Controllers;
	using System.Security.Claims;
	using Microsoft.AspNetCore.Authorization.Policy;
	using Microsoft.AspNetCore.Routing;
	using System.Diagnostics;

	public class AuthorizationMiddleware
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly RequestDelegate _next;
		private readonly ElvaLor.Enterprise.Server.SecurityEventsLog.ISecurityEventsAccumulator _secEventsAccumulator;
		private readonly IAuthorizationPolicyProvider _policyProvider;

		public AuthorizationMiddleware(RequestDelegate next, 
			ElvaLor.Enterprise.Server.SecurityEventsLog.ISecurityEventsAccumulator secEventsAccumulator,
			IAuthorizationPolicyProvider policyProvider)
		{
			_next = next;
			_secEventsAccumulator = secEventsAccumulator;
			_policyProvider = policyProvider;
		}
		
		public async Task InvokeAsync(HttpContext context)
		{
			Logger.Trace("Check authorization");
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			// GetEndpoint returns null until routing has picked an endpoint, and the
			// null-conditional then gives null, which counts as no attribute. So this middleware
			// enforces nothing unless it runs after routing.
			CustomAuthorizeAttribute authAttr = context.GetEndpoint()?.Metadata.GetMetadata<CustomAuthorizeAttribute>();
			if (authAttr == null || authAttr.IsAuthorized(context))
			{
				await _next(context);
			}
			else
			{
				authAttr.HandleUnauthorizedRequest(context);
			}
		}
	}
}
