namespace Quasaren.Common
{
    using Seldelor.Utilities.Serializers;
    using System;
    using System.IO;
    using System.Linq;

    public static class Cloner
    {
        /// <summary>
        /// Check if two objects are identical.<br/>
        /// First uses serialization or binary converter to get then to byte data and  after that compars the arrays.
        /// </summary>
        /// <typeparam name="T">object type, it must be serializebal</typeparam>
        /// <param name="first">first object</param>
        /// <param name="second">second object</param>
        /// <param name="serialization">Default method is binary</param>
        /// <returns>true if identical</returns>
        public static bool Equals<T>(T first, T second, SerializationMethod serialization = SerializationMethod.Binary)
        {
            ClonerGeneric<T> cloner = new ClonerGeneric<T>();
            return cloner.Equals(first, second, serialization);
        }

        /// <summary>
        /// Clone object using serialization
        /// </summary>
        /// <typeparam name="T">object type, it must exsist "SerializableAttribute".</typeparam>
        /// <param name="obj">object to clone</param>
        /// <param name="serialization">Default method is binary</param>
        /// <returns>new cloned object</returns>
        public static T Clone<T>(T obj, SerializationMethod serialization = SerializationMethod.Binary)
        {
            ClonerGeneric<T> cloner = new ClonerGeneric<T>();
            return cloner.Clone(obj, serialization);
        }
    }
    public class ClonerGeneric<T>
    {
        CalviMexSerializer ser = null;

        /// <summary>
        /// Check if two objects are identical.<br/>
        /// First uses serialization or binary converter to get then to byte data and  after that compars the arrays.
        /// </summary>
        /// <param name="first">first object</param>
        /// <param name="second">second object</param>
        /// <param name="serialization">Default method is binary</param>
        /// <returns>true if identical</returns>
        public bool Equals(T first, T second, SerializationMethod serialization = SerializationMethod.Binary)
        {
            // The serializer is reused across calls and rebuilt only when the requested method
            // changes, so one instance of this class is not meant for concurrent use.
            if (ser == null || ser.Method != serialization)
                ser = new CalviMexSerializer(serialization);

            using (MemoryStream ms1 = new MemoryStream())
            using (MemoryStream ms2 = new MemoryStream())
            {
                // A null object leaves its stream empty, so two nulls compare equal. A null and an
                // object that serializes to zero bytes would also compare equal.
                if (first != null)
                    ser.Serialize(ms1, first);

                if (second != null)
                    ser.Serialize(ms2, second);

                // Comparing lengths first avoids copying both arrays when the sizes already
                // differ.
                if (ms1.Length != ms2.Length)
                    return false;

                // Equality is by serialized bytes, not by Equals overrides. Anything the
                // serializer skips or orders differently affects the result.
                return ms1.ToArray().SequenceEqual(ms2.ToArray());
            }
        }
        /// <summary>
        /// Clone object using serialization
        /// </summary>
        /// <param name="obj">object to clone</param>
        /// <param name="serialization">Default method is binary</param>
        /// <returns>new cloned object</returns>
        public T Clone(T obj, SerializationMethod serialization = SerializationMethod.Binary)
        {
            // The check applies to T, not the runtime type of obj, so a serializable base type can
            // still fail on a non-serializable subclass during Serialize.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable:", typeof(T).ToString());
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(obj, null))
            {
                return default(T);
            }

            if (ser == null || ser.Method != serialization)
                ser = new CalviMexSerializer(serialization);

            using (Stream memoryStream = new MemoryStream())
            {
                ser.Serialize(memoryStream, obj);
                // The stream must be rewound before reading back, or Deserialize would start at
                // the end.
                memoryStream.Position = 0;
                T res = ser.Deserialize<T>(memoryStream, false);
                return res;
            }
        }
    }
}
