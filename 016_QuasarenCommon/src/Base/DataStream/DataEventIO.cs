using System;
using System.Collections.Generic;




namespace Quasaren.Common.Base.DataStream
{
    /// <summary>
    /// Messaggio su IO
    /// </summary>
    [Serializable]
    public class DataEventIO : DataEvent
    {
        /// <summary>
        /// descrittore di un IO
        /// </summary>
        [Serializable]
        public class DescIO
        {
            public DIO.DIOType type;
            public bool value;

            public DescIO()
            {
            }

            public DescIO(DIO.DIOType t, bool val):this()
            {
                type = t;
                value = val;
            }

            public byte ToBinary()
            {
                byte outp = 0;

                switch (type)
                {
                    case DIO.DIOType.Undirected:
                        outp = 0x00;
                        break;
                    case DIO.DIOType.Input:
                        outp = 0x10;
                        break;
                    case DIO.DIOType.Output:
                        outp = 0x20;
                        break;
                }

                outp |= Convert.ToByte(value);

                return outp;
            }
        }
        /// <summary>
        /// Offset dell'inzio dei dati di IOs negli event
        /// </summary>
        public const int DATA_IO_BEGIN = 5;

        /// <summary>
        /// dove sono i dati del count degli IO
        /// </summary>
        public const int COUNT_INDEX = 5;

        /// <summary>
        /// dove sono i dati degli IO
        /// </summary>
        public const int DATA_IO_INDEX = 6;

        /// <summary>
        /// dimensione del dato IO
        /// </summary>
        public const int COUNT_SIZE = 1;

        /// <summary>
        /// dimensioni fisse della parte degli IO
        /// </summary>
        public const int DATA_IO_LENGHT = 6;

        protected List<DescIO> ios = new List<DescIO>();

        public List<DescIO> IOs
        {
            get { return ios; }
        }



        protected DescIO GetDesc(byte ioBinary)
        {
            DescIO desc = new DescIO();

            if (((ioBinary & 0x10) == 0x10))
                desc.type = DIO.DIOType.Input;
            else if (((ioBinary & 0x20) == 0x20))
                desc.type = DIO.DIOType.Output;
            else
                desc.type = DIO.DIOType.Undirected;

            desc.value = ((ioBinary & 0x01) == 0x01);

            return desc;
        }

        public DescIO this[int index]
        {
            get
            {
                return GetIO(index);
            }
        }

        public DescIO GetIO(int id)
        {
            if (ios == null)
                return null;
            if (id >= ios.Count)
                return null;
            return ios[id];
        }

        public int Count
        {
            get
            {
                if (ios == null)
                    return 0;
                return ios.Count;
            }
        }


        public override Quasaren.Common.Enums.ReturnCode FromBinary(byte[] data, int offset = 0)
        {
            Quasaren.Common.Enums.ReturnCode ris = base.FromBinary(data, offset);

            if (ris != Quasaren.Common.Enums.ReturnCode.OK)
                return ris;

            if (!(DATA_IO_BEGIN < (data.Length - offset)))
                return Quasaren.Common.Enums.ReturnCode.error;

            //aggiorna il numero di IO
            int count = data[DATA_IO_BEGIN + offset];

            if (count > data.Length - offset - DATA_IO_INDEX)
                return Quasaren.Common.Enums.ReturnCode.error;

            //prepara la lista di io
            ios.Clear();

            for (int i = 0; i < count; i++)
                ios.Add(GetDesc(data[DATA_IO_INDEX + i + offset]));

            return Quasaren.Common.Enums.ReturnCode.OK;
        }
        public static DataEventIO Create(byte[] data, int offset=0)
        {
            var dei = new DataEventIO();
            if (dei.FromBinary(data, offset) == Quasaren.Common.Enums.ReturnCode.OK)
                return dei;
            return null;
        }
        public override int GetDataSize()
        {
            return base.GetDataSize() + 1 + Count;
        }

        public override byte[] ToArray()
        {
            byte[] baseData = base.ToArray();

            int scount = 0;
            if (ios != null)
                scount = ios.Count;

            byte[] outp = new byte[6 + scount];

            dataLength = 1 + scount;

            Array.Copy(baseData, outp, baseData.Length);

            WriteIntValue(ref outp, DataEventIO.COUNT_INDEX, DataEventIO.COUNT_SIZE, scount);

            if (ios != null)
            {
                for (int i = 0; i < ios.Count; i++)
                    outp[DataEventIO.DATA_IO_INDEX + i] = ios[i].ToBinary();
            }

            return outp;
        }
    }



}
