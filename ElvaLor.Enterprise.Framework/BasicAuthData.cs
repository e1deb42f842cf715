namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Information about user preferred username and password
    /// </summary>
    public class BasicAuthData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasicAuthData"/> class
        /// </summary>
        /// <param name="username"></param>
        /// <param name="passwordHash"></param>
        /// <param name="tokenHash"></param>
        public BasicAuthData(string username, string passwordHash, string tokenHash)
        {
            // Stored as given, with no checks; Parse never builds one with an empty username or
            // password hash.
            Username = username;
            PasswordHash = passwordHash;
            // Null or empty means no token, and Generate then writes only two colon-separated
            // fields.
            TokenHash = tokenHash;
        }

        /// <summary>
        /// Gets or sets a username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets a passwordHash
        /// </summary>
        public string PasswordHash { get; set; }

        /// <summary>
        /// Gets or sets a tokenHash
        /// </summary>
        public string TokenHash { get; set; }
    }
}
