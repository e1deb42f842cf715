/*
 * Adds the authentication and authorization middleware to an application builder; the middleware
 * runs in the order these calls are made.
 */
using Microsoft.AspNetCore.Builder;

namespace ElvaLor.Enterprise.Server.Handlers
{
	public static class ScMiddlewareExtension 
	{
		public static IApplicationBuilder UseScAuthentication(this IApplicationBuilder builder)
		{
			return builder.UseMiddleware<AuthenticationMiddleware>();
		}

		public static IApplicationBuilder UseScAuthorization(this IApplicationBuilder builder)
		{
			return builder.UseMiddleware<AuthorizationMiddleware>();
		}
	}	
}
