/*
 * Checks a username and password hash, plus a token hash when two-factor login is on, against the
 * stored account. Check loads the account, runs account-policy maintenance and re-reads the lock
 * flag. It then compares the password and the token, and only after both pass does it reset the
 * failure counter, check password expiry and stamp last activity. Wrong passwords and wrong tokens
 * share one counter that can lock the account. One LogEntities context serves every read and write
 * in a call.
 */
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using static ElvaLor.Enterprise.Framework.Server.Configuration;
using ElvaLor.Enterprise.Entities.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ElvaLor.Enterprise.Entities
{
    public class EntitiesBasicAuthDataChecker
    {
        /// <summary>
        /// Anything that is not BasicAuthData, null included, is rejected before the database is
        /// touched. Each failure returns early, so later steps run only for an unlocked account
        /// whose password matched.
        /// </summary>
        public async Task<AuthorizationResult> Check(object authData)
        {
            var basicAuthData = authData as BasicAuthData;
            if (basicAuthData == null)
            {
                return new AuthorizationResult(AuthorizationError.TokenHasWrongFormat);
            }
            Account account;
            using (var context = new LogEntities(false))
            {
                try
                {
                    // SingleOrDefaultAsync gives null when no live account has the name and throws
                    // when several do. That throw is reported as DatabaseError, not AccessDenied.
                    // Roles and permissions are loaded for the result built at the end.
                    account = await context.Accounts.Where(Account.IsNotRemoved).Where(a => a.Name == basicAuthData.Username).Include(a => a.Roles).ThenInclude(r => r.Permissions).SingleOrDefaultAsync();
                    if (account == null)
                    {
                        return new AuthorizationResult(AuthorizationError.AccessDenied);
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc, "Unable to connect to SQL server");
                    return new AuthorizationResult(AuthorizationError.DatabaseError);
                }

                
                // These policy passes run before the IsLocked re-read below, so that read comes
                // after any state they change.
                var accPolicyHelper = new AccountPoliciesHelper(context);
                accPolicyHelper.UnlockLockedAccounts();
                accPolicyHelper.LockExpiredAccounts();

                // LockForSeconds of -1 means a lock with no end time, as the branches below show.
                var policy = AccountPoliciesHelper.GetPolicy();

                //Пересчитываем флаг IsLocked, т.к. account может находиться в кеше с устаревшими данными.
                account.IsLocked = context.Accounts.Single(p => p.ID == account.ID).IsLocked;
                if (account.IsLocked)
                {
                    return new AuthorizationResult(AuthorizationError.AccountLocked);
                }

                // A mismatch counts as a failed attempt unless attempts are infinite. The counter
                // is nullable: null + 1 is null, so ?? starts it at 1. With a limit of 3 and a
                // stored 2, this miss makes 3 and locks the account.
                if (account.PasswordHash != basicAuthData.PasswordHash)
                {
                    //В случае, когда разрешено бесконечное число попыток неправильного ввода пароля, не фиксируем их.
                    if (!policy.IsAttemptsInfinite)
                    {
                        //Фиксируем неправильный ввод пароля.
                        account.WrongPasswordAttempts = account.WrongPasswordAttempts + 1 ?? 1;
                        //Если кончились попытки ввода пароля, выставляем признак IsLocked либо устанавливаем таймер IsLockedToTime.
                        if (account.WrongPasswordAttempts.Value >= policy.PasswordAttempts)
                        {
                            // An endless lock is never set on admin accounts. Their counter keeps
                            // growing past the limit, so every later miss comes back to this
                            // branch.
                            if(policy.LockForSeconds == -1)
                            {
                                if(!account.IsAdmin())
                                {
                                    account.LockedToTime = null;
                                    account.IsLocked = true;
                                    account.WrongPasswordAttempts = 0;
                                }
                            }
                            else
                            {
                                // A timed lock also applies to admins: LockForSeconds 300 sets
                                // LockedToTime five minutes past UTC now and restarts the counter
                                // at 0.
                                account.LockedToTime = DateTime.UtcNow + TimeSpan.FromSeconds(policy.LockForSeconds);
                                account.WrongPasswordAttempts = 0;
                                account.IsLocked = true;
                            }
                        }
                        await context.SaveChangesAsync();
                    }
                    return new AuthorizationResult(AuthorizationError.PasswordInvalid);
                }

                // The first token presented after a correct password is bound to the account, and
                // every later login must present that same token hash.
                if (policy.TwoFactorAuth)
                {
                    //Если на аккаунте еще не привязан токен - привязываем его
                    if (string.IsNullOrEmpty(account.TokenHash))
                    {
                        // Нету никакого токена, ни в запросе, ни привязанного к аккаунту - запрет
                        if (string.IsNullOrEmpty(basicAuthData.TokenHash))
                        {
                            return new AuthorizationResult(AuthorizationError.TokenNotProvided);
                        }

                        // Unless sharing is allowed, a token already bound to any account, removed
                        // ones included, is refused.
                        if (!policy.TokenPolicy.AllowOneTokenForMultipleUsers)
                        {
                            if (context.Accounts.Any(p => p.TokenHash == basicAuthData.TokenHash))
                            {
                                return new AuthorizationResult(AuthorizationError.DuplicateTokenFound);
                            }
                        }
                        // The binding is saved by the save after this block, so it is kept even if
                        // the password then proves expired.
                        account.TokenHash = basicAuthData.TokenHash;
                    }
                    else
                    {
                        //Если токен уже был привязан к аккаунту - проверяем конечно совпадение - если не совпадает, выдаем ошибку авторизации
                        if (string.IsNullOrEmpty(basicAuthData.TokenHash))
                        {
                            return new AuthorizationResult(AuthorizationError.TokenRequired);
                        }

                        // A token mismatch is handled just like a wrong password: same counter,
                        // same lock rules, same PasswordInvalid result.
                        if (account.TokenHash != basicAuthData.TokenHash)
                        {
                            //В случае, когда разрешено бесконечное число попыток неправильного ввода пароля, не фиксируем их.
                            if (!policy.IsAttemptsInfinite)
                            {
                                //Фиксируем неправильный ввод пароля.
                                account.WrongPasswordAttempts = account.WrongPasswordAttempts + 1 ?? 1;
                                //Если кончились попытки ввода пароля, выставляем признак IsLocked либо устанавливаем таймер IsLockedToTime.
                                if (account.WrongPasswordAttempts.Value >= policy.PasswordAttempts)
                                {
                                    if (policy.LockForSeconds == -1)
                                    {
                                        if (!account.IsAdmin())
                                        {
                                            account.LockedToTime = null;
                                            account.IsLocked = true;
                                            account.WrongPasswordAttempts = 0;
                                        }
                                    }
                                    else
                                    {
                                        account.LockedToTime = DateTime.UtcNow + TimeSpan.FromSeconds(policy.LockForSeconds);
                                        account.WrongPasswordAttempts = 0;
                                        account.IsLocked = true;
                                    }
                                }
                                await context.SaveChangesAsync();
                            }
                            return new AuthorizationResult(AuthorizationError.PasswordInvalid);
                        }
                    }
                }

                // The counter reset is saved before the expiry check, so a login with an expired
                // password still clears it.
                account.WrongPasswordAttempts = 0;
                await context.SaveChangesAsync();

                if (!policy.IsPasswordInfinite && (account.PasswordValidToTime <= DateTime.UtcNow))
                {
                    return new AuthorizationResult(AuthorizationError.PasswordExpired);
                }

                var info = new AuthorizationInfo
                {
                    Username = basicAuthData.Username,
                    Roles = account.Roles.Select(p => p.Name).ToArray(),
                    SessionId = Guid.Empty,
                    Permissions = account.GetPermissions()
                };
                // Holders of the new admin role name also get the old admins role name, so checks
                // on either name pass.
                if (info.Roles.Contains(Resources.NewAdminRoleName))
                {
                    var list = info.Roles.ToList();
                    list.Add(Resources.OldAdminsRoleName);
                    info.Roles = list.ToArray();
                }

                account.LastActivityTime = DateTime.UtcNow;
                await context.SaveChangesAsync();

                return new AuthorizationResult(AuthorizationError.NoError, info);
            }
        }

        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
