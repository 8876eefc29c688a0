/*
 * Makes deep copies by serializing an object to memory and reading it back, through either XML
 * serialization or binary formatting, and adds list resizing helpers. Both clone methods log any
 * failure and return the type's default, which is null for reference types. CloneDevices copies a
 * device list with the binary path and splits the work across threads for lists over 1000 items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    public static class Cloner
    {
        /// <summary>
        /// XmlSerializer only round-trips public read/write members, so anything else comes back at
        /// its constructor default.
        /// </summary>
        public static T CloneObject<T>(this T objClone) where T : new()
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    var objSer = new XmlSerializer(typeof(T));
                    objSer.Serialize(memoryStream, objClone);
                    memoryStream.Position = 0;
                    return (T)objSer.Deserialize(memoryStream);
                }
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile($"Static tools - Cloner - Clone Object {e.ToString()}");
                return default(T);
            }
        }

        /// <summary>
        /// BinaryFormatter copies fields, public or private, and needs every type in the object
        /// graph to be marked [Serializable].
        /// </summary>
        public static T CloneBinary<T>(T objClone) where T : new()
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(memoryStream, objClone);
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    return (T)binaryFormatter.Deserialize(memoryStream);
                }
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("CloneBinary " + e.ToString());
                return default(T);
            }
        }

        /// <summary>
        /// Trims the list to sz or pads it with c. For example, with Count 3, sz 5 appends c twice
        /// and sz 1 removes items 1 and 2. For reference types every padded slot holds the same c
        /// instance.
        /// </summary>
        public static void Resize<T>(this List<T> list, int sz, T c)
        {
            int cur = list.Count;
            if (sz < cur)
            {
                list.RemoveRange(sz, cur - sz);
            }
            else if (sz > cur)
            {
                if (sz > list.Capacity)
                {
                    list.Capacity = sz;
                }

                list.AddRange(Enumerable.Repeat(c, sz - cur));
            }
        }

        /// <summary>
        /// A single new T() is created and shared by every added slot.
        /// </summary>
        public static void Resize<T>(this List<T> list, int sz) 
            where T : new()
        {
            Resize(list, sz, new T());
        }

        /// <summary>
        /// clones the given object using in parallel the subject objcts (incase of large enough list)
        /// </summary>
        /// <param name="devices"></param>
        /// <returns></returns>
        public static List<AppObject> CloneDevices(List<AppObject> devices)
        {
            object resultLock = new object();
            List<AppObject> result = new List<AppObject>();

            if (devices.Count > 1000)
            {
                // Each worker fills its own list and merges it under resultLock, so the result
                // order need not match the input order.
                Parallel.ForEach(devices,
                    () => { return new List<AppObject>(); },
                    (item, loop, subResult) =>
                    {
                        subResult.Add(CloneBinary(item));
                        return subResult;
                    },
                    (finalResult) =>
                    {
                        lock (resultLock)
                        {
                            result.AddRange(finalResult);
                        }
                    }
                );
            }
            else
            {
                // Smaller lists are cloned as a whole list in one serialization pass.
                result.AddRange(CloneBinary(devices));
            }

            return result;
        }
    }
}
