/*
 * Records one encoded password with its revoke date; the parameterless constructor lets the
 * serializer create instances.
 */
namespace Calsavex.NIS.Common
{
    using System;

    [Serializable]
    public class PasswordEntry
    {
        public PasswordEntry()
        {
        }

        public PasswordEntry(string encodedPassword, DateTime revokeDate)
        {
            this.EncodedPassword = encodedPassword;
            this.RevokeDate = revokeDate;
        }

        public string EncodedPassword { get; set; }
        public DateTime RevokeDate { get; set; }
    }
}
