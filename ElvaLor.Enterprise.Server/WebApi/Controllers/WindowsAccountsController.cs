/*
 * Serves the Windows agent side of account handling: it keeps a per-client catalog of local
 * Windows users, authenticates a login entered on a Windows client and returns the Windows
 * credentials it may use, records password changes and saved Windows passwords, and mirrors the
 * set of active Windows sessions per client. Every action reads and writes through the Context and
 * Logger inherited from BaseController, and wraps its body in a catch that logs the exception and
 * answers with an error. Client-facing actions first resolve the client by the GUID in the route,
 * requiring IsUsed and, for most of them, a Windows client type and an allowed status. Session
 * limits from the account policies are checked both when a user logs in through GetUserInfo and
 * when sessions are reported through PostWindowsSessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Properties;
using ElvaLor.Enterprise.Framework;
using static ElvaLor.Enterprise.Framework.Server.Configuration;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using System.Threading.Tasks;
using System.Xml.Linq;
using Resources = ElvaLor.Enterprise.Server.Localization.Resources;


namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    /// <summary>
    /// Only the two catalog listings carry CustomAuthorize; the other actions identify the caller
    /// through the client GUID in the route and, where credentials are sent, by comparing stored
    /// hashes inside their bodies.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.Route("api/windowsaccounts")]
    public class WindowsAccountsController : BaseController
    {
        #region Constructors

        /// <summary>
        /// The accumulator is handed to the base class; GetUserInfo records authentication failures
        /// through the inherited secAccumulator.
        /// </summary>
        public WindowsAccountsController(ISecurityEventsAccumulator secAccumulator) : base(secAccumulator) { }

        #endregion

        #region Request Methods

        [Microsoft.AspNetCore.Mvc.HttpGet("getlocalusers")]
        [CustomAuthorize(RolePermissions.ENTERPRISE_ACCOUNT_LOCAL_USERS_CATALOG)]
        public IActionResult GetAllLocalUsers()
        {
            // Any failure while building or running the query, including the count below, is
            // logged and answered with status 500 and no body.
            try
            {
                Logger.Trace("Getting local users catalog ...");

                // Client and ClientInfo are loaded with each row so FullDNS is available for
                // sorting; rows come ordered by computer DNS name, then by account name, e.g.
                // host-a/admin, host-a/guest, host-b/admin.
                var usersCatalog = Context.LocalUsers
                                        .Include(p => p.Client)
                                            .ThenInclude(p => p.ClientInfo)
                                        .OrderBy(p => p.Client.ClientInfo.FullDNS)
                                        .ThenBy(p => p.SamAccountName);

                // Count() runs its own query against the database; the catalog itself is passed on
                // as an unmaterialised query.
                Logger.Trace("Return user count ={0}", usersCatalog.Count());

                return GenerateAResponse(usersCatalog);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail getting local users catalog.");

                return GenerateAResponse(500, null);
            }
        }

        [Microsoft.AspNetCore.Mvc.HttpGet("getlocaluser/{computerName}/{userSid}")]
        public IActionResult GetLocalUser(string computerName, string userSid)
        {
            try
            {
                Logger.Trace("Geting local user for computerName = {0}; userSid = {1}", computerName, userSid);

                // Matches on the computer's FullDNS and the user SID; SingleOrDefault gives null
                // when nothing matches and throws when several rows match, which the catch turns
                // into a 500.
                var localUser = Context.LocalUsers
                                        .Include(p => p.Client)
                                            .ThenInclude(p => p.ClientInfo)
                                        .SingleOrDefault(p => p.Client.ClientInfo.FullDNS == computerName && p.UserSID == userSid);

                // The null-conditional access lets an unmatched lookup log an empty name instead
                // of throwing.
                Logger.Trace("Return user ={0}", localUser?.SamAccountName);

                return GenerateAResponse(localUser);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail getting local users for computer.");

                return GenerateAResponse(500, null);
            }
        }

        [Microsoft.AspNetCore.Mvc.HttpGet("getlocalusersbyclient/{Guid}")]
        [CustomAuthorize(RolePermissions.ENTERPRISE_ACCOUNT_LOCAL_USERS_CATALOG)]
        public IActionResult GetLocalUsersbyClient(Guid guid)
        {
            try
            {
                Logger.Trace("Getting local users for clientGuid = {0}", guid.ToString());

                // Filters by the client's GUID rather than its numeric ID, so the path goes
                // through Client; an unknown GUID yields an empty list, not an error.
                var usersCatalog = Context.LocalUsers
                                        .Include(p => p.Client)
                                            .ThenInclude(p => p.ClientInfo)
                                        .Where(p => p.Client.GUID == guid)
                                        .OrderBy(p => p.SamAccountName);

                Logger.Trace("Return user count ={0}", usersCatalog.Count());

                return GenerateAResponse(usersCatalog);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail getting local users for client.");

                return GenerateAResponse(500, null);
            }
        }

        /// <summary>
        /// Synchronises the stored local-user catalog of one client with the list the client posts,
        /// then returns every account whose Windows bindings that client may use. A null array
        /// skips the sync but still builds the answer; an empty array deletes every stored row for
        /// the client.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost("updatelocalusers/{guid}")]
        public IActionResult PostLocalUsers(Guid guid, [FromBody] Entities.DTO.LocalUsersDTO[] localUsers)
        {
            try
            {
                // Read without tracking because only the client's ID, name and storage links are
                // used; both storage navigations are included because the storage choice below
                // picks between them.
                var client = Context.Clients
                    .AsNoTracking()
                    .Include(p => p.OrganizationUnit)
                        .ThenInclude(p => p.NewStorage)
                    .Include(p => p.CustomNewStorage)
                    .SingleOrDefault(p => p.GUID == guid && p.IsUsed);
                if (client == null)
                {
                    Logger.Trace("Client with GUID = {0} not found",guid);
                    // The posted array is echoed back together with the error code.
                    return GenerateAResponse(400, "CLIENT_NOT_FOUND", localUsers);
                }

                if (localUsers != null)
                {
                    Logger.Trace("Updating {0} local users from client GUID = {1}", localUsers.Length, guid);
                    // existLocalUsers stays a query: each FirstOrDefault and the later foreach
                    // re-run it against the database, so users added in this request are not part
                    // of it until SaveChanges.
                    var existLocalUsers = Context.LocalUsers.Include(p => p.Client).Where(p => p.Client.GUID == guid);

                    // An empty list means the client reports no local users, so every stored row
                    // for it is removed.
                    if (localUsers.Length == 0)
                    {
                        if (existLocalUsers.Count() != 0)
                        {
                            Context.LocalUsers.RemoveRange(existLocalUsers);
                        }
                    }
                    else
                    {
                        // Collects the SIDs that remain after the merge; stored rows whose SID is
                        // absent are deleted afterwards. Example: stored A,B and posted B,C give B
                        // updated, C added and A removed.
                        List<string> userSids = new List<string>();
                        foreach (var newUser in localUsers)
                        {
                            var existUser = existLocalUsers.FirstOrDefault(u => u.UserSID == newUser.UserSID);
                            if (existUser == null)
                            {
                                // New rows take ClientId from the untracked client, which is
                                // enough for the foreign key; ComputerSID is written only when a
                                // row is created.
                                existUser = Context.LocalUsers.Add(new LocalUsersCatalog()
                                {
                                    ClientId = client.ID,
                                    ComputerSID = newUser.ComputerSID,
                                    SamAccountName = newUser.SamAccountName,
                                    UserDisplayName = newUser.UserDisplayName,
                                    UserSID = newUser.UserSID
                                }).Entity;
                            }
                            else
                            {
                                // Only the name fields are refreshed; ComputerSID and UserSID of
                                // an existing row keep their stored values.
                                existUser.SamAccountName = newUser.SamAccountName;
                                existUser.UserDisplayName = newUser.UserDisplayName;
                            }

                            userSids.Add(existUser.UserSID);
                        }

                        foreach (var existUser in existLocalUsers)
                        {
                            if (!userSids.Contains(existUser.UserSID))
                            {
                                Context.LocalUsers.Remove(existUser);
                            }
                        }
                    }

                    // A single SaveChanges commits the additions, updates and removals together.
                    Context.SaveChanges();

                    Logger.Trace("Local users catalog updated successfully");
                }

                // Names of accounts listed as ScUser in the client's storage XML; stays null when
                // no usable storage exists.
                List<string> pasedAccounts = null;
                // A client-specific storage takes precedence over the storage of the client's
                // organization unit.
                int newStorageId = client.CustomNewStorage == null ? client.OrganizationUnit.NewStorage.Id : client.CustomNewStorage.Id;
                // The storage must be marked IsUsed and carry non-empty Data, otherwise no account
                // counts as listed.
                var newStorage = Context.NewStorages.SingleOrDefault(p => p.Id == newStorageId && p.IsUsed);
                if (newStorage != null && !string.IsNullOrEmpty(newStorage.Data))
                {
                    pasedAccounts = ExtractScUserFromXml(newStorage.Data).ToList();
                }

                List<UserInfoDTO> resultList = new List<UserInfoDTO>();

                // Loads every account with its Windows bindings, regardless of client; the
                // per-client filter is applied in memory below.
                var accounts = Context.Accounts
                    .Include(p => p.WindowsAccounts)
                    .ToList();

                foreach (var account in accounts)
                {
                    if (account.WindowsAccounts != null)
                    {
                        // An account named in the storage XML gets all of its Windows bindings,
                        // domain ones included.
                        bool pasedAccount = pasedAccounts?.Contains(account.Name) ?? false;
                        var userInfo = new UserInfoDTO()
                        {
                            SoftControlLogin = account.Name,
                            SoftControlPasswordHash = account.PasswordHash,
                            SoftControlTokenName = account.TokenName,
                            SoftControlTokenHash = account.TokenHash,
                            SoftControlPasswordValidToTime = account.PasswordValidToTime != null ? string.Format("{0:O}", account.PasswordValidToTime) : null,
                            IsWinLogonEnable = account.IsWindowsLoginEnable,
                            LastLogonTime = account.LastActivityTime != null ? string.Format("{0:O}", account.LastActivityTime) : null,
                            WindowsUsers = new List<UserInfoDTO.WindowsUserInfo>()
                        };

                        foreach (var winAccount in account.WindowsAccounts)
                        {
                            // Otherwise a binding is sent only when it is a non-domain user of
                            // this very computer, matched by ComputerOrDomainName against the
                            // client name.
                            if ((!winAccount.IsDomainUser && winAccount.ComputerOrDomainName == client.Name) || pasedAccount)
                            {
                                userInfo.WindowsUsers.Add(new UserInfoDTO.WindowsUserInfo()
                                {
                                    WindowsDomain = winAccount.ComputerOrDomainName,
                                    WindowsLogin = winAccount.WindowsUserLogin,
                                    EncryptedWindowsPassword = winAccount.WindowsUserPassword,
                                    UserSID = winAccount.WindowsUserSID,
                                    IsDomainUser = winAccount.IsDomainUser,
                                    IsWindowsPasswordSaved = winAccount.IsWindowsPasswordSaved,
                                    IsWindowsPasswordInstalled = winAccount.IsWindowsPasswordInstalled
                                });
                            }
                        }
                        // Accounts left without any binding after filtering are omitted from the
                        // answer.
                        if (userInfo.WindowsUsers.Count > 0)
                        {
                            resultList.Add(userInfo);
                        }
                    }
                }

                return GenerateAResponse(resultList);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail updating local users.");

                return GenerateAResponse(500, null);
            }
        }

        /// <summary>
        /// Authenticates a login entered on a Windows client and returns the account data plus the
        /// Windows bindings usable on that computer. Each refusal is answered with a code string
        /// through GenerateAResponse&lt;string&gt;, and any exception yields SQL_SERVER_STOP.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpGet("getuserinfo/{guid}/{userName}/{passwordHash}/{tokenHash}/{isAdminOnly:bool}")]
        public async Task<IActionResult> GetUserInfo(Guid guid, string userName, string passwordHash, string tokenHash,
            bool isAdminOnly)
        {
            try
            {
                // Only used clients of Windows type are accepted.
                var client = Context.Clients
                    .Include(p => p.ClientInfo)
                    .FirstOrDefault(p => p.GUID == guid && p.IsUsed && p.ClientInfo.Type == ClientType.WINDOWS);
                if (client == null)
                {
                    Logger.Warn("Client with GUID '" + guid + "' not found. Authorization is not allowed.");
                    return GenerateAResponse<string>("CLIENT_NOT_FOUND");
                }

                // Active, approved and inactive clients may authenticate; any other status is
                // refused.
                var allowedStatuses = new[]{Entities.Properties.Resources.CLIENT_STATUS_ACTVE, Entities.Properties.Resources.CLIENT_STATUS_APPROVED, 
                                            Entities.Properties.Resources.CLIENT_STATUS_INACTIVE};
                if (!allowedStatuses.Contains(client.ClientInfo.StatusStringID))
                {
                    Logger.Warn("Client with GUID " + guid + " has " + client.ClientInfo.StatusStringID + " status. Authorization is not allowed.");
                    return GenerateAResponse<string>("CLIENT_STATUS_NOT_ALLOWED");
                }

                AccumulatorData secAccData = new AccumulatorData();
                // Both user name and password hash are required. A token hash shorter than 16
                // characters is passed as null, so a short route segment means no token: a
                // 5-character value is dropped, a 16-character one is checked.
                var authData = (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(passwordHash))
                        ? null
                        : new BasicAuthData(userName, passwordHash, tokenHash.Length < 16 ? null : tokenHash);
                // Missing credentials are recorded as a security event under the unknown account
                // name and without a session.
                if (authData == null)
                {
                    secAccData.RequestAccountName = Resources.UnknownAccountName;
                    secAccData.RequestSessionIdHash = Resources.NoSessionID;
                    secAccumulator.LogEvent(new SecurityEvent
                    {
                        OrganizationUnitId = null,
                        Action = SecurityEventAction.AUTHENTICATION_ERROR,
                        UnauthCause = UnauthorizeCause.NO_AUTH_HEADER,
                    }, secAccData);
                    return GenerateAResponse<string>("NO_BASIC_AUTH_HEADER");
                }

                // The checker validates name, password hash and token; any result other than
                // NO_ERROR ends the request in this branch.
                var result = await _rbacChecker.Check(authData);
                if (result.Error != AuthorizationError.NO_ERROR)
                {
                    secAccData.RequestAccountName = authData.Username;
                    secAccData.RequestSessionIdHash = Resources.NoSessionID;
                    UnauthorizeCause unathCause;
                    // Maps the checker's error to the cause written to the security log; unlisted
                    // errors, SQL_SERVER_STOP among them, are logged as WRONG_LOGIN.
                    switch (result.Error)
                    {
                        case AuthorizationError.AUTH_BLOCKED:
                            unathCause = UnauthorizeCause.ACCOUNT_LOCKED;
                            break;
                        case AuthorizationError.EXPIRED_PASSWORD:
                            unathCause = UnauthorizeCause.EXPIRED_PASSWORD;
                            break;
                        case AuthorizationError.AUTH_ERROR:
                            unathCause = UnauthorizeCause.WRONG_PASSWORD;
                            break;
                        case AuthorizationError.TOKEN_NOT_FOUND:
                            unathCause = UnauthorizeCause.NO_AUTH_TOKEN;
                            break;
                        case AuthorizationError.TOKEN_NOT_MATCH:
                        case AuthorizationError.TOKEN_NOT_MATCH_NEED_TOKEN:
                            unathCause = UnauthorizeCause.WRONG_TOKEN;
                            break;
                        default:
                            unathCause = UnauthorizeCause.WRONG_LOGIN;
                            break;
                    }
                    // A missing or required-but-absent token is not logged as an authentication
                    // error; it only makes the client ask for a token.
                    if (result.Error != AuthorizationError.TOKEN_NOT_MATCH_NEED_TOKEN && result.Error != AuthorizationError.TOKEN_NOT_FOUND)
                    {
                        secAccumulator.LogEvent(new SecurityEvent
                        {
                            OrganizationUnitId = null,
                            Action = SecurityEventAction.AUTHENTICATION_ERROR,
                            UnauthCause = unathCause,
                            EventAccountName = authData.Username,
                            SessionIDHash = Resources.NoSessionID
                        }, secAccData);
                    }
                    // This second switch picks the code returned to the client; the two token
                    // prompts return without a log line.
                    switch(result.Error)
                    {
                        case AuthorizationError.SQL_SERVER_STOP:
                            Logger.Warn("User with login '" + authData.Username + "' not authenticated. SQL Server is not available");
                            return GenerateAResponse<string>("SQL_SERVER_STOP");
                        case AuthorizationError.AUTH_BLOCKED:
                            Logger.Warn("User with login '" + authData.Username + "' is locked.");
                            return GenerateAResponse<string>("ACCOUNT_LOCKED");
                        case AuthorizationError.EXPIRED_PASSWORD:
                            Logger.Warn("User with login '" + authData.Username + "' must renew his password. Password expired.");
                            return GenerateAResponse<string>("PASSWORD_EXPIRED");
                        case AuthorizationError.TOKEN_NOT_MATCH:
                            Logger.Warn("User with login '" + authData.Username + "' provided invalid token.");
                            return GenerateAResponse<string>("WRONG_TOKEN");
                        case AuthorizationError.TOKEN_NOT_FOUND:
                            return GenerateAResponse<string>("NO_TOKEN");
                        case AuthorizationError.TOKEN_NOT_MATCH_NEED_TOKEN:
                            return GenerateAResponse<string>("NEED_TOKEN");
                        default:
                            Logger.Warn("User with login '" + authData.Username + "' not authenticated.");
                            return GenerateAResponse<string>("INCORRECT_LOGIN_OR_PASSWORD");
                    }
                }

                // Single throws when no undeleted account has this name or when several do, and
                // the outer catch then answers SQL_SERVER_STOP.
                var account = Context.Accounts
                    .Where(Account.IsNotRemoved)
                    .Include(p => p.WindowsAccounts)
                    .Include(p => p.Clients)
                    .Include(p => p.Roles)
                        .ThenInclude(p1 => p1.Permissions)
                    .Single(p => p.Name == authData.Username);
                // An account without any Windows binding cannot sign in to Windows.
                if (account.WindowsAccounts == null || !account.WindowsAccounts.Any())
                {
                    Logger.Warn("User with login '" + authData.Username + "' not bound with Windows account.");
                    return GenerateAResponse<string>("NOT_BOUND");
                }

                // Counts the account's sessions on all clients. A limit of zero means unlimited;
                // with MaxSessionCount 2, a login is refused when two sessions already exist and
                // allowed when one exists.
                var accountSessionCount = Context.WindowsSessions.Count(p => p.AccountId == account.ID);
                if (accountSessionCount > 0)
                {
                    AccountPolicies accountPolicies = AccountPoliciesHelper.GetPolicy();
                    // An account counts as admin when IsAdmin is true or one of its roles carries
                    // the user-admin permission; admins are measured against MaxAdminSessionCount
                    // instead.
                    bool isAdminAccount = account.IsAdmin() || account.Roles.Any(
                                                r => r.Permissions.Any(p => p.Value == RolePermissions.ENTERPRISE_ACCOUNT_USER_ADMIN));
                    if ((isAdminAccount && accountPolicies.OsAuthPolicy.MaxAdminSessionCount > 0 && accountSessionCount >= accountPolicies.OsAuthPolicy.MaxAdminSessionCount) ||
                        (!isAdminAccount && accountPolicies.OsAuthPolicy.MaxSessionCount > 0 && accountSessionCount >= accountPolicies.OsAuthPolicy.MaxSessionCount))
                    {
                        Logger.Warn("The maximum number of concurrent sessions for user '" + authData.Username + "' has been reached.");
                        return GenerateAResponse<string>("MAX_SESSION_COUNT");
                    }
                }

                // When the client requests admin-only login, a non-admin passes only through a
                // role holding ENTERPRISE_ACCOUNT_ADMIN_LOGIN_ONLY.
                if (isAdminOnly && !account.IsAdmin())
                {
                    if(!account.Roles.Any(
                                r => r.Permissions.Any(p => p.Value == RolePermissions.ENTERPRISE_ACCOUNT_ADMIN_LOGIN_ONLY)))
                    {
                        Logger.Warn("Login is allowed only for Admin. Authorization is not allowed for user '" + authData.Username + "'.");
                        return GenerateAResponse<string>("ALLOWED_ONLY_ADMIN");
                    }
                }

                // The account's password and token hashes are sent to the client along with the
                // encrypted Windows passwords of the selected bindings.
                var userInfo = new UserInfoDTO()
                {
                    SoftControlLogin = account.Name,
                    SoftControlPasswordHash = account.PasswordHash,
                    SoftControlTokenName = account.TokenName,
                    SoftControlTokenHash = account.TokenHash,
                    SoftControlPasswordValidToTime = account.PasswordValidToTime != null ? string.Format("{0:O}", account.PasswordValidToTime) : null,
                    LastLogonTime = account.LastActivityTime != null ? string.Format("{0:O}", account.LastActivityTime) : null,
                    IsWinLogonEnable = account.IsWindowsLoginEnable,
                    WindowsUsers = new List<UserInfoDTO.WindowsUserInfo>()
                };

                foreach (var winAccount in account.WindowsAccounts)
                {
                    // Domain bindings are usable on any computer, local ones only when
                    // ComputerOrDomainName equals this client's name. PostLocalUsers applies a
                    // different rule: local bindings only, unless the account is listed in
                    // storage.
                    if (winAccount.IsDomainUser || winAccount.ComputerOrDomainName == client.Name)
                    {
                        userInfo.WindowsUsers.Add(new UserInfoDTO.WindowsUserInfo()
                        {
                            WindowsDomain = winAccount.ComputerOrDomainName,
                            WindowsLogin = winAccount.WindowsUserLogin,
                            EncryptedWindowsPassword = winAccount.WindowsUserPassword,
                            UserSID = winAccount.WindowsUserSID,
                            IsDomainUser = winAccount.IsDomainUser,
                            IsWindowsPasswordSaved = winAccount.IsWindowsPasswordSaved,
                            IsWindowsPasswordInstalled = winAccount.IsWindowsPasswordInstalled
                    });
                    }
                }

                // Bindings exist but none fits this computer, so the answer is NOT_BOUND as well.
                if(!userInfo.WindowsUsers.Any())
                {
                    Logger.Warn("For user '" + authData.Username + "' no suitable Windows account was found to log in to this computer.");
                    return GenerateAResponse<string>("NOT_BOUND");
                }

                // The success message takes the user name from the checker's result.
                Logger.Info($"The client with GUID {guid} successfully logged in as user {result.Info.Username} from ip {HttpContext.Connection.RemoteIpAddress}.");

                return GenerateAResponse(userInfo);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail getting user info.");

                return GenerateAResponse<string>("SQL_SERVER_STOP");
            }
        }

        /// <summary>
        /// Accepts changes from a Windows client in one of two modes: with
        /// SoftControlOldPasswordHash set it changes the account password and may store new Windows
        /// passwords; otherwise, with Windows users listed, it stores Windows passwords after
        /// checking the current password hash. Nothing is written unless one of these modes sets
        /// isChanged.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost("setuserinfo/{guid}")]
        public async Task<IActionResult> PostUserInfo(Guid guid, [FromBody] SetUserInfoDTO userInfo)
        {
            try
            {
                // A missing body is answered with 204 and no content.
                if (userInfo == null)
                {
                    Logger.Warn("User Info is empty. Set User Info is not allowed.");
                    return GenerateAResponse(204, null);
                }

                var client = Context.Clients.Include(p => p.ClientInfo).FirstOrDefault(p => p.GUID == guid && p.IsUsed && p.ClientInfo.Type == ClientType.WINDOWS);
                if (client == null)
                {
                    Logger.Warn("Client with GUID '" + guid + "' not found. Set User Info is not allowed.");
                    return GenerateAResponse(404, null);
                }

                // Same status set as in GetUserInfo, written here as literal identifiers.
                var allowedStatuses = new[] { "ENTERPRISE_STATUS_ACTIVE", "ENTERPRISE_STATUS_APPROVED", 
                                            "ENTERPRISE_STATUS_INACTIVE" };
                if (!allowedStatuses.Contains(client.ClientInfo.StatusStringID))
                {
                    Logger.Warn("Client with GUID " + guid + " has " + client.ClientInfo.StatusStringID + " status. Set User Info is not allowed.");
                    return GenerateAResponse(401, null);
                }

                Account account;
                // The inner try separates database failures during the account lookup, answered
                // with 500 and SQL_SERVER_STOP, from failures later on.
                try
                {
                    account = await Context.Accounts
                        .Where(Account.IsNotRemoved)
                        .Include(p => p.WindowsAccounts)
                        .Include(p => p.Roles)
                            .ThenInclude(p1 => p1.Permissions)
                        .SingleOrDefaultAsync(p => p.Name == userInfo.SoftControlLogin);
                    if(account == null)
                    {
                        Logger.Warn("Account " + userInfo.SoftControlLogin + " not found. Set User Info is not allowed.");
                        return GenerateAResponse(400, null);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Unable to connect to SQL server");
                    return GenerateAResponse(500, "SQL_SERVER_STOP");
                }

                var accountPolicies = AccountPoliciesHelper.GetPolicy();

                bool isChanged = false;
                if (!string.IsNullOrEmpty(userInfo.SoftControlOldPasswordHash))
                {
                    // The old hash must equal the stored one and, with two-factor auth enabled,
                    // the token hash must match as well; otherwise 403.
                    if ((account.PasswordHash != userInfo.SoftControlOldPasswordHash) || 
                        (accountPolicies.TwoFactorAuth && account.TokenHash != userInfo.SoftControlTokenHash))
                    {
                        return GenerateAResponse(403, "ACCESS_DENIED");
                    }

                    // Rejects a new hash found among the last ForbidOldPasswordCount hashes; the
                    // 409 body carries that count for the client to show.
                    if (account.ContainsOldPasswordHash(userInfo.SoftControlPasswordHash, accountPolicies.ForbidOldPasswordCount))
                    {
                        return GenerateAResponse(409, accountPolicies.ForbidOldPasswordCount.ToString());
                    }

                    // While a minimum password age still runs, the answer is 412 with the date
                    // until which changes are blocked; the check uses local time, as the date is
                    // stored below.
                    if (account.PasswordCantBeChangedToTime != null && DateTime.Now < account.PasswordCantBeChangedToTime.Value)
                    {
                        return GenerateAResponse(412, account.PasswordCantBeChangedToTime.Value.ToLongDateString());
                    }

                    // Starts the next minimum-age period: MinPasswordPeriodDays 3 blocks another
                    // change for three days from now, and 0 or less clears the block.
                    if (accountPolicies.MinPasswordPeriodDays > 0)
                    {
                        account.PasswordCantBeChangedToTime = DateTime.Now + TimeSpan.FromDays(accountPolicies.MinPasswordPeriodDays);
                    }
                    else
                    {
                        account.PasswordCantBeChangedToTime = null;
                    }
                    // A successful change resets the failed-attempt count. The hash is assigned
                    // before AddPasswordHash so the new one enters the history that
                    // ContainsOldPasswordHash reads.
                    account.WrongPasswordAttempts = 0;
                    account.PasswordHash = userInfo.SoftControlPasswordHash;
                    account.AddPasswordHash(account.PasswordHash);

                    // Expiry is kept in UTC: PasswordValidDays 90 sets it 90 days from now, while
                    // an infinite policy clears it.
                    if (accountPolicies.IsPasswordInfinite)
                    {
                        account.PasswordValidToTime = null;
                    }
                    else
                    {
                        account.PasswordValidToTime = DateTime.UtcNow + TimeSpan.FromDays(accountPolicies.PasswordValidDays);
                    }

                    // Windows passwords sent by the client are stored for bindings matched by SID;
                    // unknown SIDs are ignored.
                    if (userInfo.WindowsUsers.Count > 0)
                    {
                        foreach (var winUserInfo in userInfo.WindowsUsers)
                        {
                            var winAccount = account.WindowsAccounts.FirstOrDefault(p => p.WindowsUserSID == winUserInfo.WindowsUserSID);
                            if (winAccount != null)
                            {
                                winAccount.WindowsUserPassword = winUserInfo.EncryptedWindowsPassword;
                                winAccount.IsWindowsPasswordSaved = true;
                            }
                        }
                    }

                    Logger.Info("Password changed for {0}", userInfo.SoftControlLogin);
                    isChanged = true;
                }
                else if (userInfo.WindowsUsers.Count > 0)
                {
                    // In this mode the current password hash, and the token hash under two-factor
                    // auth, must match before any Windows data is accepted.
                    if ((account.PasswordHash != userInfo.SoftControlPasswordHash) || 
                        (accountPolicies.TwoFactorAuth && account.TokenHash != userInfo.SoftControlTokenHash))
                    {
                        return GenerateAResponse(403, "ACCESS_DENIED");
                    }

                    foreach (var winUserInfo in userInfo.WindowsUsers)
                    {
                        var winAccount = account.WindowsAccounts.FirstOrDefault(p => p.WindowsUserSID == winUserInfo.WindowsUserSID);
                        if (winAccount != null)
                        {
                            // IsWindowsPasswordInstalled only moves from false to true here; a
                            // client reporting false leaves a true value in place.
                            if (winUserInfo.IsWindowsPasswordInstalled && !winAccount.IsWindowsPasswordInstalled)
                            {
                                winAccount.IsWindowsPasswordInstalled = true;
                                isChanged = true;
                            }

                            // A password is written and marked saved only when it differs from the
                            // stored one, so an unchanged resend leaves isChanged false.
                            if (winAccount.WindowsUserPassword != winUserInfo.EncryptedWindowsPassword)
                            {
                                winAccount.WindowsUserPassword = winUserInfo.EncryptedWindowsPassword;
                                winAccount.IsWindowsPasswordSaved = true;
                                Logger.Info("Password saved for {0}/{1}", winAccount.ComputerOrDomainName, winAccount.WindowsUserLogin);
                                isChanged = true;
                            }
                        }
                    }
                }

                // SaveChanges runs only when something changed; a request that passed the checks
                // but changed nothing returns success without writing.
                if(isChanged)
                {
                    Context.SaveChanges();
                }

                return GenerateAResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail putting user info.");

                return GenerateAResponse(500, null);
            }
        }

        /// <summary>
        /// Updates the stored Windows bindings of an account from an Account object in the body,
        /// authenticating by the stored password hash.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPut("updatewinusers")]
        public IActionResult PutWindowsPasswordState([FromBody] Account account)
        {
            try
            {
                // An account posted without bindings is refused before any query runs.
                if (account.WindowsAccounts == null || account.WindowsAccounts.Count == 0)
                {
                    return GenerateAResponse(400, "NOT_BOUND");
                }

                Logger.Trace("Update windows users bound with SoftControl account " + account.Name);

                // An ID below 1 means the ID is not known to the caller, so bindings are found
                // through the account name instead.
                var existWinAccounts = account.ID < 1
                        ? Context.WindowsAccounts.Include(p => p.Account).Where(p => p.Account.Name == account.Name)
                        : Context.WindowsAccounts.Include(p => p.Account).Where(p => p.AccountId == account.ID);

                // No stored bindings for that account gives 404.
                if (!existWinAccounts.Any())
                {
                    return GenerateAResponse(404, "AGENT_NOT_FOUND");
                }

                // Every posted binding must already exist by SID, so bindings cannot be added
                // here; three posted SIDs of which two are stored give 2 against 3 and the request
                // is refused.
                if (account.WindowsAccounts.Count(p => existWinAccounts.Select(p1 => p1.WindowsUserSID).Contains(p.WindowsUserSID)) != account.WindowsAccounts.Count)
                {
                    return GenerateAResponse(400, "FORBIDDEN_ACTION");
                }

                // All found bindings belong to one account, so the first binding's account
                // supplies the hash compared with the posted one.
                if (existWinAccounts.First().Account.PasswordHash != account.PasswordHash)
                {
                    return GenerateAResponse(401, "AuthorizationFaied");
                }

                // Each enumeration of existWinAccounts re-runs the query, but the tracking context
                // returns the instances it already tracks, so the edits below land on entities
                // that SaveChanges writes.
                foreach (var winAccount in account.WindowsAccounts)
                {
                    foreach (var existWinAccount in existWinAccounts)
                    {
                        // Bindings are matched by SID, which itself is never changed; every other
                        // binding field takes the posted value.
                        if (existWinAccount.WindowsUserSID == winAccount.WindowsUserSID)
                        {
                            existWinAccount.IsDomainUser = winAccount.IsDomainUser;
                            existWinAccount.ComputerOrDomainName = winAccount.ComputerOrDomainName;
                            existWinAccount.WindowsUserLogin = winAccount.WindowsUserLogin;
                            existWinAccount.WindowsUserPassword = winAccount.WindowsUserPassword;
                            existWinAccount.WindowsUserDN = winAccount.WindowsUserDN;
                            existWinAccount.IsWindowsPasswordSaved = winAccount.IsWindowsPasswordSaved;
                            existWinAccount.IsWindowsPasswordInstalled = winAccount.IsWindowsPasswordInstalled;
                        }
                    }
                }

                Context.SaveChanges();

                Logger.Info("Wondows users bound with SoftControl account " + account.Name + " updated");

                return GenerateAResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail PutWindowsPasswordState.");

                return GenerateAResponse(500, null);
            }
        }

        /// <summary>
        /// Reconciles the stored sessions of one Windows client with the account names the client
        /// reports as logged on. For LOGON it returns the account's previous Windows login data,
        /// and for LOGON and LOCK it lists accounts whose new session was refused by the session
        /// limit.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost("updatewinses/{guid}")]
        public IActionResult PostWindowsSessions(Guid guid, [FromBody] WinSessionsDTO winSessions)
        {
            // One UTC timestamp is shared by every session and login time written in this request.
            DateTime currentDateTime = DateTime.Now.ToUniversalTime();
            try
            {
                var client = Context.Clients.Include(p => p.ClientInfo)
                                            .Include(p => p.OrganizationUnit)
                                        .FirstOrDefault(
                                            p => p.GUID == guid && p.IsUsed && p.ClientInfo.Type == ClientType.WINDOWS);
                if (client == null)
                {
                    Logger.Warn("Client with GUID '" + guid + "' not found. Authorization is not allowed.");
                    return GenerateAResponse(404, "CLIENT_NOT_FOUND");
                }

                var allowedStatuses = new[] { "ENTERPRISE_STATUS_ACTIVE", "ENTERPRISE_STATUS_APPROVED", 
                                            "ENTERPRISE_STATUS_INACTIVE" };
                if (!allowedStatuses.Contains(client.ClientInfo.StatusStringID))
                {
                    Logger.Warn("Client with GUID " + guid + " has " + client.ClientInfo.StatusStringID + " status. Authorization is not allowed.");
                    return GenerateAResponse(406, "CLIENT_STATUS_NOT_ALLOWED");
                }

                LogonInfoDTO logonInfo = null;

                // AsEnumerable runs the query once here; removals and time updates then apply to
                // the tracked sessions.
                var allActiveSessions = Context.WindowsSessions
                                            .Include(p => p.Client)
                                            .Include(p => p.Account)
                                            .Where(p => p.Client.GUID == guid).AsEnumerable();

                List<string> resultAccountList = new();
                foreach (var session in allActiveSessions)
                {
                    // A stored session whose account is no longer reported is deleted; the others
                    // get their activity time refreshed and are remembered so no duplicate is
                    // created below.
                    if (winSessions.SessionList.All(p => p != session.Account.Name))
                    {
                        Context.WindowsSessions.Remove(session);
                    }
                    else
                    {
                        session.LastActivityTime = currentDateTime;
                        resultAccountList.Add(session.Account.Name);
                    }
                }

                List<string> sessionsToClose = new();

                // Reported names without a stored session become new sessions; names that match no
                // account are skipped.
                foreach (var accountName in winSessions.SessionList)
                {
                    if (resultAccountList.All(p => p != accountName))
                    {
                        var account = Context.Accounts.Include(p => p.Roles).ThenInclude(r => r.Permissions).FirstOrDefault(p => p.Name == accountName);
                        if (account != null)
                        {
                            // The limit is enforced only for LOGON and LOCK; other actions add
                            // sessions without the check.
                            if (winSessions.SessionAction == WinSessionAction.LOGON ||
                                winSessions.SessionAction == WinSessionAction.LOCK)
                            {
                                // The count reads the database, so removals and additions still
                                // pending in this request are not included; as in GetUserInfo, a
                                // zero limit means unlimited, otherwise the count must stay below
                                // it.
                                var accountSessionCount = Context.WindowsSessions.Count(p => p.AccountId == account.ID);
                                if (accountSessionCount > 0)
                                {
                                    AccountPolicies accountPolicies = AccountPoliciesHelper.GetPolicy();
                                    bool isAdminAccount = account.IsAdmin() || account.Roles.Any(
                                                                r => r.Permissions.Any(p => p.Value == RolePermissions.ENTERPRISE_ACCOUNT_USER_ADMIN));
                                    if ((isAdminAccount && accountPolicies.OsAuthPolicy.MaxAdminSessionCount > 0 && accountSessionCount >= accountPolicies.OsAuthPolicy.MaxAdminSessionCount) ||
                                        (!isAdminAccount && accountPolicies.OsAuthPolicy.MaxSessionCount > 0 && accountSessionCount >= accountPolicies.OsAuthPolicy.MaxSessionCount))
                                    {
                                        Logger.Warn("The maximum number of concurrent sessions for user '" + accountName + "' has been reached.");
                                        // The refused name is returned so the client can close
                                        // that session; no row is added for it.
                                        sessionsToClose.Add(accountName);
                                        continue;
                                    }
                                }
                            }

                            var newWinSession = new WindowsSession();
                            newWinSession.AccountId = account.ID;
                            newWinSession.ClientId = client.ID;
                            newWinSession.StartTime = currentDateTime;
                            newWinSession.LastActivityTime = currentDateTime;

                            Context.WindowsSessions.Add(newWinSession);
                        }
                    }
                }

                // For LOGON the previous login time and computer are copied into the answer first
                // and only then overwritten with this request's time and the client's FullDNS.
                if (winSessions.SessionAction == WinSessionAction.LOGON && !String.IsNullOrEmpty(winSessions.SoftControlLogin))
                {
                    var account = Context.Accounts.FirstOrDefault(p => p.Name == winSessions.SoftControlLogin);
                    if (account != null)
                    {
                        logonInfo = new()
                        {
                            Count = 1,
                            LastWindowsLoginTime = account.LastWindowsLoginTime != null
                                            ? string.Format("{0:O}", account.LastWindowsLoginTime)
                                            : null,
                            LastWindowsLoginComputer = account.LastWindowsLoginComputer,
                            SessionToClose = sessionsToClose
                        };

                        account.LastWindowsLoginTime = currentDateTime;
                        account.LastWindowsLoginComputer = client.ClientInfo.FullDNS;
                    }
                }
                else if (winSessions.SessionAction == WinSessionAction.LOCK)
                {
                    // LOCK returns only the refused names; any other action, or LOGON without a
                    // found login, returns null, and sessionsToClose is not sent.
                    logonInfo = new()
                    {
                        SessionToClose = sessionsToClose
                    };
                }

                // One SaveChanges covers removed and new sessions, refreshed activity times and
                // the account's login data.
                Context.SaveChanges();

                return GenerateAResponse(logonInfo);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Fail updating windows sessions.");

                return GenerateAResponse(500, null);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Collects the name attribute of each ScUser under Root, Aces, Ace and ScUsers, in
        /// document order and with duplicates kept; for
        /// &lt;R&gt;&lt;Aces&gt;&lt;Ace&gt;&lt;ScUsers&gt;&lt;ScUser
        /// name="x"/&gt;&lt;/ScUsers&gt;&lt;/Ace&gt;&lt;/Aces&gt;&lt;/R&gt; it returns x. The
        /// root's own name is not checked, elements with other names are skipped, and a parse
        /// failure is swallowed, leaving the list empty.
        /// </summary>
        private List<string> ExtractScUserFromXml(string Data)
        {
            List<string> scUsers = new();
            try
            {
                XDocument doc = XDocument.Parse(Data);
                if (doc.Root != null)
                {
                    foreach (var acesElement in doc.Root.Elements())
                    {
                        if (acesElement.Name == "Aces")
                        {
                            foreach (var aceElement in acesElement.Elements())
                            {
                                if (aceElement.Name == "Ace")
                                {
                                    foreach (var scUsersElement in aceElement.Elements())
                                    {
                                        if (scUsersElement.Name == "ScUsers")
                                        {
                                            foreach (var scUserElement in scUsersElement.Elements())
                                            {
                                                if (scUserElement.Name == "ScUser" && scUserElement.Attribute("name") != null)
                                                {
                                                    scUsers.Add(scUserElement.Attribute("name")?.Value);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return scUsers;
        }
        #endregion

        #region Variables

        private readonly BasicAuthHeaderHelper _authHeaderHelper = new();
        /// <summary>
        /// Validates the BasicAuthData in GetUserInfo; its result carries the authorization error
        /// and the authenticated user info.
        /// </summary>
        private readonly EntitiesBasicAuthDataChecker _rbacChecker = new();

        #endregion
    }
}
