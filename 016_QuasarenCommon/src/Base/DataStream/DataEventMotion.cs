using System;
using System.Collections.Generic;
using System.Linq;

namespace Quasaren.Common.Base.DataStream
{
    [Serializable]
    public class DataEventMotion : DataEvent
    {

        private const int prefix = 0x4D45;
        private List<Quasaren.Common.Base.Motion.MotionZone> zones = null;


        /// <summary>
        /// DATA_MOTION_BEGIN
        /// </summary>
        public const int DATA_MOTION_BEGIN = 5;

        /// <summary>
        /// prefix
        /// </summary>
        public const int DATA_MOTION_PREFIX = 5;

        /// <summary>
        ///zones count
        /// </summary>
        public const int DATA_MOTION_ZONESCOUNT = DATA_MOTION_PREFIX + 2;
        /// <summary>
        ///zones
        /// </summary>
        public const int DATA_MOTION_ZONES = DATA_MOTION_ZONESCOUNT + 2;

        /// <summary>
        /// DATA_MOTION_LENGTH
        /// </summary>
        public const int DATA_MOTION_LENGTH = DATA_MOTION_ZONES;


        public DataEventMotion()
            : base()
        {
        }


        //public call
        public List<Quasaren.Common.Base.Motion.MotionZone> Zones
        {
            get
            {
                if (zones == null)
                    zones = new List<Quasaren.Common.Base.Motion.MotionZone>();

                return zones;
            }

            protected set
            {
                zones = value;
            }
        }

        public static DataEventMotion Create(byte[] data, int offset = 0)
        {
            var dem = new DataEventMotion();
            if (dem.FromBinary(data, offset) == Quasaren.Common.Enums.ReturnCode.OK)
                return dem;
            return null;
        }

        /// <summary>
        /// Converte in buffer da bytes
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override Quasaren.Common.Enums.ReturnCode FromBinary(byte[] data, int offset = 0)
        {
            Quasaren.Common.Enums.ReturnCode ris = base.FromBinary(data, offset);

            if (ris == Quasaren.Common.Enums.ReturnCode.OK)
            {
                //offset default
                if (dataLength > 0)
                {
                    if (data.Length - offset < DataEventMotion.DATA_MOTION_ZONES)
                        return Quasaren.Common.Enums.ReturnCode.error;

                    //controlla il frame iniziale
                    int frameInit = ReadIntValue(ref data, DataEventMotion.DATA_MOTION_BEGIN + offset, 2);
                    if (frameInit != prefix)
                        return Quasaren.Common.Enums.ReturnCode.error;

                    int zonesCount = ReadIntValue(ref data, DataEventMotion.DATA_MOTION_ZONESCOUNT + offset, 2);

                    int b = offset + DataEventMotion.DATA_MOTION_ZONES;
                    for (int i = 0; i < zonesCount; i++)
                    {
                        Quasaren.Common.Base.Motion.MotionZone m = new Quasaren.Common.Base.Motion.MotionZone();
                        int letti = m.FromBinary(data, b);
                        if (letti > 0)
                        {
                            Zones.Add(m);
                            b += letti;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return ris;
        }

        public override byte[] ToArray()
        {
            List<byte[]> zoneMatrix = new List<byte[]>();

            //per il calcolo di datalenght
            dataLength = DataEventMotion.DATA_MOTION_LENGTH;

            if (zones != null)
            {
                foreach (Quasaren.Common.Base.Motion.MotionZone mz in zones)
                {
                    byte[] matrix = mz.ToArray();
                    if ((matrix != null) && (matrix.Length > 0))
                    {
                        zoneMatrix.Add(matrix);
                        dataLength += matrix.Length;
                    }
                }
            }


            //struttura  
            byte[] baseData = base.ToArray();

            //creiamo lo stream
            byte[] outp = new byte[baseData.Length + dataLength];

            //copioa i dati nello stream
            Array.Copy(baseData, outp, baseData.Length);


            WriteIntValue(ref outp, DataEventMotion.DATA_MOTION_PREFIX, 2, prefix);

            WriteIntValue(ref outp, DataEventMotion.DATA_MOTION_ZONESCOUNT, 2, zoneMatrix.Count);

            int j = DataEventMotion.DATA_MOTION_ZONES;
            foreach (byte[] mz in zoneMatrix)
            {
                Array.Copy(mz, 0, outp, j, mz.Length);
                j += mz.Length;
            }

            return outp;
        }
    }
}
