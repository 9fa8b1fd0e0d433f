/*
 * Derives PBKDF2 hashes and packs 10 salt bytes plus a 20-byte key into 30 bytes, returned as 40
 * Base64 characters. DCF text hashes use a fixed salt and 1000 iterations with the default
 * algorithm, while HashString uses a caller-supplied salt and 600000 SHA-256 iterations.
 */
using System;
using System.Security.Cryptography;

namespace CalveRix
{
    static class HashProvider
    {
        private static readonly byte[] salt = new byte[10] { (byte)'S', (byte)'A', (byte)'L', (byte)'T', (byte)'_', (byte)'H', (byte)'E', (byte)'R', (byte)'E', (byte)'0' };



        public static string HashDCFFile(string sDcfFile)
        {
            Rfc2898DeriveBytes pbkdf = new Rfc2898DeriveBytes(sDcfFile, salt, 1000);
            byte[] dcfHash = pbkdf.GetBytes(20);
            pbkdf.Dispose();

            byte[] output = new byte[30];
            Array.Copy(salt, 0, output, 0, 10);
            Array.Copy(dcfHash, 0, output, 10, 20);

            return Convert.ToBase64String(output);
        }

        /// <summary>
        /// Because the salt is fixed, the same DCF text always gives the same string, so an ordinal
        /// string comparison is enough.
        /// </summary>
        public static bool CheckDCFFile(string sDcfFile, string hash)
        {
            string newHashed = HashDCFFile(sDcfFile);
            return newHashed == hash;            
         }


        public static string HashString(string plainString, byte[] salt)
        {
            Rfc2898DeriveBytes pbkdf = new Rfc2898DeriveBytes(plainString, salt, 600000, HashAlgorithmName.SHA256);
            byte[] pHash = pbkdf.GetBytes(20);
            pbkdf.Dispose();

            // Only the first 10 salt bytes are stored, so a salt longer than 10 bytes cannot be
            // recovered from the output; a shorter one (8 bytes at least) is followed by zeros.
            byte[] output = new byte[30];
            Array.Copy(salt, 0, output, 0, Math.Min(salt.Length, 10));
            Array.Copy(pHash, 0, output, 10, 20);

            return Convert.ToBase64String(output);

        }
 
    }
}
