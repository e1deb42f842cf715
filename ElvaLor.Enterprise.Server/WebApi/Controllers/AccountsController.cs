/*
 * Serves the api/accounts REST endpoints: listing, reading, creating, updating and soft-deleting
 * accounts, moving accounts between organization units, and letting callers change their own
 * password, Windows password or token. Most actions load accounts through the base controller's
 * Context, read the caller's organization unit ID from HttpContext.Items, and ask
 * CascadeAccessHelper whether that unit may view, add, modify or remove the target. Password and
 * token rules come from the account policy. Changes are written with Context.SaveChanges, and the
 * create, update, delete and move actions also send a security event. Deletion only sets
 * RemovalTime, so the list action and the lookups by ID filter with Account.IsNotRemoved, while
 * the name-based lookups and helpers do not.
 */
namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
	#region
	using Enterprise.Entities;
	using Enterprise.Entities.DTO;
	using Enterprise.Framework;
	using static Enterprise.Framework.Server.Configuration;
	using Enterprise.Framework.Server;
	using Enterprise.Server.Properties;
	using Enterprise.Server.SecurityEventsLog;
	using ExtensionPoints;
	using ClassesExtensions;
	using Microsoft.AspNetCore.Mvc;
	using Microsoft.AspNetCore.Http;
	using Microsoft.EntityFrameworkCore;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading;
	#endregion Using

	[Route("api/accounts")]
	public class AccountsController : BaseController
	{
		/// <summary>
		/// Used only to hash session IDs for the ExitAccount events written when accounts are moved
		/// to another organization unit.
		/// </summary>
		private readonly Sha256Hasher _hasher = new Sha256Hasher();

		/// <summary>
		/// The accumulator goes to the base class, and LogSecureEvent later reads it back as
		/// secAccumulator.
		/// </summary>
		public AccountsController(ISecurityEventsAccumulator secAccumulator) : base(secAccumulator)
		{
		}

		#region Actions

		/// <summary>
		/// Returns every non-removed account that the caller's organization unit may view, with all
		/// dependencies loaded.
		/// </summary>
		[HttpGet]
		[CustomAuthorize(RolePermissions.RequestAccount)]
		public IActionResult GetAccounts()
		{
			Logger.Trace("Geting all accounts ...");

			var accounts = Context.Accounts
				.Where(Account.IsNotRemoved)
				.AddAccountsAllDependencies()
				.ToList();

			// The traced count is taken before the access filter below, so it can be larger than
			// the number returned.
			Logger.Trace("Return accounts count ={0}", accounts.Count);
			// The unboxing cast throws if the item is missing or is not an int, so the
			// organization unit ID must be stored before this action runs.
			var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];
			// Access is filtered in memory after the query, one account at a time, and a new
			// helper is built for each account.
			accounts = accounts.Where(p =>
			{
				var helper = new CascadeAccessHelper(Context);
				return helper.CheckAccountAccess(orgUnitId, p).CanView;
			}).ToList();

			// The configured history length is copied onto each account so the client sees the
			// policy value. No SaveChanges runs in this action.
			var forbidOldPasswordCount = Configuration.Current.AccountPolicy.ForbidOldPasswordCount;
			accounts.ForEach(a => a.ForbidOldPasswordCount = forbidOldPasswordCount);

			return GenerateAResponse(accounts);
		}

		/// <summary>
		/// Checks run in a fixed order: existence, modify rights, name uniqueness, token
		/// uniqueness, roles, last-admin guard, Windows binding. Any early return skips
		/// SaveChanges, so fields already assigned in memory are not stored.
		/// </summary>
		[HttpPut]
		[CustomAuthorize(RolePermissions.EditAccount)]
		public IActionResult UpdateAccount([FromBody] Account account)
		{
			Logger.Trace("Updating account id = {0}", account.ID);

			var existingAccount = Context.Accounts
				.Where(Account.IsNotRemoved)
				.Where(a => a.ID == account.ID)
				.AddAccountsDependencies()
				.SingleOrDefault();

			if (existingAccount == null)
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}

			var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];
			var cascadeHelper = new CascadeAccessHelper(Context);
			// Rights are checked against the stored account, so the organization unit sent in the
			// body plays no part in this check.
			var accounRights = cascadeHelper.CheckAccountAccess(orgUnitId, existingAccount);

			if (!accounRights.CanModify)
			{
				Logger.Error("Account with name {0} cannot be modified by this user", account.Name);
				return GenerateAResponse(403, "ACCESS_DENIED", account);
			}

			// Uniqueness is checked only when the name changes. AccountWithNameExists also sees
			// removed accounts, so a removed account's name stays taken.
			if (existingAccount.Name != account.Name && AccountWithNameExists(account.Name))
			{
				Logger.Error("Account with name {0} already exists", account.Name);
				return GenerateAResponse(302, "ACCOUNT_ALREADY_EXIST", account);
			}

			var policy = AccountPoliciesHelper.GetPolicy();

			// The token fields are copied only when two-factor authentication is on; otherwise the
			// token values in the body are ignored.
			if (policy.TwoFactorAuth)
			{
				if (!policy.TokenPolicy.AllowOneTokenForMultipleUsers)
				{
					// The duplicate check runs only for a changed hash, so keeping the same token
					// does not collide with this account's own row.
					if (existingAccount.TokenHash != account.TokenHash)
					{
						if (Context.Accounts.Any(p => p.TokenHash == account.TokenHash))
						{
							Logger.Error("Account with name {0} cannot be changed. Token already used for another account.", account.Name);
							return GenerateAResponse(302, "TOKEN_USED", account);
						}
					}
				}
				existingAccount.TokenHash = account.TokenHash;
				existingAccount.TokenName = account.TokenName;
			}

			existingAccount.Name = account.Name;
			existingAccount.AccountValidTo = account.AccountValidTo;

			// History and validity windows are reset only when the hash actually differs. For
			// example, MinPasswordPeriodDays = 3 blocks another change until local now + 3 days,
			// and PasswordValidDays = 90 sets expiry to UTC now + 90 days.
			if (existingAccount.PasswordHash != account.PasswordHash)
			{
				existingAccount.PasswordHash = account.PasswordHash;
				existingAccount.AddPasswordHash(existingAccount.PasswordHash);
				if (policy.MinPasswordPeriodDays > 0)
					existingAccount.PasswordCantBeChangedToTime = DateTime.Now + TimeSpan.FromDays(policy.MinPasswordPeriodDays);
				else
					existingAccount.PasswordCantBeChangedToTime = null;
				if (policy.IsPasswordInfinite)
					existingAccount.PasswordValidToTime = null;
				else
					existingAccount.PasswordValidToTime = DateTime.UtcNow + TimeSpan.FromDays(policy.PasswordValidDays);
			}

			// This test must run before IsLocked is overwritten below. Unlocking restarts the
			// activity clock and clears the timed lock.
			if (existingAccount.IsLocked && !account.IsLocked)
			{
				existingAccount.LastActivityTime = DateTime.UtcNow;
				existingAccount.LockedToTime = null;
			}

			existingAccount.IsLocked = account.IsLocked;

			// Roles are resolved by name from the database. A null result means none of the names
			// matched.
			var roles = GetRolesFromAccount(account);
			if (roles == null)
			{
				return ResponseANotFoundError(new[] { account.ID }, "Roles");
			}

			// The guard must see the new roles before they are assigned below. It fails when this
			// account is the only admin and none of the new roles is an admin role.
			if (IsSingleAdminLosesAdminRole(existingAccount, roles))
			{
				Logger.Info("Try to change last admin role to operator");
				return GenerateAResponse(304, "ONLY_ONE_ADMIN");
			}

			existingAccount.Roles = roles;

			// With a binding, every incoming SID must already exist on the stored account. For
			// example, stored {A, B} and incoming {A, C} gives 1 matching against 2 incoming, so
			// the request is refused.
			if (account.IsWindowsUsersBinding())
			{
				existingAccount.IsWindowsLoginEnable = account.IsWindowsLoginEnable;
				// проверка, что добавляемые пользователи windows совпадают
				if (account.WindowsAccounts.Count(p => existingAccount.WindowsAccounts.Select(p1 => p1.WindowsUserSID).Contains(p.WindowsUserSID)) != account.WindowsAccounts.Count)
				{
					return GenerateAResponse(400, "FORBIDDEN_ACTION");
				}

				// Only existing entries that match by SID are updated in place. No Windows account
				// is added or removed here.
				foreach (var windowsAccount in account.WindowsAccounts)
				{
					foreach (var existingWin in existingAccount.WindowsAccounts)
					{
						if (existingWin.WindowsUserSID == windowsAccount.WindowsUserSID)
						{
							existingWin.IsDomainUser = windowsAccount.IsDomainUser;
							existingWin.ComputerOrDomainName = windowsAccount.ComputerOrDomainName;
							existingWin.WindowsUserLogin = windowsAccount.WindowsUserLogin;
							existingWin.WindowsUserPassword = windowsAccount.WindowsUserPassword;
							existingWin.WindowsUserDN = windowsAccount.WindowsUserDN;
							existingWin.IsWindowsPasswordSaved = windowsAccount.IsWindowsPasswordSaved;
							existingWin.IsWindowsPasswordInstalled = windowsAccount.IsWindowsPasswordInstalled;
						}
					}
				}
			}
			else
			{
				// Without a binding, the stored Windows accounts are dropped from the entity.
				existingAccount.WindowsAccounts = null;
			}

			Context.SaveChanges();

			// The organization unit ID for the event is taken from the body, not from the stored
			// account.
			LogSecureEvent(existingAccount, SecurityEventAction.ModifyAccount, account.OrganizationUnit.ID);
			Logger.Trace("Account updated successfully");
			return GenerateAResponse();
		}

		[HttpPost]
		[CustomAuthorize(RolePermissions.CreateAccount)]
		public IActionResult CreateAccount([FromBody] Account account)
		{
			// The stream position is logged as -1 when the body cannot seek.
			Logger.Trace($"Position in body strean is {(Request.Body.CanSeek ? Request.Body.Position : -1)}");
			// When model binding yields null, the body is buffered and read again, then parsed
			// with Newtonsoft, keeping references and ignoring type names. Any read or parse
			// failure is logged, and a still-null account ends in 406.
			if (account == null)
			{
				Logger.Error("account variable is unexpectedly null");
				try
				{
					Request.EnableBuffering();
					var str = Request.Body.Content();
					Logger.Trace("account string from Request's body has length {0}", str?.Length ?? 0);
					account = JsonSerializer
						.Create(
							new JsonSerializerSettings
							{
								ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
								PreserveReferencesHandling = PreserveReferencesHandling.All,
								TypeNameHandling = TypeNameHandling.None
							})
						.Deserialize<Account>(new JsonTextReader(new StringReader(str)));
				}
				catch (Exception e)
				{
					Logger.Error(e, "Unable read/deserialize account from Request's body");
				}
				if (account == null)
					return GenerateAResponse(406, null);
			}
			Logger.Trace("Create new account: name = {0}", account.Name);
			// The name is compared with all accounts, removed ones included.
			if (AccountWithNameExists(account.Name))
			{
				Logger.Error("Account with name {0} already exists", account.Name);
				return GenerateAResponse(302, "ACCOUNT_ALREADY_EXIST", account);
			}

			var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];

			// Without a unit in the body, the caller's own unit is used, with NewStorage and its
			// parent loaded. Single throws on zero or several matches, and the catch then falls
			// back to the context's default unit.
			if (account.OrganizationUnit == null)
			{
				try
				{
					account.OrganizationUnit = this.Context.OrganizationUnits.Include(p => p.NewStorage).
						Include(p => p.ParentOrganizationUnit).Single(p => p.ID == orgUnitId);
				}
				catch (Exception)
				{
					account.OrganizationUnit = this.Context.GetDefaultUnit();
				}
			}

			var cascadeHelper = new CascadeAccessHelper(Context);
			// CanAdd is checked for placing the new account into the unit it now carries.
			var accounRights = cascadeHelper.CheckAccountAccess(orgUnitId, account);

			if (!accounRights.CanAdd)
			{
				Logger.Error("Account with name {0} cannot be added to organization unit id={1}", account.Name, account.OrganizationUnit.ID);
				return GenerateAResponse(403, "ACCESS_DENIED", account);
			}

			// The incoming role objects are replaced by the database roles with matching names.
			account.Roles = GetRolesFromAccount(account);
			if (account.Roles == null)
			{
				return ResponseANotFoundError(new[] { account.ID }, "Roles");
			}

			// The first hash enters the password history, so later changes can be checked against
			// it.
			account.AddPasswordHash(account.PasswordHash);

			var policy = AccountPoliciesHelper.GetPolicy();
			if (policy.MinPasswordPeriodDays > 0)
				account.PasswordCantBeChangedToTime = DateTime.Now + TimeSpan.FromDays(policy.MinPasswordPeriodDays);
			else
				account.PasswordCantBeChangedToTime = null;
			if (policy.IsPasswordInfinite)
				account.PasswordValidToTime = null;
			else
				account.PasswordValidToTime = DateTime.UtcNow + TimeSpan.FromDays(policy.PasswordValidDays);

			if (policy.TwoFactorAuth)
			{
				if (!policy.TokenPolicy.AllowOneTokenForMultipleUsers)
				{
					// For a new account, any existing account with the same token hash blocks
					// creation, removed accounts included.
					if (Context.Accounts.Any(p => p.TokenHash == account.TokenHash))
					{
						Logger.Error("Account with name {0} cannot be added to organization unit id={1}. Token already used for another account.", account.Name, account.OrganizationUnit.ID);
						return GenerateAResponse(302, "TOKEN_USED", account);
					}
				}
			}

			// The activity clock starts at creation time.
			account.LastActivityTime = DateTime.UtcNow;
			Context.Accounts.Add(account);
			Context.SaveChanges();

			LogSecureEvent(account, SecurityEventAction.AddAccount, account.OrganizationUnit.ID);
			Logger.Trace("Account added successfully");
			return GenerateAResponse();
		}

		/// <summary>
		/// A caller without view rights gets 404, the same status as for a missing account.
		/// </summary>
		[HttpGet("{id:int}")]
		[CustomAuthorize(RolePermissions.RequestAccount)]
		public IActionResult GetAccountById(int id)
		{
			Logger.Trace("Id = {0}", id);

			var account = Context.Accounts
				.Where(Account.IsNotRemoved)
				.Where(a => a.ID == id)
				.AddAccountsAllDependencies()
				.SingleOrDefault();

			if (account == null)
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}

			var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];
			var cascadeHelper = new CascadeAccessHelper(Context);
			var accounRights = cascadeHelper.CheckAccountAccess(orgUnitId, account);

			if (!accounRights.CanView)
			{
				return GenerateAResponse(404, "ACCESS_DENIED", account);
			}

			account.ForbidOldPasswordCount = Configuration.Current.AccountPolicy.ForbidOldPasswordCount;

			return GenerateAResponse(account);
		}

		/// <summary>
		/// Refuses self-deletion and removal of the only admin before checking rights. It then
		/// soft-deletes by clearing roles and stamping RemovalTime.
		/// </summary>
		[HttpDelete("{id:int}")]
		[CustomAuthorize(RolePermissions.DeleteAccount)]
		public IActionResult DeleteAccount(int id)
		{
			Logger.Trace($"Deleting account id = {id}");

			var account = Context.Accounts
				.Where(Account.IsNotRemoved)
				.Where(a => a.ID == id)
				.AddAccountsAllDependencies()
				.SingleOrDefault();

			if (account == null)
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}

			// If the principal has no name, the self-deletion guard is skipped.
			var accountName = Thread.CurrentPrincipal?.Identity?.Name;

			if (!string.IsNullOrEmpty(accountName) && accountName == account.Name)
			{
				Logger.Warn("Try to delete self-account");
				return GenerateAResponse(304, "DELETE_SELF_ACCOUNT");
			}

			// Passing an empty role list makes the guard true whenever this account is the single
			// admin, because All over an empty sequence is true.
			if (account.GetPermissions().Any(p => p == RolePermissions.AdministrateServer)
				&& IsSingleAdminLosesAdminRole(account, new List<Role>()))
			{
				Logger.Info("Try to change last admin role to operator");
				return GenerateAResponse(304, "ONLY_ONE_ADMIN");
			}

			var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];
			var cascadeHelper = new CascadeAccessHelper(Context);
			var accounRights = cascadeHelper.CheckAccountAccess(orgUnitId, account);

			if (!accounRights.CanRemove)
			{
				Logger.Error("Account with name {0} cannot be deleted by this user", account.Name);
				return GenerateAResponse(403, "ACCESS_DENIED", account);
			}

			// Clearing the roles stops the removed row from counting as an admin in IsSingleAdmin,
			// which counts removed accounts too.
			account.Roles.Clear();
			account.RemovalTime = DateTime.UtcNow;

			Context.SaveChanges();

			LogSecureEvent(account, SecurityEventAction.RemoveAccount, account.OrganizationUnit.ID);
			Logger.Trace($"Account (id ={id}) deleted successfully");
			return GenerateAResponse();
		}

		/// <summary>
		/// No permission attribute is applied. The caller must be the named account, supply the
		/// current password hash, and be allowed by the token policy.
		/// </summary>
		[HttpPut("token")]
		public IActionResult ChangeAccountToken([FromBody] TokenDTO dto)
		{
			Logger.Trace($"Changing token for account '{dto.AccountName}'");
			var account = Context.Accounts.SingleOrDefault(p => p.Name == dto.AccountName);
			if (account == null)
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}
			var policy = AccountPoliciesHelper.GetPolicy();
			if (!policy.TokenPolicy.AllowUserToChangeToken)
			{
				return GenerateAResponse(403, "ACCESS_DENIED");
			}
			var accountName = Thread.CurrentPrincipal?.Identity?.Name;

			// The principal's name must equal the requested account name exactly; a null principal
			// name does not match a non-null name.
			if (accountName != dto.AccountName)
			{
				return GenerateAResponse(403, "ACCESS_DENIED");
			}
			if (account.PasswordHash != dto.OldPasswordHash)
			{
				return GenerateAResponse(401, "AuthorizationFailed");
			}
			// The duplicate check skips an unchanged hash and otherwise looks at every account.
			if (!policy.TokenPolicy.AllowOneTokenForMultipleUsers)
			{
				if (dto.TokenHash != account.TokenHash)
				{
					if (Context.Accounts.Any(p => p.TokenHash == dto.TokenHash))
					{
						Logger.Error("Account with name {0} cannot be changed. Token already used for another account.", dto.AccountName);
						return GenerateAResponse(302, "TOKEN_USED", account);
					}
				}
			}
			account.TokenHash = dto.TokenHash;
			account.TokenName = dto.TokenName;
			Context.SaveChanges();

			Logger.Info($"Token changed for {dto.AccountName}, new token: {dto.TokenName}");
			return GenerateAResponse();
		}

		/// <summary>
		/// Checks run in order: current hash, password history (409 with the count as message),
		/// then the minimum-period window (412 with the date). Only after that is anything
		/// assigned.
		/// </summary>
		[HttpPut("password")]
		public IActionResult ChangeAccountPassword([FromBody] PasswordDTO dto)
		{
			Logger.Trace($"Changing password for account '{dto.AccountName}'");
			var account = Context.Accounts.SingleOrDefault(p => p.Name == dto.AccountName);
			if (account == null)
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}
			//cheking OldPasswordHash
			if (account.PasswordHash != dto.OldPasswordHash)
			{
				return GenerateAResponse(401, "AuthorizationFailed");
			}

			var policy = AccountPoliciesHelper.GetPolicy();
			// checking if new Password is in old passwords collection
			if (account.ContainsOldPasswordHash(dto.NewPasswordHash, policy.ForbidOldPasswordCount))
			{
				return GenerateAResponse(409, policy.ForbidOldPasswordCount.ToString());
			}
			//Cheking if password can be changed now
			if (account.PasswordCantBeChangedToTime != null)
			{
				// The window is stored in local time and compared in local time. For example, with
				// MinPasswordPeriodDays = 1 and a change at 10:00, further changes are refused
				// until 10:00 the next day.
				if (DateTime.Now < account.PasswordCantBeChangedToTime)
					return GenerateAResponse(412, account.PasswordCantBeChangedToTime.Value.ToLongDateString());
			}

			//Establish a date when password can't be changed next time
			if (policy.MinPasswordPeriodDays > 0)
				account.PasswordCantBeChangedToTime = DateTime.Now + TimeSpan.FromDays(policy.MinPasswordPeriodDays);
			else
				account.PasswordCantBeChangedToTime = null; 

			account.WrongPasswordAttempts = 0;//Erasing errors while login into account
			
			// When the new hash equals the current one, only the period window and the attempt
			// counter change before saving.
			if (account.PasswordHash != dto.NewPasswordHash)
			{
				account.PasswordHash = dto.NewPasswordHash;
				//	Registering a new hash in storage
				account.AddPasswordHash(account.PasswordHash);
				if (policy.IsPasswordInfinite)
					account.PasswordValidToTime = null;
				else
					account.PasswordValidToTime = DateTime.UtcNow + TimeSpan.FromDays(policy.PasswordValidDays);
				Logger.Info($"Password changed for {dto.AccountName}");
			}
			else
			{
				Logger.Info($"Password not changed for {dto.AccountName}");
			}

			Context.SaveChanges();
			return GenerateAResponse();
		}


		/// <summary>
		/// Follows the same steps as the plain password change, and also stores the new encrypted
		/// Windows password.
		/// </summary>
		[HttpPut("passwordwin")]
		public IActionResult ChangeAccountWinPassword([FromBody] PasswordWinDTO dto)
		{
			Logger.Trace($"Changing windows password for account '{dto.AccountName}'");
			// Windows accounts are included because the first entry may be updated below.
			var account = Context.Accounts.Where(p => p.Name == dto.AccountName).Include(p => p.WindowsAccounts).SingleOrDefault();
			if (account == null)
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}
			if (account.PasswordHash != dto.OldPasswordHash)
			{
				return GenerateAResponse(401, "AuthorizationFailed");
			}

			var policy = AccountPoliciesHelper.GetPolicy();
			if (account.ContainsOldPasswordHash(dto.NewPasswordHash, policy.ForbidOldPasswordCount))
			{
				return GenerateAResponse(409, policy.ForbidOldPasswordCount.ToString());
			}
			if (account.PasswordCantBeChangedToTime != null)
			{
				if (DateTime.Now < account.PasswordCantBeChangedToTime)
					return GenerateAResponse(412, account.PasswordCantBeChangedToTime.Value.ToLongDateString());
			}
			if (policy.MinPasswordPeriodDays > 0)
				account.PasswordCantBeChangedToTime = DateTime.Now + TimeSpan.FromDays(policy.MinPasswordPeriodDays);
			else
				account.PasswordCantBeChangedToTime = null;

			account.WrongPasswordAttempts = 0;

			if (account.PasswordHash != dto.NewPasswordHash)
			{
				// Only the first Windows account in collection order is given the new password,
				// and only if one exists.
				if (account.WindowsAccounts.Count > 0)
				{
					account.WindowsAccounts.First().WindowsUserPassword = dto.NewEncWinPassword;
				}
				account.PasswordHash = dto.NewPasswordHash;
				account.AddPasswordHash(account.PasswordHash);
				if (policy.IsPasswordInfinite)
					account.PasswordValidToTime = null;
				else
					account.PasswordValidToTime = DateTime.UtcNow + TimeSpan.FromDays(policy.PasswordValidDays);
				Logger.Info($"Password changed for {dto.AccountName}");
			}
			else
			{
				Logger.Info($"Password not changed for {dto.AccountName}");
			}

			Context.SaveChanges();
			return GenerateAResponse();
		}

		/// <summary>
		/// Moves the accounts whose IDs are in idList into organization unit id. The caller needs
		/// modify rights on the target unit and on each account. Accounts the caller cannot modify
		/// are skipped silently unless none remain.
		/// </summary>
		[HttpPut("orgs/{id:int}")]
		[CustomAuthorize(RolePermissions.EditAccount)]
		public IActionResult PutAccountsOrgUnit(int id, [FromBody] int[] idList)
		{
			Logger.Trace($"Org unit id = {id}");

			var organizationUnit = Context.OrganizationUnits
				.Where(p => p.ID == id)
				.Include(p => p.NewStorage)
				.SingleOrDefault();

			if (organizationUnit == null)
			{
				return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
			}

			var cascadeHelper = new CascadeAccessHelper(Context);
			var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];
			var orgUnitRights = cascadeHelper.CheckOrgUnitAccess(orgUnitId, organizationUnit);
			if (!orgUnitRights.CanModify)
			{
				Logger.Error("OrgUnit with name {0} cannot be accessed by this user", organizationUnit.Name);
				return GenerateAResponse(403, "ACCESS_DENIED", organizationUnit);
			}

			var accounts = Context.Accounts
				.Where(Account.IsNotRemoved)
				.Where(p => idList.Contains(p.ID))
				.Include(p => p.OrganizationUnit)
				.Include(p => p.Roles).ThenInclude(p1 => p1.Permissions)
				.ToList();

			// Returns 404 only when none of the IDs matches a non-removed account. Unknown IDs
			// among known ones are ignored.
			if (!accounts.Any())
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}

			accounts = accounts.Where(p =>
			{
				var accountRights = cascadeHelper.CheckAccountAccess(orgUnitId, p);
				return accountRights.CanModify;
			}).ToList();
			if (!accounts.Any())
			{
				return GenerateAResponse(403, "ACCESS_DENIED");
			}

			// Either guard in the loop returns at once, so the SaveChanges at the end does not run
			// for that request.
			var accountName = Thread.CurrentPrincipal?.Identity?.Name;
			foreach (var account in accounts)
			{
				if (!string.IsNullOrEmpty(accountName) && accountName == account.Name)
				{
					Logger.Warn("Try to move self-account");
					return GenerateAResponse(304, "MOVE_SELF_ACCOUNT");
				}
				// The roles stay unchanged, but the empty list makes any move of the only admin
				// count as losing the admin role.
				if (account.GetPermissions().Any(p => p == RolePermissions.AdministrateServer) 
					&& IsSingleAdminLosesAdminRole(account, new List<Role>()))
				{
					Logger.Info("Try to change last admin role to operator");
					return GenerateAResponse(304, "ONLY_ONE_ADMIN");
				}
				// Moving an account ends all its sessions. Each removed session gets an
				// ExitAccount event carrying the hashed session ID.
				account.OrganizationUnit = organizationUnit;
				var sessions = Context.Sessions.Where(p => p.SessionAccount.ID == account.ID);
				foreach (var session in sessions)
				{
					int? oldOrgUnit;
					// Any failure while navigating to the unit leaves the ID null, and the exit
					// event is still recorded.
					try
					{
						oldOrgUnit = session.SessionAccount.OrganizationUnit.ID;
					}
					catch
					{
						oldOrgUnit = null;
					}

					Context.Sessions.Remove(session);
					Context.SecurityEvents.Add(
					new SecurityEvent
					{
						OrganizationUnitId = oldOrgUnit,
						Action = SecurityEventAction.ExitAccount,
						SessionIDHash = _hasher.Hash(session.SessionId),
						EventAccountName = account.Name
					});
				}
				// The target unit's name is attached to the move event.
				LogSecureEvent(account, SecurityEventAction.MoveAccount, account.OrganizationUnit.ID, organizationUnit.Name);
			}
			// One SaveChanges stores all moves, session removals and exit events together.
			Context.SaveChanges();
			return GenerateAResponse();
		}

		/// <summary>
		/// No permission attribute is applied. The account is returned only when the password hash
		/// matches and, if two-factor authentication is on in the current configuration, the token
		/// hash also matches. Otherwise the result is 403.
		/// </summary>
		[HttpGet("userinfo/{accountName}/{passwordHash}/{tokenHash}")]
		public IActionResult GetUserInfo(string accountName, string passwordHash, string tokenHash)
		{
			Logger.Trace("Account name '" + accountName + "'");
			var account = Context.Accounts
				.Where(Account.IsNotRemoved)
				.Where(a => a.Name == accountName)
				.AddAccountsDependencies()
				.Include(p => p.Roles)
				.ThenInclude(p1 => p1.Permissions)
				.SingleOrDefault();

			if (account == null)
			{
				return GenerateAResponse(404, "ACCOUNT_NOT_FOUND");
			}

			if (account.PasswordHash != passwordHash || (Configuration.Current.AccountPolicy.TwoFactorAuth && account.TokenHash != tokenHash))
			{
				return GenerateAResponse(403, "ACCESS_DENIED");
			}
			return GenerateAResponse(account);
		}
		#endregion Actions

		/// <summary>
		/// Exact name match over all accounts, removed ones included.
		/// </summary>
		bool AccountWithNameExists(string name)
		{
			return Context.Accounts.Any(p => p.Name == name);
		}

		/// <summary>
		/// Unknown names are dropped silently, and null is returned only when none match. For
		/// example, incoming names Admin and X, with only Admin stored, give [Admin].
		/// </summary>
		private List<Role> GetRolesFromAccount(Account account)
		{
			var roleNames = account.Roles.Select(r => r.Name).ToList();
			var roles = Context.Roles.Where(r => roleNames.Contains(r.Name)).ToList();
			if (!roles.Any())
				return null;
			return roles;
		}

		/// <summary>
		/// True only when the account is the single admin and none of the new roles is an admin
		/// role.
		/// </summary>
		private bool IsSingleAdminLosesAdminRole(Account existingAccount,
			IEnumerable<Role> newRoles)
		{
			if (IsSingleAdmin(existingAccount))
			{
				return newRoles.All(r => !r.IsAdmin());
			}
			return false;
		}

		/// <summary>
		/// A non-admin account returns false without querying. Otherwise, all accounts with their
		/// roles are loaded into memory and the admins are counted. A null argument always counts.
		/// </summary>
		private bool IsSingleAdmin(Account account = null)
		{
			if (account == null || account.IsAdmin())
			{
				var admCount = Context.Accounts
					.Include(a => a.Roles)
					.ToList()
					.Count(a => a.IsAdmin());
				return admCount == 1;
			}
			return false;
		}

		/// <summary>
		/// Builds AccountData with each role name on its own line. For example, roles Admin and
		/// Operator on an unlocked account give "Roles:\nAdmin\nOperator\nLocked: False".
		/// </summary>
		private void LogSecureEvent(Account account, SecurityEventAction securityEventAction, int orgUnitId, string orgUnitName = null)
		{
			var roles = "";
			foreach (var role in account.Roles)
			{
				roles = roles + "\n" + role.Name;
			}

			var accountData = $"Roles:{roles}\nLocked: {account.IsLocked}";

			secAccumulator.LogEvent(new SecurityEvent()
			{
				OrganizationUnitId = orgUnitId,
				AccountName = account.Name,
				AccountData = accountData,
				Action = securityEventAction,
				OrgUnitName = orgUnitName
			}, GetSecAccumData());
		}
	}
}
