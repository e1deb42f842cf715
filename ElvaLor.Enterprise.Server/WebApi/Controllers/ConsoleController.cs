/*
 * Opens a console session from a Basic authentication header and offers a heartbeat call.
 * GetSessionID parses the header and checks the credentials with the entities checker. On failure
 * it maps the checker's error to a security-event cause and a 401 code. On success it replaces
 * every stored session of the account with a new one, records a login event under the hashed
 * session id, and returns the auth info with the new session id and the account policy. The
 * accumulator given to the constructor is handed to the base controller and receives every logged
 * event.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.Localization;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/console")]
    public class ConsoleController : BaseController
    {
        public ConsoleController(ISecurityEventsAccumulator secAccumulator) : base(secAccumulator)
        {

        }
        /// <summary>
        /// Each controller instance creates its own helpers. The hasher turns session ids into the
        /// hashes written to events and logs.
        /// </summary>
        private readonly BasicAuthHeaderHelper _authHeaderHelper = new BasicAuthHeaderHelper();
        private readonly EntitiesBasicAuthDataChecker _rbacChecker = new EntitiesBasicAuthDataChecker();

        private readonly Sha256Hasher _hasher = new Sha256Hasher();

        [HttpGet("getsessionid")]
        public async Task<IActionResult> GetSessionID()
        {
            // A missing or unparsable header gives a null header here. The as-cast gives null
            // whenever the helper's result is not BasicAuthData, and that leads into the 401
            // branch below.
            var authHeader = AuthenticationHeaderValue.TryParse(Request.Headers["Authorization"].ToString(), out var ah) ? ah : null;
            var authData = _authHeaderHelper.Parse(authHeader) as BasicAuthData;

            AccumulatorData secAccData = new AccumulatorData();

            if (authData == null)
            {
                secAccData.RequestAccountName = Resources.UnknownAccountName;
                secAccData.RequestSessionIdHash = Resources.NoSessionID;

                secAccumulator.LogEvent(new SecurityEvent() { OrganizationUnitId = null, Action = SecurityEventAction.Unauthorize, UnauthCause = UnauthorizeCause.UnknownRequestSource }, secAccData);
                

                Logger.Warn("Cannot parse received authorization header as basic authentication header.");

                if (authHeader != null)
                {
                    Logger.Warn("Authorization header. Scheme: '{0}'", authHeader.Scheme ?? string.Empty);
                }

                return GenerateAResponse(401, "NO_BASIC_AUTH_HEADER");
            }

            var authResult = await _rbacChecker.Check(authData); 
            if (authResult.Error != AuthorizationError.Success)
            {
                secAccData.RequestAccountName = authData.Username;
                secAccData.RequestSessionIdHash = Resources.NoSessionID;
                // AccountDenied is the fallback cause for any error not mapped below. For example,
                // PasswordHashNotMatch sets WrongPassword, and none of the following else-if tests
                // match, so that cause stays. The response then falls through to
                // INCORRECT_LOGIN_OR_PASSWORD.
                var cause = UnauthorizeCause.AccountDenied;
                if (authResult.Error == AuthorizationError.PasswordHashNotMatch)
                {
                    cause = UnauthorizeCause.WrongPassword;
                }
                if (authResult.Error == AuthorizationError.AccountPasswordExpired)
                {
                    cause = UnauthorizeCause.PasswordExpired;
                }
                else if (authResult.Error == AuthorizationError.AccountLocked)
                {
                    cause = UnauthorizeCause.AccountLocked;
                }
                else if (authResult.Error == AuthorizationError.TokenMisMatch)
                {
                    cause = UnauthorizeCause.TokenMisMatch;
                }
                else if (authResult.Error == AuthorizationError.MissingToken)
                {
                    cause = UnauthorizeCause.NeedChallenge;
                }
                // The two token-exchange states are not written as security events. Every other
                // failure is, including SqlDefaultConnectionFailed with the fallback cause.
                if(authResult.Error != AuthorizationError.MissingToken && authResult.Error != AuthorizationError.TokenReceivedWithoutChallenge)
                    secAccumulator.LogEvent(new SecurityEvent() { OrganizationUnitId = null, Action = SecurityEventAction.Unauthorize, UnauthCause = cause, EventAccountName = authData.Username, SessionIDHash = Resources.NoSessionID }, secAccData);


                // Each specific error below gets its own response code, and anything else ends in
                // INCORRECT_LOGIN_OR_PASSWORD.
                if (authResult.Error == AuthorizationError.SqlDefaultConnectionFailed)
                {
                    Logger.Warn("User with login '{0}' not authenticated. SQL Server is not available", authData.Username);
                    return GenerateAResponse(401, "SQL_SERVER_STOP");
                }

                if (authResult.Error == AuthorizationError.AccountLocked)
                {
                    Logger.Warn("User with login '{0}' is locked.", authData.Username);
                    return GenerateAResponse(401, "ACCOUNT_LOCKED");
                }

                if (authResult.Error == AuthorizationError.AccountPasswordExpired)
                {
                    Logger.Warn("User with login '{0}' must renew his password. Password expired.", authData.Username);
                    return GenerateAResponse(401, "PASSWORD_EXPIRED");
                }

                if (authResult.Error == AuthorizationError.TokenMisMatch)
                {
                    Logger.Warn("User with login '{0}' provided invalid token.", authData.Username);
                    return GenerateAResponse(401, "WRONG_TOKEN");
                }
                if (authResult.Error == AuthorizationError.MissingToken)
                {
                    return GenerateAResponse(401, "NO_TOKEN");
                }
                if (authResult.Error == AuthorizationError.TokenReceivedWithoutChallenge)
                {
                    return GenerateAResponse(401, "NEED_TOKEN");
                }

                Logger.Warn("User with login '{0}' not authenticated.", authData.Username);

                return GenerateAResponse(401, "INCORRECT_LOGIN_OR_PASSWORD");
            }

            var ip = HttpContext.Connection.RemoteIpAddress?.ToString();

            // The new id is stored in Info so the client receives it in the response.
            authResult.Info.SessionId = Guid.NewGuid();
            try
            {
                // Single throws when no non-removed account has this name, or when more than one
                // does, and the catch below turns that into a 500. The Include makes
                // OrganizationUnit available for the login event.
                var newSession =
                    new Session()
                    {
                        SessionId = authResult.Info.SessionId,
                        SessionAccount = Context.Accounts.Include(p => p.OrganizationUnit).Where(Account.IsNotRemoved).Single(p => p.Name == authData.Username),
                        SessionIp = ip,
                        StartTime = DateTime.Now,
                        LastRequestTime = DateTime.Now
                    };

               

                // All earlier sessions of the account are removed, so after the save the account
                // keeps only this new session.
                var accSessions = Context.Sessions.Where(p => p.SessionAccount.ID == newSession.SessionAccount.ID);
                foreach (var accSession in accSessions)
                {
                    Context.Sessions.Remove(accSession);
                }

                Context.Sessions.Add(newSession);
                // A single SaveChanges applies the removals and the insert together.
                Context.SaveChanges();


                secAccData.RequestAccountName = authData.Username;
                // Only the hash of the session id goes into the event data and the log lines.
                secAccData.RequestSessionIdHash = _hasher.Hash(authResult.Info.SessionId);

                secAccumulator.LogEvent(new SecurityEvent() {OrganizationUnitId = newSession.SessionAccount.OrganizationUnit.ID, Action = SecurityEventAction.Login }, secAccData);

                Logger.Info("Session with id hash {0} created for user '{1}' from ip {2}.", secAccData.RequestSessionIdHash, authResult.Info.Username, ip);

                authResult.Info.AccountPolicy = AccountPoliciesHelper.GetPolicy();

                return GenerateAResponse(authResult.Info);
            }
            catch
            {
                // Any exception from building or saving the session lands here. Only the username
                // is logged, not the exception.
                Logger.Error("Can't create session entity for user with login '{0}'.", authData.Username);
                return GenerateAResponse(500, "UNKNOWN_SERVER_ERROR");
            }
        }

        /// <summary>
        /// The attribute requires the View permission; the body only logs and returns the default
        /// response.
        /// </summary>
        [HttpPut("heartbeat")]
        [CustomAuthorize(new[] {RolePermissions.View })]
        public IActionResult PutHeartbeat()
        {
            Logger.Trace("Heartbeat received");
            return GenerateAResponse();
        }
    }
}
