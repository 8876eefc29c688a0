/*
 * Holds a user of a Siemens panel: a name, the owning device id, a user number and a code. The
 * parameterised constructor draws a fresh Id from Kernel.
 */
using System;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SiemensPersonel : Person, IComparable
    {



        public SiemensPersonel(string name, long deviceId, int number)
        {

            Id = Kernel.GetNewId();
            Name = name;
            this.deviceId = deviceId;
            this.number = number;
        }
        public SiemensPersonel()
        {

        }

        public long deviceId { get; set; }
        public int number { get; set; }

        private string _code;
        public string code { get { return _code; } set { _code = value; } }


        /// <summary>
        /// Serves only as an equality test. It returns 0 when number, Name, deviceId and code all
        /// match, with a null code treated as empty, and 1 otherwise, including for null or other
        /// types.
        /// </summary>
        public int CompareTo(object obj)
        {
            if(obj is SiemensPersonel)
            {
                SiemensPersonel sp = obj as SiemensPersonel;
                if (this.number == sp.number && this.Name == sp.Name && this.deviceId == sp.deviceId && (this.code ?? "") == (sp.code ?? ""))
                    return 0;
                else
                    return 1;
            }
            return 1;
        }
    }
}
