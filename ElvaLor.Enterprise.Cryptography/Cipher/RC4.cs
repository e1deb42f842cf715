using System.Text;

namespace ElvaLor.Enterprise.Cryptography.Cipher
{
    /// <summary>
    /// RC4 stream cipher with the key the agents share with the server; crypting the result again
    /// gives the input back.
    /// </summary>
    public class RC4
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("ElvaLor.Enterprise.ClientSettings");

        private readonly byte[] key;

        public RC4() : this(Key)
        {
        }

        public RC4(byte[] key)
        {
            this.key = key;
        }

        public byte[] Crypt(byte[] data)
        {
            // key-scheduling algorithm
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++)
                s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                (s[i], s[j]) = (s[j], s[i]);
            }

            // pseudo-random generation, xored with the data
            byte[] result = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                (s[i], s[j]) = (s[j], s[i]);
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }
    }
}
