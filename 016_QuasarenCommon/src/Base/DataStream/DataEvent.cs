using System;

using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.DataStream
{
    /// <summary>
    /// generico evento
    /// HEADER N.B - usa 'D' e 'E' unicode
    /// 
    /// Version N.B - attualmente non usata - sempre 00000001
    /// dati
    /// </summary>
    [Serializable]
    public class DataEvent
    {
        /// <summary>
        /// intestazione
        /// </summary>
        public static Int16 DATA_EVENT_HEADER = (Int16)((byte)'D' << 8 | (byte)'E');

        /// <summary>
        /// ver. inviata dagli eventi
        /// </summary>
        public const byte VERSION = 1;

        /// <summary>
        /// Version number of dataevent
        /// </summary>
        protected int version = 0;

        /// <summary>
        /// length of data
        /// </summary>
        protected int dataLength = 0;

        //posizioni e dimensioni dei campie dell'intestazione
        #region dimensione intestazione

        /// <summary>
        /// Posizione campo dell'intestazione
        /// </summary>
        public const int HEADER_INDEX = 0;

        /// <summary>
        /// Posizione campo dell'intestazione
        /// </summary>
        public const int VERSION_INDEX = HEADER_INDEX + 2;

        /// <summary>
        /// Posizione campo dell'intestazione
        /// </summary>
        public const int DATALEN_INDEX = VERSION_INDEX + 1;

        /// <summary>
        /// Dimensione campo dell'intestazione
        /// </summary>
        public const int HEADER_SIZE = 2;

        /// <summary>
        /// Dimensione campo dell'intestazione
        /// </summary>
        public const int VERSION_SIZE = 1;

        /// <summary>
        /// Dimensione campo dell'intestazione
        /// </summary>
        public const int DATALEN_SIZE = 2;

        /// <summary>
        /// dimensione minima per formare la testa del messaggio
        /// </summary>
        public const int DATA_EVENT_LENGTH = DataEvent.DATALEN_INDEX + DataEvent.DATALEN_SIZE;

        #endregion

        //utilities
        #region funzioni di utilità

        protected int ReadIntValue(ref byte[] buff, int pos, int len)
        {
            int outp = 0;

            for (int i = pos; i < pos + len; i++)
            {
                outp <<= 8;
                outp |= buff[i];
            }

            return outp;
        }

        protected bool WriteIntValue(ref byte[] buff, int pos, int len, int value)
        {
            int i;
            for (i = 0; i < len; i++)
            {
                buff[pos + len - i - 1] = (byte)(value >> (8 * i));
            }
            return true;
        }

        #endregion

        public virtual ReturnCode FromBinary(byte[] data, int offset=0)
        {
            if (data.Length - offset < DATA_EVENT_LENGTH)
                return ReturnCode.error;

            //legge il messaggio
            Int16 head = (Int16)(data[offset] << 8);
            head |= data[offset + 1];
            if (head != DATA_EVENT_HEADER)
                return ReturnCode.DataInvalidFrame;

            //vesione
            version = ReadIntValue(ref data, offset + VERSION_INDEX, VERSION_SIZE);

            //lunghezza
            dataLength = ReadIntValue(ref data, offset + DATALEN_INDEX, DATALEN_SIZE);

            return ReturnCode.OK;
        }

        public ReturnCode ToBinary(ref byte[] dataOut)
        {
            dataOut = ToArray();
            if (dataOut == null)
                return ReturnCode.error;

            return ReturnCode.OK;
        }

        public virtual byte[] ToArray()
        {
            byte[] dataOut = new byte[DataEvent.DATALEN_INDEX + DataEvent.DATALEN_SIZE];

            WriteIntValue(ref dataOut, DataEvent.HEADER_INDEX, DataEvent.HEADER_SIZE, DATA_EVENT_HEADER);
            WriteIntValue(ref dataOut, DataEvent.VERSION_INDEX, DataEvent.VERSION_SIZE, DataEvent.VERSION);
            WriteIntValue(ref dataOut, DataEvent.DATALEN_INDEX, DataEvent.DATALEN_SIZE, dataLength);

            return dataOut;
        }

        public virtual int GetDataSize()
        {
            return DataEvent.DATALEN_INDEX + DataEvent.DATALEN_SIZE;
        }
    }


}
