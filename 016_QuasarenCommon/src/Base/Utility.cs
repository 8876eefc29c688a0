/*
 * Collects shared helpers. QuasarenObjectEnum lists an object's child QuasarenObject values by
 * reflection. NSerializer prefixes each payload with a one-byte format tag. DragBox parks an
 * object in a static dictionary keyed by a Guid, and SerialPortConfig holds port settings. The
 * NSerializer writers emit the tag first, and the readers use it to choose BinaryFormatter,
 * SoapFormatter or a raw byte copy. So ObjectToByteArray pairs with ByteArrayToObject, and
 * ObjectToStream pairs with StreamToObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using Quasaren.Common.Static;
using Quasaren.Common.Enums;
using System.IO.Ports;
using System.Drawing.Design;
using Quasaren.Common.CtrlsProperty;
using System.ComponentModel;
namespace Quasaren.Common.Base
{
    /// <summary>
    /// Builds the full list of children once, in the constructor, and then steps over that
    /// snapshot; later changes to the object's fields are not seen, and Reset only rewinds the
    /// position.
    /// </summary>
    public class QuasarenObjectEnum : IEnumerator
    {
        QuasarenObject obj = null;
        List<QuasarenObject> lst = new List<QuasarenObject>();
        int position = -1;

        public QuasarenObjectEnum(QuasarenObject o)
		{
			obj = o;                                      
			Type tp = o.GetType();
			// Only non-public instance fields of the runtime type are read; public fields are not
			// looked at.
			FieldInfo[] fieldList = tp.GetFields(
                BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (FieldInfo field in fieldList)
            {
                // Fields named parent and baseObject are skipped by name, so renaming either
                // changes what gets listed.
                if (field.Name != "parent")
                {
                    if (field.Name != "baseObject")
                    {
                        // A field holding a QuasarenObject is added directly; a null value fails
                        // both tests and is skipped.
                        Object child = field.GetValue(o);
                        if (child is QuasarenObject)
                        {
                            lst.Add((QuasarenObject)child);
                        }
						else if (field.FieldType.IsGenericType)
						{
                            //child is List<>; means IEnumerable<objectOf(List<>))
                            IEnumerable list = child as IEnumerable;
                            // Only elements that are QuasarenObject are kept; other elements, and
                            // generic fields whose value is null or not enumerable, add nothing.
                            if (list != null)
                            {
                                foreach (object obj in list)
                                {
                                    if (obj is QuasarenObject)
                                        lst.Add((QuasarenObject)obj);
                                }
                            }
                        }
                    }
                }
            }
        }

        virtual public object Current
        {
            get
            {
                // Before the first MoveNext the position is -1 and after the end it equals the
                // count, so the list throws, and the getter turns that into the
                // InvalidOperationException the IEnumerator contract expects.
                try
                {
                    return lst[position];
                }
                catch (ArgumentOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        virtual public bool MoveNext()
        {
            position = position + 1;
            return (position < lst.Count);
        }

        virtual public void Reset()
        {
            position = -1;
        }
    }

    [System.Serializable]
    public class NSerializer
    {
        // Convert Object to Byte using SOAP format
        static public byte[] ObjectToByteArray(
            ECmdSerializationType serializationType,
            object obj)
        {
            // Output layout is one tag byte from ECmdSerializationType followed by the payload;
            // for ArrayByte with {7, 8} the result is {tag, 7, 8}.
            MemoryStream stream = new MemoryStream();
			IFormatter  formatter = null;
            switch (serializationType)
            {
                case ECmdSerializationType.SerializedBinary:
					stream.WriteByte((byte)ECmdSerializationType.SerializedBinary);
                    formatter = new BinaryFormatter();
                    break;
                case ECmdSerializationType.SerializedSOAP:
					stream.WriteByte((byte)ECmdSerializationType.SerializedSOAP);
                    formatter = new SoapFormatter();
                    break;
                case ECmdSerializationType.ArrayByte:
                    stream.WriteByte((byte)ECmdSerializationType.ArrayByte);
                    // obj must be a byte[] here; for anything else buffer is null and
                    // buffer.Length throws before the try block.
                    byte[] buffer = obj as byte[];
                    stream.Write(buffer, 0, buffer.Length);
                    break;
                default:
                    return null;
            }

			try
			{
				// ArrayByte leaves formatter null, because its bytes are already in the stream.
				if(formatter != null)
					formatter.Serialize(stream, obj);
				return stream.ToArray();
			}
			catch (SerializationException ex)
			{
				// Only SerializationException is caught, showing its message and returning null;
				// other exceptions reach the caller, and the stream is closed either way.
				Messager.MsgShow(ex.Message, MessageType.Error);
				return null;
			}
			finally
			{
				stream.Close();
			}
        }

        
        // Convert Byte to Object using SOAP format
        static public object ByteArrayToObject(byte[] buffer, int index)
        {
            // index is the position of the tag byte, and the payload runs from the next byte to
            // the end of buffer; an index at or past the end returns null.
            if (!(index < buffer.Length))
                return null;
            MemoryStream stream = new MemoryStream(
                buffer, index + 1, buffer.Length - (index + 1));
            IFormatter formatter;
            ECmdSerializationType Type = (ECmdSerializationType)buffer[index];
            switch (Type)
            {
                case ECmdSerializationType.SerializedBinary:
					formatter = new BinaryFormatter();
                    break;
                case ECmdSerializationType.SerializedSOAP:
					formatter = new SoapFormatter();
                    break;
                case ECmdSerializationType.ArrayByte:
                    // MemoryStream.ToArray ignores the position and returns the whole window given
                    // to the constructor, which is every byte after the tag.
                    stream.Seek(1, SeekOrigin.Begin);
                    return stream.ToArray();
                default:
                    return null;
            }
            // Any deserialization failure returns null, while the writer catches only
            // SerializationException.
            try
            {
                return formatter.Deserialize(stream);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Appends the tag and payload at the stream's current position and leaves the stream open
        /// for the caller. The return value counts the payload bytes after the tag, which is the
        /// length StreamToObject expects once the stream is moved back to the tag.
        /// </summary>
        static public int ObjectToStream(
            ECmdSerializationType serializationType,
            object obj,
            ref MemoryStream stream)
        {
            MemoryStream st = stream;
            IFormatter formatter = null;
            int length = 0;
            switch (serializationType)
            {
                case ECmdSerializationType.SerializedBinary:
                    st.WriteByte((byte)ECmdSerializationType.SerializedBinary);
                    formatter = new BinaryFormatter();
                    length = 1;
                    break;
                case ECmdSerializationType.SerializedSOAP:
                    st.WriteByte((byte)ECmdSerializationType.SerializedSOAP);
                    formatter = new SoapFormatter();
                    break;
                case ECmdSerializationType.ArrayByte:
                    st.WriteByte((byte)ECmdSerializationType.ArrayByte);
                    byte[] buffer = obj as byte[];
                    st.Write(buffer, 0, buffer.Length);
                    length = buffer.Length;
                    break;
                default:
                    return 0;
            }

            try
            {
                // Recording the position before serializing lets the payload size be taken as a
                // difference that leaves out the tag already written.
                long prevPos = st.Position;
                if (formatter != null)
                    formatter.Serialize(st, obj);
                if (formatter != null)
                    length = (int)(st.Position - prevPos);
            }
            catch (SerializationException)
            {
                
            }
            finally
            {
                st.Flush();
            }
            return length;
        }

        /// <summary>
        /// Expects the stream to be positioned on a tag byte, with length as the payload size after
        /// it; a length of 0 returns null without reading.
        /// </summary>
        static public object StreamToObject(ref MemoryStream stream, int length)
        {
            if (length == 0) return null;
            ECmdSerializationType Type=(ECmdSerializationType) stream.ReadByte();
            IFormatter formatter;
            switch (Type)
            {
                case ECmdSerializationType.SerializedBinary:
                    formatter = new BinaryFormatter();
                    break;
                case ECmdSerializationType.SerializedSOAP:
                    formatter = new SoapFormatter();
                    break;
                case ECmdSerializationType.ArrayByte:
                    // Reads at most length bytes and shrinks the array if the stream ends sooner.
                    byte[] data = new byte[length];
                    int read = stream.Read(data, 0, length);
                    if (read < length) Array.Resize(ref data, read);
                    return data;
                default:
                    return null;
            }
            // The formatter cases do not use length, because the formatter reads one object from
            // the current position; any failure returns null.
            try
            {
                return formatter.Deserialize(stream);
            }
            catch
            {
                return null;
            }
        }   
    }

    public class ArraySerialize : IFormatter
    {

        #region IFormatter Members

        public System.Runtime.Serialization.SerializationBinder Binder
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public System.Runtime.Serialization.StreamingContext Context
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public object Deserialize(Stream serializationStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Serialize(Stream serializationStream, object graph)
        {
        }

        public System.Runtime.Serialization.ISurrogateSelector SurrogateSelector
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        #endregion
    }

    /// <summary>
    /// Summary description for HierarchyObject.
    /// </summary>
    [Serializable]
    public abstract class HierarchyObject
    {
        protected object parent;

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing Parent, while binary serialization still
        /// includes the parent field.
        /// </summary>
        [XmlIgnore]
        public virtual object Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
    }

    [Serializable]
    public class DragBox
    {
        /// <summary>
        /// Not serialized, so a deserialized DragBox starts with obj null, and Obj falls back to
        /// GetObject, which looks the object up by _guid in the static dictionary.
        /// </summary>
        [NonSerialized]
        protected object obj;
        protected object Obj
		{
			get
			{
				if(obj == null)
					return GetObject();
				else
					return obj;
			}
		}
        public Type TypeOfObject { get { return Obj.GetType(); } }
        /// <summary>
        /// True for the exact type or a class derived from it; IsSubclassOf does not match
        /// interfaces, so an interface type gives false.
        /// </summary>
        public Boolean IsType(Type t)
        {
            if (TypeOfObject == t) return true;
			else if (TypeOfObject.IsSubclassOf(t)) return true;
			else return false;
        }

        /// <summary>
        /// Serialized with the box, so a copy keeps the key of the original dictionary entry.
        /// </summary>
        private System.Guid _guid = System.Guid.NewGuid();
        public DragBox(object obj)
        {
            this.obj = obj;
            // Registers the object under this box's Guid, and a new Guid per instance keeps Add
            // from meeting a duplicate key.
            _dictOfDragDropLocalKeyToDragDropSource.Add(_guid, obj);
        }

        public object GetObject()
        {
            object result;
            _dictOfDragDropLocalKeyToDragDropSource.TryGetValue(_guid, out result);
            return result;
        }

        /// <summary>
        /// Runs when the garbage collector finalizes the box and removes its entry, after which
        /// GetObject for that Guid returns null.
        /// </summary>
        ~DragBox()
        {
            _dictOfDragDropLocalKeyToDragDropSource.Remove(_guid);
        }

        /// <summary>
        /// Static and shared by every DragBox in the process; an entry lasts from construction
        /// until a box with that Guid is finalized.
        /// </summary>
        static readonly Dictionary<System.Guid, object> _dictOfDragDropLocalKeyToDragDropSource =
            new Dictionary<System.Guid, object>();
    }
	
    /// <summary>
	/// Processor Serial Port Configuration
	/// </summary>
    [Serializable]
    [Editor(typeof(Quasaren.Common.CtrlsProperty.SerialPortUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class SerialPortConfig
    {
        /// <summary>
        /// Number of stop bits per byte.
        /// </summary>
        public StopBits StopBits 
		{
			get
			{
				return stopBits;
			}
			set
			{
				stopBits = value;
			}
		}
        /// <summary>
        /// Parity-checking protocol.
        /// </summary>
        public Parity Parity 
		{
			get
			{
				return parity;
			}
			set
			{
				parity = value;
			}
		}
        /// <summary>
        /// Protocol for hand shaking.
        /// </summary>
        public Handshake Handshake 
		{
			get
			{
				return handshake;
			}
			set
			{
				handshake = value;
			}
		}
        /// <summary>
        /// Serial port baud rate.
        /// </summary>
        public int BaudRate 
		{
			get
			{
				return baudRate;
			}
			set
			{
				baudRate = value;
			}
		}
        /// <summary>
        /// Serial port number.
        /// </summary>
        public int PortChannel 
		{
			get
			{
				return portChannel;
			}
			set
			{
				portChannel = value;
			}
		}
		/// <summary>
		/// Defaults used by the parameterless constructor are no stop bits, parity or handshake,
		/// 9600 baud and port 0.
		/// </summary>
		StopBits stopBits = StopBits.None;
		Parity parity = Parity.None;
		Handshake handshake = Handshake.None;
		int baudRate = 9600;
		int portChannel = 0;
		
		/// <summary>
		/// Public list of baud rates in ascending order.
		/// </summary>
		public static int[] BAUDRATE_TABLE = new int[]{110, 300, 600, 1200, 2400, 4800, 9600, 14400, 19200, 38400, 57600, 115200,128000,256000};

		public SerialPortConfig()
		{
		}

		public SerialPortConfig(int com, int baudRate, Parity parity,StopBits stopBits, Handshake handshake)
		{
			this.portChannel = com;
			this.baudRate = baudRate;
			this.parity = parity;
			this.stopBits = stopBits;
			this.handshake = handshake;
		}

		/// <summary>
		/// Handshake is left out, so port 3 at 9600 with the other defaults reads
		/// COM3,9600,None,None.
		/// </summary>
		public override string ToString()
		{
			return "COM" + portChannel.ToString() + "," + baudRate.ToString() + "," + parity.ToString() + "," + stopBits.ToString();
		}
	}

	#region SerializableMenu
	class SerializableMenu
	{
	}
	#endregion
}
