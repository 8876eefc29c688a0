/*
 * Holds one shunt point's number and its status bits, which ShuntListFrame fills from two bits per
 * point.
 */
using Bellarel.Utilities;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Interfaces;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// Work with shunts state.
    /// </summary>
    public class ShuntListElement : IElementsListItem
    {
        public ShuntMonitoringSource MonitSource { get; set; }
        public int? Number { get; set; }
        /// <summary>
        /// Bit 0 of Status disables alarm and bit 1 disables tamper, so Status 3 sets both flags;
        /// the one-argument constructor leaves Status at 0, so both read false.
        /// </summary>
        public int Status { get; set; }

        public bool IsAlarmDisable
        {
            get
            {
                return ByteExtensions.IsBitSetInt(Status, 0);
            }
        }

        public bool IsTamperDisable
        {
            get
            {
                return ByteExtensions.IsBitSetInt(Status, 1);
            }
        }

        public ShuntListElement(int nb)
        {
            Number = nb;
        }

        public ShuntListElement(int nb, int st)
        {
            Number = nb;
            Status = st;
        }

        public override string ToString()
        {
            return string.Format("Number:{0}, Alarm:{1}, Tamper:{2}", Number, IsAlarmDisable, IsTamperDisable);
        }

    }
}
