/*
 * Wraps a license day count held as text, which may be a number or one of two status words, and
 * gives it ordering and equality. Implicit conversions let it pass to and from string. CompareTo
 * maps each text to an integer rank and the relational operators build on it, while Equals, == and
 * GetHashCode work on the raw text.
 */
using System;
using NLog;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// License day. Numeric and not.
    /// </summary>
    public class LicenseDays : IComparable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static implicit operator string(LicenseDays days)
        {
            return days.Value;
        }

        public static implicit operator LicenseDays(string days)
        {
            return new LicenseDays { Value = days };
        }

        public string Value { get; set; }

        public int CompareTo(object obj)
        {
            // A null or non-LicenseDays argument logs a warning and counts as equal (0) instead of
            // throwing.
            if (!(obj is LicenseDays val2))
            {
                Logger.Warn($"Impossible to compare LicenseDays, object is null");
                return 0;
            }

            // Ranks by the mapped integer, so "LICENSE_EXPIRED" (-2) sorts before
            // "LICENSE_NO_INFO" (-1), which sorts before "0" and "30".
            return (StringDayToInt(this.Value)).CompareTo(StringDayToInt(val2.Value));
        }

        /// <summary>
        /// Status words get negative ranks below any nonnegative count; text that fails to parse,
        /// including null, ranks 0, the same as "0".
        /// </summary>
        private int StringDayToInt(string day)
        {
            switch (day)
            {
                case "LICENSE_EXPIRED": return -2;
                case "LICENSE_NO_INFO": return -1;
                default:
                    {
                        try
                        {
                            return int.Parse(day);
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn(ex, $"Impossible to convert day from string to int. Wrong format.");
                            return 0;
                        }
                    }
            }
        }

        public override bool Equals(object obj)
        {
            // Compares raw text, not rank, so "7" and "07" are equal under CompareTo yet not under
            // Equals.
            return obj is LicenseDays val2 && this.Value == val2.Value;
        }

        public override string ToString()
        {
            return Value;
        }

        public override int GetHashCode()
        {
            // A null Value hashes like an empty string, so two null-valued instances, which Equals
            // treats as equal, share a hash.
            return (Value ?? string.Empty).GetHashCode();
        }

        public static bool operator ==(LicenseDays val1, LicenseDays val2)
        {
            // Casting to object avoids recursing into this operator; two nulls are equal, one null
            // is not.
            if ((object)val1 == null)
                return (object)val2 == null;

            return val1.Equals(val2);
        }

        public static bool operator !=(LicenseDays val1, LicenseDays val2)
        {
            return !(val1 == val2);
        }

        public static bool operator <(LicenseDays val1, LicenseDays val2)
        {
            return (val1.CompareTo(val2) < 0);
        }

        public static bool operator >(LicenseDays val1, LicenseDays val2)
        {
            return (val1.CompareTo(val2) > 0);
        }

        public static bool operator >=(LicenseDays val1, LicenseDays val2)
        {
            return (val1.CompareTo(val2) > 0) || (val1 == val2);
        }

        public static bool operator <=(LicenseDays val1, LicenseDays val2)
        {
            return (val1.CompareTo(val2) < 0) || (val1 == val2);
        }
    }
}
