using ElvaLor.Enterprise.Framework.Server;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Authorization result
    /// </summary>
    public struct AuthorizationResult
    {
        /// <summary>
        /// Authorization error code
        /// </summary>
        public AuthorizationError Error;

        /// <summary>
        /// Authorization information
        /// </summary>
        public AuthorizationInfo Info;

        /// <summary>
        /// Creates an instance of <see cref="AuthorizationResult"/> with the specified error code
        /// </summary>
        /// <param name="error">Authorization error code</param>
        public AuthorizationResult(AuthorizationError error) : this(error, null)
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="AuthorizationResult"/> with the specified error code and authorization information
        /// </summary>
        /// <param name="error">Authorization error code</param>
        /// <param name="info">Authorization information</param>
        public AuthorizationResult(AuthorizationError error, AuthorizationInfo info)
        {
            // A struct constructor must assign every field before it returns, so neither
            // assignment can be dropped.
            Error = error;
            // Info is null when built through the error-only constructor or as a default value, so
            // callers must check it before use.
            Info = info;
        }
    }
}
