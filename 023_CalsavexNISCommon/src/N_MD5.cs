/*
 * Hashes a password with MD5 using the default text encoding and returns uppercase hex byte pairs
 * joined by hyphens.
 */
using System;
using System.Text;
using System.Security.Cryptography;
namespace Calsavex.NIS.Common
{
	public class N_MD5
	{
		public static string EncodePassword(string originalPassword)
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			md5.Initialize();
			byte[] bytes = Encoding.Default.GetBytes(originalPassword);
			byte[] hash = md5.ComputeHash(bytes);
			return BitConverter.ToString(hash);
		}
	}
}
