namespace ElvaLor.Enterprise.Server.Handlers
{
	using System.Diagnostics;
	using System.Threading.Tasks;
	using Microsoft.AspNetCore.Http;
	using NLog;

	/// <summary>
	/// Logs each request with the status it was answered with and how long it took.
	/// </summary>
	public class RequestLoggingMiddleware
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly RequestDelegate _next;

		public RequestLoggingMiddleware(RequestDelegate next)
		{
			_next = next;
		}

		public async Task InvokeAsync(HttpContext context)
		{
			var watch = Stopwatch.StartNew();
			Logger.Debug("Request {0} {1} from {2}", context.Request.Method, context.Request.Path, context.Connection.RemoteIpAddress);
			try
			{
				await _next(context);
			}
			finally
			{
				Logger.Info("{0} {1} answered {2} in {3} ms", context.Request.Method, context.Request.Path, context.Response.StatusCode, watch.ElapsedMilliseconds);
			}
		}
	}
}
