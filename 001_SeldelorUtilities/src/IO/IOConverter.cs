using System.IO;
using System.Linq;

namespace Seldelor.Utilities.IO
{
    /// <summary>
    /// Conversions of texts into forms the file system takes.
    /// </summary>
    public static class IOConverter
    {
        /// <summary>
        /// The name with every character a file name may not hold replaced by '_'.
        /// </summary>
        public static string GetSafeFileName(string name)
        {
            if (name == null)
                return null;
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (invalid.Contains(chars[i]))
                    chars[i] = '_';
            return new string(chars);
        }
    }
}
