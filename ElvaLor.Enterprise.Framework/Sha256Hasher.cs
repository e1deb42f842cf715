/*
 * Hashes strings, Guids and byte ranges with SHA-256 into 64-character lowercase hex, and checks
 * passwords for allowed characters and strength. All hashing goes through one shared instance,
 * locked during each call because a single hash instance isn't built for concurrent use.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace ElvaLor.Enterprise.Framework
{
    public class Sha256Hasher
    {
        private static readonly SHA256CryptoServiceProvider Sha256 = new SHA256CryptoServiceProvider();

        private static string Compute(byte[] data)
        {
            lock (Sha256)
                return BitConverter.ToString(Sha256.ComputeHash(data)).Replace("-", string.Empty).ToLower();
        }

        public string Hash(string password)
        {
            // Strings are hashed as UTF-16 bytes, so the result differs from hashing the same text
            // as UTF-8.
            return Compute(Encoding.Unicode.GetBytes(password));
        }

        public static string GetSaltyPasswordHash(string password)
        {
            return (new Sha256Hasher()).Hash(password + "PASSWORD_SALT_PLACEHOLDER");
        }

        public static string GetTokenHash(string password, string nameWithoutIndex)
        {
            // Order matters: password, then name, then the constant.
            return (new Sha256Hasher()).Hash(password + nameWithoutIndex + "TOKEN_SALT_PLACEHOLDER");
        }

        public string Hash(Guid guid)
        {
            return Compute(guid.ToByteArray());
        }

        public bool IsValidCharacters(string password)
        {
            // pswd consists of valid chars
            if (Encoding.UTF8.GetByteCount(password) != password.Length)
            {
                return false;
            }
            // pswd doesn't consists of #0-31 and #127 chars
            if (password.Any(char.IsControl))
            {
                return false;
            }
            return true;
        }

        public static bool IsPasswordStrongEnough(string password)
        {
            // must contain digit
            if (!password.Any(char.IsNumber))
                return false;
            // uppercase and lowercase latin symbols 
            if (!Regex.IsMatch(password, "^(?=.*[a-z])(?=.*[A-Z]).+$", RegexOptions.ECMAScript))
                return false;
            // special symbols
            if (!password.Any((char p) => (!(char.IsNumber(p) || char.IsLetter(p)))))
                return false;

            return true;
        }
        
        public String Hash(byte[] buffer)
        {
            return Compute(buffer);
        }

        public String Hash(byte[] buffer, int offset, int count)
        {
            lock (Sha256)
            {
                return BitConverter.ToString(Sha256.ComputeHash(buffer, offset, count)).Replace("-", string.Empty).ToLower();
            }
        }
    }
}
