using System;
using System.Net;

namespace ElvaLor.Enterprise.UI
{
    /// <summary>
    /// Base exception class for all possible errors
    /// </summary>
	public class WebApiException : ApplicationException
	{
        /// <summary>
        /// Default constructor
        /// </summary>
        public WebApiException()
        { }

        /// <summary>
        /// Wraps a lower-level failure as the inner exception; the message is left empty, so
        /// callers should read the inner exception for detail.
        /// </summary>
        protected WebApiException(Exception e) : base("", e)
        { }

        /// <summary>
        /// Matched request string
        /// </summary>
        public string Request { get; set; }

        /// <summary>
        /// HTTP status code
        /// </summary>
        public HttpStatusCode Code { get; set; }

        /// <summary>
        /// Additional information
        /// </summary>
        public string Info { get; set; }
    }

    /// <summary>
    /// <see cref="HttpStatusCode.Unauthorized"/> exception
    /// </summary>
    public class UnauthorizedException : WebApiException
    {
        /// <summary>
        /// Only the request string is kept; Code is not set here, so it holds its default value
        /// unless a caller assigns it.
        /// </summary>
        public UnauthorizedException(string request)
        {
            this.Request = request;
        }
    }

    /// <summary>
    /// <see cref="HttpStatusCode.Forbidden"/> exception
    /// </summary>
    public class ForbiddenException : WebApiException
    {
        public ForbiddenException(string request)
        {
            this.Request = request;
        }
    }

    /// <summary>
    /// Exception, thrown after some network connection problem
    /// </summary>
    public class ConnectionException : WebApiException
    {
        /// <summary>
        /// The network failure is kept as the inner exception so its details are not lost.
        /// </summary>
        public ConnectionException(Exception e) : base(e)
        { }
    }

    /// <summary>
    /// Carries no request, code or info, so a handler can tell it apart only by its type.
    /// </summary>
    public class LongOperationException : WebApiException
    {
        public LongOperationException()
            : base()
        {}
    }

    /// <summary>
    /// <see cref="HttpStatusCode.InternalServerError"/> exception
    /// </summary>
    public class InternalServerErrorException : WebApiException
    {
        /// <summary>
        /// As with the other status exceptions, Code is not filled in; the type alone stands for
        /// the status.
        /// </summary>
        public InternalServerErrorException(string request)
        {
            this.Request = request;
        }
    }
}
