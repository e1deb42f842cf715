namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Result codes of the credential and session checkers. The controllers read them under
    /// older names, which are aliases of the checkers' codes.
    /// </summary>
    public enum AuthorizationError
    {
        NoError = 0,
        Success = NoError,
        NO_ERROR = NoError,

        AccessDenied = 1,
        TokenHasWrongFormat = 2,

        DatabaseError = 3,
        SqlDefaultConnectionFailed = DatabaseError,
        SQL_SERVER_STOP = DatabaseError,

        AccountLocked = 4,
        AUTH_BLOCKED = AccountLocked,

        PasswordInvalid = 5,
        PasswordHashNotMatch = PasswordInvalid,
        AUTH_ERROR = PasswordInvalid,

        PasswordExpired = 6,
        AccountPasswordExpired = PasswordExpired,
        EXPIRED_PASSWORD = PasswordExpired,

        /// <summary>No token is bound to the account and none was sent.</summary>
        TokenNotProvided = 7,
        MissingToken = TokenNotProvided,
        TOKEN_NOT_FOUND = TokenNotProvided,

        /// <summary>A token is bound to the account and none was sent.</summary>
        TokenRequired = 8,
        TokenReceivedWithoutChallenge = TokenRequired,
        TOKEN_NOT_MATCH_NEED_TOKEN = TokenRequired,

        /// <summary>The sent token is bound to another account.</summary>
        DuplicateTokenFound = 9,
        TokenMisMatch = DuplicateTokenFound,
        TOKEN_NOT_MATCH = DuplicateTokenFound,

        SessionIdHasWrongFormat = 10,
        NoSuchSessionRegistered = 11
    }
}
