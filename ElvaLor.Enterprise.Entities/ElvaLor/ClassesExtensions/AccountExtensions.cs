/*
 * Extension methods that attach eager-loading Includes to an account query: roles with their
 * permissions, the organization unit, and Windows accounts. The wider variant also loads clients
 * with their client info and Windows sessions. These methods only compose the query; nothing runs
 * until it is enumerated.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;

namespace ElvaLor.ClassesExtensions
{
    public static class AccountExtensions
    {
        public static IQueryable<Account> AddAccountsDependencies(this IQueryable<Account> contextAccounts)
        {
            return contextAccounts.Include(a => a.Roles).ThenInclude(r => r.Permissions).Include(a => a.OrganizationUnit)
                .Include(a => a.WindowsAccounts);
        }
        
        public static IQueryable<Account> AddAccountsAllDependencies(this IQueryable<Account> contextAccounts)
        {
            return contextAccounts.Include(a => a.Roles).ThenInclude(r => r.Permissions).Include(a => a.OrganizationUnit)
                .Include(a => a.Clients).ThenInclude(c => c.ClientInfo).Include(a => a.WindowsAccounts).Include(a => a.WindowsSessions);
        }
    }
}
