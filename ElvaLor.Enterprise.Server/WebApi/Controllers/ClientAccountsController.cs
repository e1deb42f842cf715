/*
 * Lists the clients linked to an account and edits that many-to-many link through Entity
 * Framework. The GET action filters clients by whether the account is among their accounts, and
 * sorts them by name. The PUT action loads the account with its clients, unlinks and links clients
 * by id, and writes everything in one SaveChanges call.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Server.SecurityEventsLog;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/clientaccounts")]
    public class ClientAccountsController : BaseController
    {
        public ClientAccountsController(ISecurityEventsAccumulator secAccumulator) : base(secAccumulator)
        {

        }

        [HttpGet("{accountId}")]
        [CustomAuthorize(new[] { RolePermissions.ChangeP,  RolePermissions.ViewPermissions })]
        public IActionResult GetClientsbyAccount(int accountId)
        {
            Logger.Trace("Geting clients for accountId = {0}",accountId);
            // The query is deferred, so Count on the next line runs it in the database to log how
            // many clients match. The Include brings each client's ClientInfo along with it.
            var clients = Context.Clients.Include(p => p.ClientInfo).Where(p => p.Accounts.Any(p2 => p2.ID == accountId)).OrderBy(p=>p.Name);
            Logger.Trace("Return client count ={0}", clients.Count());
            return GenerateAResponse(clients);
        }

        [HttpPut("updateforaccount")]
        [CustomAuthorize(new[] { RolePermissions.EditPermissions, RolePermissions.EditUser })]
        public IActionResult PutClientsForAccount([FromBody] ClientAccountsAssocDTO clients)
        {
            if (clients == null)
            {
                Logger.Error("There are no data for PostClientsForUser");
                return GenerateAResponse(400, "NO_DATA");
            }

            Logger.Trace("Update associations clients for account id = {0}", clients.Id);
            // This check runs first so that an unknown id gets a 404 instead of making First throw
            // below.
            if (!Context.Accounts.Any(p => p.ID == clients.Id))
            {
                Logger.Error("Account id = {0} not exists", clients.Id);
                return GenerateAResponse(404, "ACCOUNT_NOT_EXIST", clients.Id);
            }

            var acc = Context.Accounts.Include(p => p.Clients).First(p => p.ID == clients.Id);

            foreach (var id in clients.toRemoveId)
            {
                // First throws if an id to remove is not linked to this account.
                var cl = acc.Clients.First(p => p.ID == id);
                acc.Clients.Remove(cl);
            }

            foreach (var id in clients.toAddId)
            {
                Client cl = new Client() { ID = id };

                // Marking the stub Unchanged attaches it without inserting a new Client row.
                // SaveChanges then writes only the link to the existing client with that id.
                Context.Entry(cl).State = EntityState.Unchanged;
                acc.Clients.Add(cl);
            }

            Context.SaveChanges();

            Logger.Trace($"Association account and client updated successfully. {clients.toRemoveId.Length} removed, {clients.toAddId.Length} added.");

            return GenerateAResponse();
        }
    }
}
