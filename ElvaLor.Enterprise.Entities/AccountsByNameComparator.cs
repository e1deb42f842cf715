/*
 * Treats two accounts as equal when they are the same reference, or both are non-null with equal
 * names, and hashes by name.
 */
using System.Collections.Generic;
namespace ElvaLor.Enterprise.Entities
{
    public class AccountsByNameComparator : IEqualityComparer<Account>
    {
        public bool Equals(Account x, Account y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && x.Name == y.Name);
        }

        public int GetHashCode(Account obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
