/*
 * Holds one DSC NEO panel user: slot number, code, option flags, raw code and partition bytes, and
 * the device the user belongs to. CompareTo only tells whether two records match on its listed
 * fields, because it never returns a negative value.
 */
using System;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DscNeoPersonel : Person, IComparable
    {
        /// <summary>
        /// Id of the panel device this user belongs to, set by the two-argument constructor.
        /// </summary>
        public long deviceId { get; set; }
        public int number { get; set; }
        public string code { get; set; }
        public bool Supervisory { get; set; }
        public bool Duress { get; set; }
        public bool Bypass { get; set; }
        public bool RemoteAccess { get; set; }
        public bool BellSquawk { get; set; }
        public bool OneTimeUse { get; set; }
        /// <summary>
        /// Raw byte forms of the access code, its attributes and the partition assignments. Where
        /// both records have PartitionAssignments, CompareTo compares them element by element.
        /// </summary>
        public byte[] AccessCode { get; set; }
        public byte[] AccessCodeAttributes { get; set; }
        public byte[] PartitionAssignments { get; set; }
        public bool IsProximityTag { get; set; }
        public bool IsCodeAssigned { get; set; }

        public DscNeoPersonel()
        {
        }

        public DscNeoPersonel(long deviceId, int number)
                : base()
        {
            // Each new user gets a fresh Id from Kernel.GetNewId, independent of deviceId and
            // number.
            this.Id = Kernel.GetNewId();
            this.deviceId = deviceId;
            this.number = number;
        }

        #region IComparable Members

        /// <summary>
        /// Returns 0 only when every listed field matches, and 1 otherwise, including for
        /// non-DscNeoPersonel objects. deviceId, AccessCode, AccessCodeAttributes and
        /// IsCodeAssigned are not compared. Two null PartitionAssignments arrays count as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The result is never negative, so it gives no ordering and sorting with it is not
            // meaningful; treat it as a match test.
            if (obj is DscNeoPersonel)
            {
                DscNeoPersonel personel = obj as DscNeoPersonel;
                if (number == personel.number &&
                        code == personel.code &&
                        Name == personel.Name &&
                        Supervisory == personel.Supervisory &&
                        Duress == personel.Duress &&
                        Bypass == personel.Bypass &&
                        RemoteAccess == personel.RemoteAccess &&
                        BellSquawk == personel.BellSquawk &&
                        OneTimeUse == personel.OneTimeUse &&
                        IsProximityTag == personel.IsProximityTag &&
                        (PartitionAssignments == null || personel.PartitionAssignments == null
                            ? PartitionAssignments == personel.PartitionAssignments
                            : PartitionAssignments.SequenceEqual(personel.PartitionAssignments)))
                    return 0;
            }
            return 1;
        }

        #endregion
    }
}
