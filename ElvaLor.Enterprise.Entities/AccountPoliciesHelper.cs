/*
 * Applies account lifecycle rules to the accounts in a LogEntities context. It purges accounts
 * that were removed long ago, locks inactive and expired accounts, and lifts timed locks that have
 * run out. ManageAccountPolicies runs the four steps in a fixed order against the one context
 * given to the constructor. Each step loads its accounts, changes them in memory and saves through
 * that context. Only the inactivity step reads the configured policy; the other steps use fixed
 * rules.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using NLog;
using static ElvaLor.Enterprise.Framework.Server.Configuration;

namespace ElvaLor.Enterprise.Entities
{
    public class AccountPoliciesHelper
    {
        private readonly LogEntities m_context;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public AccountPoliciesHelper(LogEntities context)
        {
            m_context = context;
        }
        
        public static AccountPolicies GetPolicy()
        {
            return ElvaLor.Enterprise.Framework.Server.Configuration.Current.AccountPolicy;
        }

        public void DeleteOldAccounts()
        {
            var utcNow = DateTime.UtcNow;
            // Removed accounts are kept for 1095 days before being purged. One removed 1096 days
            // ago falls before the cutoff and is deleted; one removed 1094 days ago stays.
            var forgetLimit = TimeSpan.FromDays(1095);
            var line = utcNow - forgetLimit;

            // The query is materialized with ToList before any Remove, so deletions happen after
            // reading has finished. SaveChanges below runs even when nothing matched.
            foreach (var acc in m_context.Accounts.Where(Account.IsRemoved).Where(p => p.RemovalTime < line).ToList())
            {
                Logger.Info("Removing old account " + (acc.Name ?? "<null>") + " (marked for delete " + acc.RemovalTime?.ToShortDateString() + ")");
                m_context.Accounts.Remove(acc);
            }
            m_context.SaveChanges();
        }

        public void LockInactiveAccounts()
        {
            var policy = GetPolicy();
            if (policy.DoLockUnused)
            {            
                var utcNow = DateTime.UtcNow;
                var lockUnusedLimit = TimeSpan.FromDays(policy.LockUnusedAfterDays);
                var line = utcNow - lockUnusedLimit;

                // Accounts with no recorded activity are never selected here. Roles are loaded
                // with each account ahead of the IsAdmin check.
                var accounts = m_context.Accounts.Include(p => p.Roles).Where(Account.IsNotRemoved)
                    .Where(p => p.LastActivityTime != null && p.LastActivityTime < line).ToList();
                foreach (var acc in accounts)
                {
			if (!acc.IsAdmin())
			{
				Logger.Info("Locking account " + (acc.Name ?? "<null>") + " (last activity " + acc.LastActivityTime?.ToShortDateString() + ")");
				acc.IsLocked = true;
				// A null LockedToTime makes the lock open-ended. UnlockLockedAccounts only picks
				// locks that have a LockedToTime, so it will not lift this one.
				acc.LockedToTime = null;
			}
                }
                if (accounts.Any())
                {
                    m_context.SaveChanges();
                }
            }
        }

        public void UnlockLockedAccounts()
        {
            var utcNow = DateTime.UtcNow;
            // Only locks whose end time is at or before now qualify, which also makes the
            // LockedToTime.Value read in the log call safe.
            var accounts = m_context.Accounts.Where(Account.IsNotRemoved)
                .Where(p => p.IsLocked && p.LockedToTime.HasValue && p.LockedToTime <= utcNow).ToList();
            foreach (var acc in accounts)
            {
                Logger.Info("Unlocking account {0} (locked to  {1})", acc.Name ?? "<null>", acc.LockedToTime.Value.ToShortDateString());
                acc.IsLocked = false;
                acc.LockedToTime = null;
            }
            if (accounts.Any())
            {
                m_context.SaveChanges();
            }
        }

        public void LockExpiredAccounts()
        {
            var utcNow = DateTime.UtcNow;
            var accounts = m_context.Accounts.Where(Account.IsNotRemoved)
                .Where(p => !p.IsLocked && p.AccountValidTo.HasValue && p.AccountValidTo.Value <= utcNow).ToList();
            foreach (var acc in accounts)
            {
                Logger.Info("Locking expired account {0}.", acc.Name ?? "<null>");
                acc.IsLocked = true;
                acc.LockedToTime = null;
            }
            if (accounts.Any())
            {
                m_context.SaveChanges();
            }
        }

        public void ManageAccountPolicies()
        {
            try
            {
                // Unlocking runs before the expiry check, so an account whose timed lock has ended
                // and whose validity has also ended is unlocked and then locked again in the same
                // pass. A thrown exception skips the remaining steps, while saves made by earlier
                // steps stay committed.
                DeleteOldAccounts();
                LockInactiveAccounts();
                UnlockLockedAccounts();
                LockExpiredAccounts();
            }
            catch (Exception err)
            {
                Logger.Error(err, "Error while managing accounts");
            }
        }
    }
}
