using System;


namespace Quasaren.Net.RtspServer.MsRtsp
{
    /// <summary>
    /// format ASF file object
    ///  data
    ///  length of data
    ///  GUID of object
    /// </summary>
    public abstract class ASF_Object
    {
        /// <summary>
        /// Every object starts with a 16-byte GUID and then an 8-byte size, so ObjectSize must be
        /// at least 24.
        /// </summary>
        protected Guid objectId;
        protected Int64 objectSize;

        public Guid ObjectId { get { return objectId; } set { objectId = value; } }

        public virtual Int64 ObjectSize { get { return objectSize; } }
        public virtual byte[] ToBinary()
        {
            byte[] data = new byte[ObjectSize];
            byte[] gid = objectId.ToByteArray();
            Array.Copy(gid, data, gid.Length);
            // This writes the ObjectSize property, so subclasses that only override the property
            // write their own size here.
            Array.Copy(BitConverter.GetBytes(ObjectSize), 0, data, 16, 8);
            return data;
        }
    }
}
