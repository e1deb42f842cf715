using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// Resolves a session id to the account's identity for a request.
    /// </summary>
    public class EntitiesSessionChecker
    {
        public async Task<AuthorizationResult> Check(object authData)
        {
            // Only a boxed Guid is accepted. After this check, any failure, database errors
            // included, is reported as NoSuchSessionRegistered.
            if (!(authData is Guid))
            {
                return new AuthorizationResult(AuthorizationError.SessionIdHasWrongFormat);
            }
            var data = (Guid) authData;
            using (var context = new LogEntities(false))
            {
                try
                {
                    // SingleAsync throws when no session has this id. The catch turns that into
                    // NoSuchSessionRegistered.
                    var session = await context
                        .Sessions
                        .Where(s => s.SessionId == data)
                        .Include(s => s.SessionAccount)
                        .ThenInclude(a => a.Roles)
                        .ThenInclude(r => r.Permissions)
                        .Include(s => s.SessionAccount)
                        .ThenInclude(a => a.OrganizationUnit)
                        .SingleAsync();
                    // Saved in local time, not UTC, before the result is built.
                    session.LastRequestTime = DateTime.Now;
                    await context.SaveChangesAsync();

                    // An account with no organization unit gets OrgUnitId 0.
                    var authInfo = new AuthorizationInfo
                    {
                        SessionId = session.SessionId,
                        Username = session.SessionAccount.Name,
                        Roles = session.SessionAccount.Roles.Select(p => p.Name).ToArray(),
                        Permissions = session.SessionAccount.GetPermissions(),
                        OrgUnitId = session.SessionAccount.OrganizationUnit?.ID ?? 0
                    };
                    return new AuthorizationResult(AuthorizationError.NoError, authInfo);
                }
                catch (Exception exc)
                {
                    Logger.Error(exc, "Authorization.Check raise an error");
                    return new AuthorizationResult(AuthorizationError.NoSuchSessionRegistered);
                }
            }
        }
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
