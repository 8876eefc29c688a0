/*
 * Holds the second-by-second index of one recorded minute. This index is a 60-slot array of second
 * frames, each with a record state, plus the minute's timestamp. The state flags are computed on
 * every read by OR-ing the record states of the filled slots, so the Is... properties come from
 * the seconds and store nothing. FromBinary rebuilds a frame from stored bytes. It first tries
 * BinaryFormatter, limited by a nested binder, and falls back to XML deserialization when that
 * throws. The IDataItem members that describe a media payload return fixed zeros or false.
 */
using Quasaren.Common;
using Quasaren.Common.Base.FileSystem;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.NBuffer;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Quasaren.FileSystem.Recorder
{
    [Serializable]
    public class MinInfoFrame : IDataItem, IMinInfoFrame
    {
        /// <summary>
        /// One slot per second of the minute, indexed 0 to 59. A second with nothing recorded stays
        /// null.
        /// </summary>
        SecInfoFrame[] seconds;

        bool isRec;
        /// <summary>
        /// time of create object
        /// </summary>
        DateTime timestamp = DateTime.Now;


        public MinInfoFrame()
        {
            // Fixed at 60 entries, because callers index slots 0 through 59 directly.
            seconds = new SecInfoFrame[60];
        }


        public MinInfoFrame(DateTime time) : this()
        {
            timestamp = time;
        }

        
        [XmlIgnore]
        public ISecInfoFrame[] Seconds
        {
            get
            {
                return seconds;
            }
            set
            {
                // An array already typed as SecInfoFrame[] is stored as it is. Any other array is
                // copied element by element, and elements that are not SecInfoFrame become null
                // slots. A null value stays null.
                seconds = value as SecInfoFrame[] ?? (value == null ? null : Array.ConvertAll<ISecInfoFrame, SecInfoFrame>(value, s => s as SecInfoFrame));
            }
        }
        public DefaultStates GetStates
        {
            get
            {
                // Starts from None, so a null array or all-empty slots give None. For example, one
                // second with RECInAlarm and another with RECInMotion give both flags set.
                DefaultStates retval = DefaultStates.None;
                if (seconds != null)
                {
                    foreach (var sec in seconds)
                    {
                        if (sec != null) retval |= sec.RecordState;
                    }
                }
                return retval;
            }

        }
        /// <summary>
        /// clean up all passed second
        /// </summary>
        public void Clean()
        {
            // Needs a non-null seconds array. Each filled slot is cleared through its own Clear
            // call, and empty slots are skipped.
            for (int i = 0; i < seconds.Length; i++)
            {
                if (seconds[i] != null) seconds[i].Clear();
            }
        }
        #region Conversion
        public static MinInfoFrame FromBinary(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            try
            {
                BinaryFormatter deserializer = new BinaryFormatter();
                // The binder decides which types the formatter may create. A rejected type throws
                // inside Deserialize and lands in the catch below.
                deserializer.Binder = new MinInfoFrameBinder();
                Object obj = deserializer.Deserialize(ms);
                // A deserialized object of any other type skips the XML attempt and ends in return
                // null.
                if (obj is MinInfoFrame)
                {
                    return obj as MinInfoFrame;
                }
            }
            catch (Exception ex)
            {   //old version read binary           
                var draw = new XmlSerializer(typeof(MinInfoFrame));
                // The binary attempt has already moved the stream, so it is rewound before the XML
                // read. If the XML read also fails, the exception reaches the caller.
                ms.Position = 0;
                return draw.Deserialize(ms) as MinInfoFrame;
            }
            return null;
        }

        /// <summary>
        /// restricts binary deserialization to the types of the recorder data
        /// </summary>
        private sealed class MinInfoFrameBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Resolves the type by assembly-qualified name without throwing. A type that can't
                // be resolved, or that IsAllowed rejects, raises SerializationException.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type. Generic types must come from
                // System.Collections.Generic, with every type argument allowed too. For example,
                // List<int> passes, and so does Dictionary<string, Guid>.
                if (type.IsArray) return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    if (type.Namespace != "System.Collections.Generic") return false;
                    foreach (Type arg in type.GetGenericArguments())
                        if (!IsAllowed(arg)) return false;
                    return true;
                }
                if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                    return true;
                // Any other type passes only when its namespace starts with "Quasaren.".
                return type.Namespace != null && type.Namespace.StartsWith("Quasaren.");
            }
        }
        #endregion
        #region IDataItem
        public int BuffSize { get { return 0; } }
        public bool IsFullFrame { get { return false; } }
        public bool IsVideoFrame { get { return false; } }
        public bool IsMotionDetectedFrame { get { return false; } }
        public bool IsPcmFrame { get { return false; } }
        public int Size { get { return 0; } set { } }
        public int NrFrame { get { return 0; } set { } }
        public long Stamp { get { return 0; } set { } }
        public DateTime DataTimeStamp { get { return timestamp; } set { timestamp = value; } }
        public byte[] Buff { get { throw new NotImplementedException(); } }
        #endregion

        public bool IsControlFrame => false;

        public bool IsRec { get => isRec; set => isRec = value; }
        /// <summary>
        /// Each of these flags rescans all 60 slots through GetStates, and the setters discard
        /// their value.
        /// </summary>
        public bool IsInMotion { get => (GetStates & (DefaultStates.IsInstantInMotion | DefaultStates.RECInMotion)) > 0 ? true : false; set { } }
        public bool IsInThermalDetection { get => (GetStates & DefaultStates.IsInThermalDetection) > 0 ? true : false; set { } }
        public bool IsInAnalyticDetection { get => (GetStates & DefaultStates.IsInAnalyticDetection) > 0 ? true : false; set { } }
        public bool IsInComunicate { get => (GetStates & DefaultStates.RECInAudio) > 0 ? true : false; set { } }
        public bool IsInAlarm { get => (GetStates & (DefaultStates.RECInAlarm | DefaultStates.RECInBinaryInput | DefaultStates.RECInCustomAlarm)) > 0 ? true : false; set { } }
        public bool IsInPanic { get => (GetStates & DefaultStates.RECInPanic) > 0 ? true : false; set { } }

        public uint FrameId => 0;
        /// <summary>
        /// Unlike Seconds, this hands back the concrete array with no conversion. It is the public
        /// read/write property XmlSerializer sees, because Seconds is marked XmlIgnore.
        /// </summary>
        public SecInfoFrame[] SecondsTable { get => seconds; set => seconds = value; }
        public bool IsVirtualKeyFrame { get; }
    }
}
