/*
 * Maps Listec status registers to trouble entries. Each device declares its possible damages as
 * bit positions with descriptions, and the tools test those bits in a 16-bit register value. The
 * same declared list supplies the descriptions for the trouble cache built for the device.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Calsavex.NIS.Common.Listec;
    using DeviceTrouble;

    /// <summary>
    /// One declared damage: its bit Position within a status register, its description, and its
    /// status source, which defaults to device status.
    /// </summary>
    public class ListecPossibleDamage
    {
        public ListecDamageStatusSource StatusSource
        {
            get;
            set;
        }

        public int Position
        {
            get;
            set;
        }

        public string Desc
        {
            get;
            set;
        }

        public ListecPossibleDamage(int pos, string desc, ListecDamageStatusSource stSource = ListecDamageStatusSource.DeviceStatus)
        {
            this.StatusSource = stSource;
            this.Desc = desc;
            this.Position = pos;
        }

        public ListecPossibleDamage()
        {

        }
    }

    public class ListecTools
    {
        public static int MaxSensorsOnLine = 100;
        public static int MaxZones = 254;
        public static int TemperatureWarning = -990;

        /// <summary>
        /// Index i holds bit i of val, least significant first; e.g. 5 gives true at indices 0 and
        /// 2.
        /// </summary>
        public static BitArray ConvertTo16ushort(ushort val)
        {
            BitArray BA = new BitArray(16);
            for (int i = 0; i < BA.Length; i++)
            {
                BA.Set(i, ListecTools.IsBitSet(val, i));
            }
            return BA;
        }

        /// <summary>
        /// E.g. Value 5 and BitPosition 2: 1 &lt;&lt; 2 is 4, and 5 &amp; 4 is 4, so the result is
        /// true.
        /// </summary>
        public static bool IsBitSet(int Value, int BitPosition)
        {
            return (Value & (1 << BitPosition)) != 0;
        }

        /// <summary>
        /// Produces one status per declared damage, in declaration order, active when its bit is
        /// set. E.g. register 8 with a damage at position 3 gives an active entry; damages at every
        /// other position come out inactive.
        /// </summary>
        public static List<ListecCentralTroubleStatus> GetDamageDescription(ushort register, IListecElementTrouble dev)
        {
            List<ListecCentralTroubleStatus> dec = new List<ListecCentralTroubleStatus>();
            foreach (ListecPossibleDamage p in dev.PossibleDamages)
            {
                dec.Add(new ListecCentralTroubleStatus(p.Position, IsBitSet(register, p.Position), p.Desc, p.StatusSource));
            }

            return dec;
        }

        /// <summary>
        /// The cache is keyed by device Id and lists the descriptions in PossibleDamages order.
        /// </summary>
        public static BaseTroubleCache GenerateTroubleCache(IListecElementTrouble device)
        {
            string[] descriptions = generatePossibleFaultDescription(device).ToArray();
            return new DeclaredTroubleCache(device.Id, descriptions);
        }

        private static string[] generatePossibleFaultDescription(IListecElementTrouble device)
        {
            List<string> dec = new List<string>();
            foreach(ListecPossibleDamage p in device.PossibleDamages)
            {
                dec.Add(p.Desc);
            }

            return dec.ToArray();
        }
    }
}
