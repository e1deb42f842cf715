using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Password generator
    /// </summary>
    public static class PasswordGenerator
    {
        #region Constants

        /// <summary>
        /// Maximum number of identical characters at the end of the password
        /// </summary>
        public const int MaximumIdenticalConsecutiveChars = 2;
        /// <summary>
        /// Password length minimum
        /// </summary>
        public const int PasswordLengthMin = 6;
        /// <summary>
        /// Password length maximum
        /// </summary>
        public const int PasswordLengthMax = 127;

        /// <summary>
        /// Windows separators
        /// </summary>
        const string nameSeparators = ",.-_ #\t";

        private const string lowercaseCharacters = "abcdefghijkmnopqrstuvwxyz";
        private const string uppercaseCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string numericCharacters = "0123456789";
        /// <summary>
        /// special chars
        /// https://en.wikipedia.org/wiki/Windows_Anytime_Upgrade
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms706194.aspx
        /// ${} can be used for variable expansion in bash
        /// ^&<>| have special meaning for CMD's arguments parser
        /// ~! have special meanig for sh
        /// () cannot be used in argument list for WinMgmt shutdown on Windows 7 when using args /p /c /f /l
        /// 
        /// keep escaping rules in sync: use appropriate regexp functions for escaping,
        /// </summary>
        /// mind regex special chars: [ ] | \
        /// not all chars #\* are allowed in Window hostnames,
        /// ' is not allowed on Windows
        /// " is not allowed on OSS (and have special meaning on CMD's argument parser)
        /// , is not allowed in argument lists ("Too many arguments")
        private const string specialCharacters = @"!#$%&*@\";
        /// <summary>
        /// Spaces are used only when asked for and do not count toward the rule that one set must
        /// be chosen.
        /// </summary>
        private const string spaceCharacter = " ";

        #endregion

        /// <summary>
        /// Gives up after this many full attempts and returns an empty string.
        /// </summary>
        private const int maxIteration = 100;
        /// <summary>
        /// Password generate
        /// </summary>
        /// <param name="passwordLength">Password length</param>
        /// <param name="includeLowercase">Need lowercase chars</param>
        /// <param name="includeUppercase">Need uppercase chars</param>
        /// <param name="includeNumeric">Need numeric chars</param>
        /// <param name="includeSpecial">Need special chars</param>
        /// <param name="includeSpaces">Need space chars</param>
        /// <param name="samAccountName">Account name windows policy</param>
        /// <param name="displayName">Display name windows policy</param>
        /// <returns></returns>
        public static string GeneratePassword(int passwordLength, bool includeLowercase = true,
            bool includeUppercase = true, bool includeNumeric = true, bool includeSpecial = true,
            bool includeSpaces = false, string samAccountName=null, string displayName=null)
        {
            // The range is 6 to 127 characters inclusive.
            if (passwordLength < PasswordLengthMin || passwordLength > PasswordLengthMax)
            {
                throw new ArgumentException(string.Format(
                    "Password length must be between {0} and {1}.",
                    PasswordLengthMin, PasswordLengthMax));
            }
            if (!includeLowercase && !includeUppercase && !includeNumeric && !includeSpecial)
            {
                throw new ArgumentException("At least one character set must be included without considering the space.");
            }

            string availableCharacters = "";

            if (includeLowercase)
            {
                availableCharacters += lowercaseCharacters;
            }

            if (includeUppercase)
            {
                availableCharacters += uppercaseCharacters;
            }

            if (includeNumeric)
            {
                availableCharacters += numericCharacters;
            }

            if (includeSpecial)
            {
                availableCharacters += specialCharacters;
            }

            if (includeSpaces)
            {
                availableCharacters += spaceCharacter;
            }

            string password;

            int iter = 0;
            // The display name is split on separators, as in the Windows rule that no
            // three-character part of the name may appear.
            string[] windowsDisplayNameTokens = string.IsNullOrEmpty(displayName) ? null :
                displayName.Split(nameSeparators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            do
            {
                password = string.Empty;

                int currentPasswordLength;
                // The length is re-read on each pass because a rejected character is removed
                // again.
                while((currentPasswordLength = password.Length) < passwordLength)
                {
                    string availableCharactersTmp = string.Empty;

                    // Select one of the available characters.
                    if (currentPasswordLength > MaximumIdenticalConsecutiveChars)
                    {
                        bool allCharActivesAreIdentical = true;

                        // The loop runs exactly once, comparing the characters at length-2 and
                        // length-1; for "aab" it compares 'a' with 'b'.
                        for (int i = currentPasswordLength - MaximumIdenticalConsecutiveChars; i >= currentPasswordLength - MaximumIdenticalConsecutiveChars; i--)
                        {
                            if (password[i] != password[i + 1])
                            {
                                allCharActivesAreIdentical = false;

                                break;
                            }
                        }

                        if (allCharActivesAreIdentical)
                        {
                            // If the active char is the same as the previous, do not allow it again
                            int indexOf = availableCharacters.IndexOf(password[password.Length - 1]);

                            if (indexOf >= 0)
                            {
                                availableCharactersTmp = availableCharacters.Remove(indexOf, 1);
                            }
                        }
                    }
                    // An empty pool after removal, as with a one-character pool, falls back to the
                    // full set.
                    if (string.IsNullOrEmpty(availableCharactersTmp))
                    {
                        availableCharactersTmp = availableCharacters;
                    }
                    password += availableCharactersTmp[RandomNumberGenerator.GetInt32(availableCharactersTmp.Length)].ToString();

                    // A character that completes a forbidden name is dropped at once so the loop
                    // picks again.
                    if (!CheckWindowsPolicy(password, samAccountName, windowsDisplayNameTokens))
                    {
                        password = password.Remove(password.Length - 1);
                    }
                }

                // Counts whole passwords that fail the set checks, not single characters.
                if (++iter > maxIteration)
                {
                    return string.Empty;
                }
            } while (!PasswordIsValid(password, includeLowercase, includeUppercase, includeNumeric, includeSpecial, includeSpaces, samAccountName, windowsDisplayNameTokens));

            return password;
        }

       /// <summary>
       /// Public form that takes the raw display name and splits it the same way GeneratePassword
       /// does.
       /// </summary>
       public static bool PasswordIsValid(string password, bool includeLowercase, bool includeUppercase,
            bool includeNumeric, bool includeSpecial, bool includeSpaces, string samAccountName,
            string displayName)
       {
            string[] windowDisplayNameTokens = string.IsNullOrEmpty(displayName) ? null:
                displayName.Split(nameSeparators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            return PasswordIsValid(password, includeLowercase, includeUppercase,
                includeNumeric, includeSpecial, includeSpaces, samAccountName,
                windowDisplayNameTokens);
       }
        private static bool PasswordIsValid(string password, bool includeLowercase, bool includeUppercase,
            bool includeNumeric, bool includeSpecial, bool includeSpaces, string samAccountName,
            string [] displayNameTokens)
        {
            // Each check passes when its set is not required; otherwise at least one character of
            // that set must appear.
            bool lower = (!includeLowercase || (includeLowercase && Regex.IsMatch(password, regexLowercase)));
            bool upper = (!includeUppercase || (includeUppercase && Regex.IsMatch(password, regexUppercase)));
            bool digit = (!includeNumeric || (includeNumeric && Regex.IsMatch(password, regexNumeric)));
            bool special = (!includeSpecial || (includeSpecial && Regex.IsMatch(password, regexSpecial)));
            bool space = (!includeSpaces || (includeSpaces && Regex.IsMatch(password, regexSpace)));

            bool winPolicy = CheckWindowsPolicy(password, samAccountName, displayNameTokens);

            return lower && upper && digit && special && space && winPolicy;
        }
        /// <summary>
        /// Check password by windows policy
        /// </summary>
        private static bool CheckWindowsPolicy(string password, string samAccountName, string[] displayNameTokens)
        {
            bool acctNameIsOk = true;
            bool displayNameIsOk = true;
            // Account names of two characters or fewer are not checked, as in the Windows rule.
            if (!string.IsNullOrEmpty(samAccountName) && samAccountName.Length > 2)
            {
            // The match ignores case, so "Admin" also rejects "xxADMINxx".
            acctNameIsOk = password.IndexOf(samAccountName, StringComparison.OrdinalIgnoreCase) < 0;
            }

            if (displayNameTokens != null)
            {
                foreach (var s in displayNameTokens)
                {
                    // Tokens shorter than three characters are ignored.
                    if (s.Length >= 3 && password.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        displayNameIsOk = false;
                        break;
                    }
                }
            }
            return acctNameIsOk && displayNameIsOk;
        }

        #region private

        static string regexLowercase = string.Concat("[", lowercaseCharacters, "]");
        static string regexUppercase = string.Concat("[", uppercaseCharacters, "]");
        static string regexNumeric = string.Concat("[", numericCharacters, "]");
        /// <summary>
        /// The backslash is doubled so it stays literal inside the character class.
        /// </summary>
        static string regexSpecial = string.Concat("[", specialCharacters.Replace("\\", "\\\\"), "]");
        static string regexSpace = string.Concat("([", spaceCharacter, "])+");
        #endregion
    }
}
