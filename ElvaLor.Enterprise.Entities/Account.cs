/*
 * Account entity holding a login's credentials, lockout and password timing, roles, sessions and
 * Windows bindings. The password history is kept as one ';'-terminated string in
 * OldPasswordHashes. GetOldPasswordHashes parses that string, ContainsOldPasswordHash checks a new
 * hash against the newest entries, and AddPasswordHash trims the oldest entries and appends. The
 * IsNotRemoved and IsRemoved expressions test RemovalTime, the same field that IsExist reads.
 * IsAdmin and GetPermissions both derive their results from Roles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
    public class Account
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string PasswordHash { get; set; }
        public string TokenHash { get; set; }
        public string TokenName { get; set; }

        public virtual ICollection<Role> Roles { get; set; }
        public virtual ICollection<Session> Sessions { get; set; }

        public virtual OrganizationUnit OrganizationUnit { get; set; }
        public virtual ICollection<WindowsAccount> WindowsAccounts { get; set; } = new List<WindowsAccount>();
        public virtual ICollection<WindowsSession> WindowsSessions { get; set; } = new List<WindowsSession>();

        /// <summary>
        /// Caps the history that AddPasswordHash keeps, counting the hash being added.
        /// </summary>
        public const int MAX_OLD_PASSWORDS = 10;

        public virtual DateTime? RemovalTime { get; set; }
        public virtual DateTime? LastActivityTime { get; set; }
        public virtual DateTime? LockedToTime { get; set; }
        public virtual DateTime? PasswordValidToTime { get; set; }
        public virtual DateTime? PasswordCantBeChangedToTime { get; set; }
        public virtual bool IsLocked { get; set; }
        public virtual int? WrongPasswordAttempts { get; set; }
        public virtual string OldPasswordHashes { get; set; }

        public virtual DateTime? AccountValidTo { get; set; }
        public virtual ICollection<Client> Clients { get; set; } = new List<Client>();

        private List<string> GetOldPasswordHashes()
        {
            string hashes = OldPasswordHashes;
            List<string> listHashes = new List<string>();

            if (string.IsNullOrEmpty(hashes))
            {
                return listHashes;
            }

            // OldPasswordHashes is a ';'-terminated list, oldest first; "a;b;" gives [a, b], and
            // "a" with no separator gives [a].
            do
            {
                string firstHash = hashes.IndexOf(';') == -1 ? hashes : hashes.Substring(0, hashes.IndexOf(';'));
                listHashes.Add(firstHash);

                // Stops once the remaining text is just "x;", so no empty entry follows the last
                // separator.
                if (hashes.IndexOf(';') == hashes.Length - 1) break;
                hashes = hashes.Substring(hashes.IndexOf(';') + 1);
            }
            while (hashes.Contains(';'));

            return listHashes;
        }

        public bool ContainsOldPasswordHash(string hash, int limit)
        {
            var hashes = GetOldPasswordHashes();
            if (hashes.Count == 0) return false;
            // LastIndexOf finds the newest copy of a repeated hash, so its most recent use decides
            // the match. A limit of 0 never matches, and a limit above the count lets any stored
            // entry match.
            int index = hashes.LastIndexOf(hash);
            // Only the newest limit hashes count: with 10 stored and limit 3, only indexes 7 to 9
            // match.
            return index >= 0 && index >= hashes.Count - limit;
        }

        public void AddPasswordHash(string hash)
        {
            var hashes = GetOldPasswordHashes();
            // Drops the oldest entries until there is room, keeping at most MAX_OLD_PASSWORDS
            // including the new one.
            while (hashes.Count >= MAX_OLD_PASSWORDS)
            {
                // Cuts everything up to and including the first ';', which removes the oldest
                // entry. For example, with 10 stored the loop runs once and leaves 9, and the
                // append then brings the total back to 10.
                OldPasswordHashes = OldPasswordHashes.Substring(OldPasswordHashes.IndexOf(';') + 1);
                hashes = GetOldPasswordHashes();
            }

            // When the history is empty and the property is null, C# concatenation treats null as
            // empty, so the result is just "hash;".
            OldPasswordHashes += hash + ";";
        }

        /// <summary>
        /// Not persisted, so it must be set at run time before use.
        /// </summary>
        [NotMapped]
        public int ForbidOldPasswordCount { get; set; }

        /// <summary>
        /// These are expression trees rather than delegates, so a LINQ provider can translate them
        /// into a query filter.
        /// </summary>
        public static Expression<Func<Account, bool>> IsNotRemoved =
             a => a.RemovalTime == null;

        public static Expression<Func<Account, bool>> IsRemoved =
           a => a.RemovalTime != null;

        bool IsExist
        {
            get { return RemovalTime == null; }
        }

        public bool IsAdmin()
        {
            // A removed account is never treated as admin, whatever its roles.
            if (IsExist) return Roles.Any(r => r.IsAdmin());
            return false;
        }

        /// <summary>
        /// Roles and each role's Permissions must be loaded and non-null, because SelectMany throws
        /// on a null source. ToList runs the query at once.
        /// </summary>
        public IEnumerable<RolePermissions> GetPermissions()
        {
            // Duplicate permissions from overlapping roles are collapsed.
            return Roles.SelectMany(r => r.Permissions)
                .Select(p => p.Value).Distinct().ToList();

        }
        public bool IsWindowsUsersBinding() { return WindowsAccounts != null && WindowsAccounts.Count > 0; }

        public bool HasDomainUsers { get { return IsWindowsUsersBinding() && WindowsAccounts != null && WindowsAccounts.Any(p => p.IsDomainUser); } }

        public bool IsWindowsLoginEnable { get; set; }
        public DateTime? LastWindowsLoginTime { get; set; }
        public string LastWindowsLoginComputer { get; set; }
    }
}
