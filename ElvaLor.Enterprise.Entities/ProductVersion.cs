/*
 * Wraps a product version string such as "6.1" and orders it by parsing both sides into
 * System.Version, giving 0 whenever parsing fails. Equality, == and GetHashCode use the raw text,
 * and the relational operators build on CompareTo.
 */
using System;
using NLog;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// License product version.
    /// Like 6.1
    /// </summary>
    public class ProductVersion : IComparable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static implicit operator string(ProductVersion ver)
        {
            return ver.Value;
        }

        public static implicit operator ProductVersion(string ver)
        {
            return new ProductVersion() { Value = ver };
        }

        public string Value { get; set; }

        public int CompareTo(object obj)
        {
            var res = 0;

            // A null or non-ProductVersion argument logs a warning and counts as equal.
            if (!(obj is ProductVersion val2))
            {
                Logger.Warn($"Impossible to compare ProductVersions, object is null");
                return res;
            }

            try
            {
                // Version needs two to four numeric parts, so "6", null or "6.x" throws and leaves
                // res at 0. "6.1" against "6.10" compares minor 1 to 10 and is less, and "6.1" is
                // less than "6.1.0" because a missing build part counts below zero.
                var sys_ver1 = new Version(this.Value);
                var sys_ver2 = new Version(val2.Value);

                res = sys_ver1.CompareTo(sys_ver2);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"Impossible to convert version from string to Version. Wrong format.");
            }

            return res;
        }

        public override bool Equals(object obj)
        {
            // This is a text comparison, so "6.1" and "6.1.0" are not equal.
            return obj is ProductVersion val2 && this.Value == val2.Value;
        }

        public override string ToString()
        {
            return Value;
        }

        public override int GetHashCode()
        {
            return (Value ?? string.Empty).GetHashCode();
        }

        public static bool operator ==(ProductVersion val1, ProductVersion val2)
        {
            // The object casts avoid recursing into this operator.
            if ((object)val1 == null)
                return (object)val2 == null;

            return val1.Equals(val2);
        }

        public static bool operator !=(ProductVersion val1, ProductVersion val2)
        {
            return !(val1 == val2);
        }

        public static bool operator <(ProductVersion val1, ProductVersion val2)
        {
            return (val1.CompareTo(val2) < 0);
        }

        public static bool operator >(ProductVersion val1, ProductVersion val2)
        {
            return (val1.CompareTo(val2) > 0);
        }

        public static bool operator >=(ProductVersion val1, ProductVersion val2)
        {
            return (val1.CompareTo(val2) > 0) || (val1 == val2);
        }

        public static bool operator <=(ProductVersion val1, ProductVersion val2)
        {
            return (val1.CompareTo(val2) < 0) || (val1 == val2);
        }
    }
}
