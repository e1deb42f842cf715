/*
 * Serves list, create, update and delete of roles through Context, with each action guarded by its
 * own RolePermissions value. Creating, deleting and changing a role's permissions each record
 * security events through secAccumulator, but only after SaveChangesAsync has finished. FindRole
 * loads a role with its permissions and accounts for PutRole and DeleteRole. Both of those actions
 * depend on that loaded data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using ElvaLor.ClassesExtensions;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using SecurityEvent = ElvaLor.Enterprise.Entities.SecurityEvent;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/roles")]
    public class RolesController : BaseController
    {
        public RolesController(ISecurityEventsAccumulator secAccumulator) : base(secAccumulator)
        {
        }

        [HttpGet(""), CustomAuthorize(RolePermissions.RolesView)]
        public async Task<IActionResult> GetRoles()
        {
            Logger.Trace("Roles request...");

            // Roles marked InternalRole are left out. Permissions and Accounts are included so the
            // response carries them, and the list is read without tracking because it is never
            // saved.
            var roles = await Context.Roles
                .Include(p => p.Permissions)
                .Include(p => p.Accounts)
                .Where(p => p.InternalRole == false)
                .AsNoTracking()
                .ToListAsync();

            return GenerateAResponse(roles);
        }

        [HttpPost(""), CustomAuthorize(RolePermissions.RolesCreate)]
        public async Task<IActionResult> PostRole([FromBody] Role role)
        {
            // Reading Position on a stream that cannot seek throws, so 0 is logged in that case.
            Logger.Trace($"Position in body strean is {(Request.Body.CanSeek ? Request.Body.Position : 0)}");

            // This fallback runs when model binding gave no role. The body is read again and
            // deserialized by hand before the code gives up with a 406.
            if (role == null)
            {
                Logger.Error("role variable is unexpectedly null");

                try
                {
                    // Buffering makes the request body readable again from this point.
                    Request.EnableBuffering();

                    var roleAsJson = Request.Body.Content();
                    Logger.Trace($"role string from Request's body is '{roleAsJson}'");

                    // PreserveReferencesHandling.All accepts $id/$ref links in the JSON.
                    // TypeNameHandling.None means $type names never choose the class that gets
                    // created.
                    role = JsonSerializer.Create(new JsonSerializerSettings
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                        PreserveReferencesHandling = PreserveReferencesHandling.All,
                        TypeNameHandling = TypeNameHandling.None
                    }).Deserialize<Role>(new JsonTextReader(new StringReader(roleAsJson)));
                }
                catch (Exception e)
                {
                    // The exception is swallowed on purpose: role stays null and the check below
                    // returns 406.
                    Logger.Error(e, "Unable read/deserialize role from Request's body");
                }

                if (role == null)
                {
                    return GenerateAResponse(StatusCodes.Status406NotAcceptable, null);
                }
            }

            Logger.Trace($"Create new role '{role.Name ?? "<Null>"}'");

            // Names must be unique by exact match. A duplicate returns 302 with ROLE_ALREADY_EXIST
            // and the submitted role, and nothing is added.
            var alreadyExist = await Context.Roles.AsNoTracking().AnyAsync(p => p.Name == role.Name);
            if (alreadyExist)
            {
                Logger.Error("Role with name {0} already exists", role.Name);
                return GenerateAResponse(StatusCodes.Status302Found, "ROLE_ALREADY_EXIST", role);
            }

            Context.Roles.Add(role);
            await Context.SaveChangesAsync();

            // If SaveChangesAsync throws, this event is never logged.
            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = null,
                RoleName = role.Name,
                Action = SecurityEventAction.RoleCreated
            }, GetSecAccumData());

            Logger.Trace("Role added successfully");

            return GenerateAResponse();
        }

        [HttpPut(""), CustomAuthorize(RolePermissions.RolesUpdate)]
        public async Task<IActionResult> PutRole([FromBody] Role role)
        {
            Logger.Trace($"Updating role name = {role.Name}");

            var foundRole = await FindRole(role.ID);
            if (foundRole == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "ROLE_NOT_FOUND");
            }

            foundRole.InternalRole = role.InternalRole;
            foundRole.Name = role.Name;

            // This call must come before Permissions is replaced, because it compares the role's
            // current permissions with the incoming ones.
            LogPermissionsChanges(foundRole, role);
            // The loop walks a copy, so clearing each Role link and removing the permission cannot
            // change the list being enumerated.
            foreach (var p in foundRole.Permissions.ToList())
            {
                p.Role = null;
                Context.Permissions.Remove(p);
            }

            // The incoming permissions replace the old set completely. Pointing each one at the
            // tracked foundRole saves it as that role's child. Accounts are not copied from the
            // request.
            foundRole.Permissions = role.Permissions;
            foreach (var p in foundRole.Permissions)
            {
                p.Role = foundRole;
            }
            await Context.SaveChangesAsync();

            Logger.Trace($"Role {role.Name} updated successfully");
            // This is the account count sent in the request body, not the stored one.
            Logger.Trace($"Number Accounts of updating role {role.Accounts.Count}");

            return GenerateAResponse();
        }

        [HttpDelete("{id:int}"), CustomAuthorize(RolePermissions.RolesDelete)]
        public async Task<IActionResult> DeleteRole(int id)
        {
            var role = await FindRole(id);
            if (role == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "ROLE_NOT_FOUND");
            }

            Logger.Trace($"Deleting role {role.Name}");

            // Built-in roles are refused with 304 before the account check, even when no accounts
            // use them.
            if (role.IsBuiltin())
            {
                Logger.Warn("Try to delete built-in role");
                return GenerateAResponse(StatusCodes.Status304NotModified, "DELETE_BUILTIN_ROLE");
            }

            var accountsCount = role.Accounts.Count;
            Logger.Trace($"Number Accounts of deleting role {accountsCount}");
            // Only a role with no accounts is deleted. For example, a role with 2 accounts gets
            // 409 ROLE_IS_USED and stays unchanged. Its permissions and the role itself are
            // removed in a single SaveChangesAsync.
            if (accountsCount == 0)
            {
                foreach (var p in role.Permissions.ToList())
                {
                    Context.Permissions.Remove(p);
                }
                Context.Roles.Remove(role);
                await Context.SaveChangesAsync();

                secAccumulator.LogEvent(new SecurityEvent
                {
                    OrganizationUnitId = null,
                    RoleName = role.Name,
                    Action = SecurityEventAction.RoleDeleted
                }, GetSecAccumData());

                Logger.Trace("Role {0} deleted successfully", role.Name);

                return GenerateAResponse();
            }

            Logger.Trace("Role is already used");
            return GenerateAResponse(StatusCodes.Status409Conflict, "ROLE_IS_USED");
        }

        /// <summary>
        /// The query is tracked so that callers' edits and removals are saved. It returns null when
        /// no role has the given ID.
        /// </summary>
        private async Task<Role> FindRole(int id)
        {
            return await Context.Roles
                    .Include(p => p.Permissions)
                    .Include(p => p.Accounts)
                    .FirstOrDefaultAsync(p => p.ID == id);
        }

        /// <summary>
        /// Compares the permission Values of both roles. For example, existing [A,B] and new [B,C]
        /// give removed [A] and added [C], so two events are logged, each with a comma-joined list.
        /// An empty difference logs nothing, and Except drops repeated values.
        /// </summary>
        private void LogPermissionsChanges(Role existingRole, Role newRole)
        {
            var existingP = existingRole.Permissions.Select(p => p.Value).ToList();
            var newP = newRole.Permissions.Select(p => p.Value).ToList();

            var removed = existingP.Except(newP).ToList();
            var added = newP.Except(existingP).ToList();

            if (removed.Any())
            {
                secAccumulator.LogEvent(new SecurityEvent
                {
                    OrganizationUnitId = null,
                    RoleName = existingRole.Name,
                    Action = SecurityEventAction.OperationRemovedFromRole,
                    RolePermissions = string.Join(',', removed)
                }, GetSecAccumData());
            }

            if (added.Any())
            {
                secAccumulator.LogEvent(new SecurityEvent
                {
                    OrganizationUnitId = null,
                    RoleName = existingRole.Name,
                    Action = SecurityEventAction.OperationAddedToRole,
                    RolePermissions = string.Join(',', added)
                }, GetSecAccumData());
            }
        }
    }
}
