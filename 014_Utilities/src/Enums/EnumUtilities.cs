/*
 * Converts a byte to enum T only when T is an enum with that value defined;
 * GetEnumFromByte<LoginResult>(8) gives Ok, while 10 throws ArgumentException.
 */
using System;
namespace Utilities.Enums
{
    public class EnumUtilities
    {
        public static T GetEnumFromByte<T>(byte value) where T : struct, IConvertible
        {
            if (typeof(T).IsEnum && Enum.IsDefined(typeof(T), Enum.ToObject(typeof(T), value)))
                return (T)Enum.ToObject(typeof(T), value);
            throw new ArgumentException("T must be an enumerated type in defined range");
        }
    }
}
