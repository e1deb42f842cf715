using System;
using System.Net.Http.Headers;
using System.Text;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Helper class for storing and getting basic auth credentials to/from HTTP specification compatible string
    /// </summary>
    public class BasicAuthHeaderHelper
    {
        /// <summary>
        /// Authentication method
        /// </summary>
        private const string AuthName = "Basic";

        /// <summary>
        /// Generates BASIC authentication string with specified data storage
        /// </summary>
        /// <param name="authData"><see cref="BasicAuthData"/> holding BASIC authentication data</param>
        /// <returns>BASIC generated string on success, or <c>null</c> if no credentials were specified</returns>
        public AuthenticationHeaderValue Generate(object authData)
        {
            // Anything other than BasicAuthData, including null, yields no header.
            if (authData is BasicAuthData basicAuthData)
            {
                // The token is appended as a third field only when present, so Parse can tell the
                // forms apart by field count: "u:p" versus "u:p:t".
                string basicAuthString = string.IsNullOrEmpty(basicAuthData.TokenHash) ?
                    $"{basicAuthData.Username}:{basicAuthData.PasswordHash}" :
                    $"{basicAuthData.Username}:{basicAuthData.PasswordHash}:{basicAuthData.TokenHash}";

                // Encoded as UTF-16 (Encoding.Unicode) rather than the usual UTF-8 before base64;
                // Parse tries UTF-16 first to match.
                return new AuthenticationHeaderValue(AuthName, Convert.ToBase64String(Encoding.Unicode.GetBytes(basicAuthString)));
            }

            return null;
        }

        /// <summary>
        /// Parses specified <see cref="AuthenticationHeaderValue"/> structure to the specified <see cref="BasicAuthData"/>
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public object Parse(AuthenticationHeaderValue header)
        {
            // The scheme comparison is case-sensitive, so "basic" is rejected.
            if (header == null || header.Scheme != AuthName || header.Parameter == null)
            {
                return null;
            }

            try
            {
                // Any colon inside a field adds an extra chunk and the header is then rejected.
                string[] chunks = Encoding.Unicode.GetString(Convert.FromBase64String(header.Parameter)).Split(':');

                // A single chunk means no colon was found in the UTF-16 reading, so the bytes are
                // re-read as UTF-8 to accept headers from standard clients.
                if (chunks.Length == 1)
                {
                    chunks = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter)).Split(':');
                }

                // Two or three fields are accepted; an empty username or password yields null, but
                // an empty token is kept as an empty string.
                return chunks.Length switch
                {
                    2 => chunks[0] == String.Empty || chunks[1] == String.Empty ? null : new BasicAuthData(chunks[0], chunks[1], null),
                    3 => chunks[0] == String.Empty || chunks[1] == String.Empty ? null : new BasicAuthData(chunks[0], chunks[1], chunks[2]),
                    _ => null,
                };
            }
            catch (Exception)
            {
                // Bad base64 or decoding errors are reported as null instead of thrown.
                return null;
            }
        }
    }
}
