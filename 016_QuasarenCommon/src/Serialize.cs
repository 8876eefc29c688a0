using System;
using System.Runtime.InteropServices;

namespace Quasaren.Common
{
    /// <summary>
    /// Copies plain values and structures to and from their in-memory bytes (as the marshaller
    /// lays them out), for fixed binary records in files and frames.
    /// </summary>
    public static class Serialize
    {
        public static byte[] RawSerialize(object value)
        {
            int size = Marshal.SizeOf(value);
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }

        public static byte[] StructureToByteArray(object value)
        {
            return RawSerialize(value);
        }

        /// <summary>
        /// The value of type t at the start of bytes, or null when bytes are too short for it.
        /// </summary>
        public static object BytesToType(byte[] bytes, Type t)
        {
            int size = Marshal.SizeOf(t);
            if (bytes == null || bytes.Length < size)
                return null;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, 0, buffer, size);
                return Marshal.PtrToStructure(buffer, t);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Reads obj, a boxed structure, back from bytes; with exactSize the bytes must be just as
        /// long as the structure. obj is left as it was when the bytes do not fit.
        /// </summary>
        public static bool ByteArrayToStructure(byte[] bytes, ref object obj, bool exactSize)
        {
            int size = Marshal.SizeOf(obj);
            if (bytes == null || bytes.Length < size || (exactSize && bytes.Length != size))
                return false;
            obj = BytesToType(bytes, obj.GetType());
            return true;
        }
    }

    /// <summary>
    /// The serializer the network and playback sessions use; it is the Serializer of
    /// Seldelor.Utilities under the name those sessions know it by.
    /// </summary>
    public class CalviMexSerializer : Seldelor.Utilities.Serializers.Serializer
    {
        public CalviMexSerializer(Seldelor.Utilities.Serializers.SerializationMethod method)
            : base(method)
        {
        }
    }
}
