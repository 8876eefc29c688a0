using System;
using System.Security.Cryptography;
using System.Text;

namespace Quasaren.Common.Crypt
{
    /// <summary>
    /// The form passwords are stored and compared in: the MD5 of the password's bytes as
    /// dash-separated hex ("5F-4D-CC-..."), the same as Calsavex.NIS.Common.N_MD5.
    /// </summary>
    public static class N_MD5
    {
        public static string EncodePassword(string originalPassword)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(originalPassword));
                return BitConverter.ToString(hash);
            }
        }
    }
}
