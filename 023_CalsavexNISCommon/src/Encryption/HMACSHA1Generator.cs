using System.Security.Cryptography;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// Derives key bytes from a password with PBKDF2 (HMAC-SHA1).
    /// </summary>
    public static class HMACSHA1Generator
    {
        // Placeholder salt of this copy: both ends of a connection use the same one.
        private static readonly byte[] s_salt = new byte[16];
        private const int Iterations = 1000;

        public static byte[] HashPassword(string password, int length)
        {
            using (var derive = new Rfc2898DeriveBytes(password ?? string.Empty, s_salt, Iterations))
            {
                return derive.GetBytes(length);
            }
        }
    }
}
