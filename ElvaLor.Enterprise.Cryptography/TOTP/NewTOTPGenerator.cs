using System;
using System.Security.Cryptography;
using System.Text;

namespace ElvaLor.Enterprise.Cryptography.TOTP
{
    /// <summary>
    /// RFC 6238 generator (HMAC-SHA1); the key is a Base32 string, timeInterval the step length in
    /// seconds.
    /// </summary>
    public class NewTOTPGenerator : ITOTPGenerator
    {
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>
        /// Number of digits of a code.
        /// </summary>
        protected virtual int Digits => 6;

        public string GenerateTOTPKey()
        {
            byte[] key = RandomNumberGenerator.GetBytes(20);
            var sb = new StringBuilder();
            for (int bit = 0; bit < key.Length * 8; bit += 5)
            {
                int index = 0;
                for (int b = bit; b < bit + 5; b++)
                    index = (index << 1) | (b < key.Length * 8 ? (key[b / 8] >> (7 - b % 8)) & 1 : 0);
                sb.Append(Base32Alphabet[index]);
            }
            return sb.ToString();
        }

        public TOTP GenerateTOTP(string otpKey, int timeInterval)
        {
            return GenerateTOTP(otpKey, timeInterval, DateTime.UtcNow);
        }

        public TOTP GenerateTOTP(string otpKey, int timeInterval, DateTime utcTime)
        {
            if (timeInterval <= 0)
                throw new ArgumentOutOfRangeException(nameof(timeInterval));

            long step = new DateTimeOffset(utcTime, TimeSpan.Zero).ToUnixTimeSeconds() / timeInterval;
            byte[] counter = BitConverter.GetBytes(step);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(counter);

            byte[] hash;
            using (var hmac = new HMACSHA1(DecodeBase32(otpKey)))
                hash = hmac.ComputeHash(counter);

            // dynamic truncation
            int offset = hash[hash.Length - 1] & 0x0F;
            int binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            int code = binary % (int)Math.Pow(10, Digits);

            return new TOTP
            {
                Code = code.ToString().PadLeft(Digits, '0'),
                ValidTo = DateTimeOffset.FromUnixTimeSeconds((step + 1) * timeInterval).UtcDateTime
            };
        }

        private static byte[] DecodeBase32(string key)
        {
            string text = key.Trim().TrimEnd('=').Replace(" ", string.Empty).ToUpperInvariant();
            var result = new byte[text.Length * 5 / 8];
            int buffer = 0, bits = 0, n = 0;
            foreach (char c in text)
            {
                int value = Base32Alphabet.IndexOf(c);
                if (value < 0)
                    throw new FormatException("Invalid Base32 character in the key");
                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    result[n++] = (byte)(buffer >> bits);
                }
            }
            return result;
        }
    }
}
