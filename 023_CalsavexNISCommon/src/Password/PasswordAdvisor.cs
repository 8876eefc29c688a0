using System.Linq;

namespace Calsavex.NIS.Common.Password
{
    /// <summary>
    /// Rates a password on the client's six-step scale (Empty, VeryBad, Bad, Weak, Good, Strong):
    /// one point each for 8 or more characters, 12 or more, a digit, both lower and upper case,
    /// and a sign that is neither a letter nor a digit.
    /// </summary>
    public static class PasswordAdvisor
    {
        public static PasswordScore CheckStrength(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return PasswordScore.Empty;
            }
            int points = 0;
            if (password.Length >= 8)
            {
                points++;
            }
            if (password.Length >= 12)
            {
                points++;
            }
            if (password.Any(char.IsDigit))
            {
                points++;
            }
            if (password.Any(char.IsLower) && password.Any(char.IsUpper))
            {
                points++;
            }
            if (password.Any(c => !char.IsLetterOrDigit(c)))
            {
                points++;
            }
            switch (points)
            {
                case 0:
                case 1:
                    return PasswordScore.VeryBad;
                case 2:
                    return PasswordScore.Bad;
                case 3:
                    return PasswordScore.Weak;
                case 4:
                    return PasswordScore.Good;
                default:
                    return PasswordScore.Strong;
            }
        }
    }
}
