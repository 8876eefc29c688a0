/*
 * Takes an input definition whose OID holds placeholder segments. It records the dot-separated
 * position of each placeholder and leaves a concrete OID with those placeholders written as 0.
 */
using System;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaIODeviceHashInput : ObvariaIODeviceInput
    {
        public int DetectorPosition { get; set; }
        public int AreaPosition { get; set; }
        public int ValuePosition { get; set; }
        public ObvariaIODeviceHashInput()
        {

        }

        public ObvariaIODeviceHashInput(ObvariaJSONInputIODevice jsonIODevice) : base(jsonIODevice)
        {
            // Works on OID as set by the base constructor. Example: "1.3.#T.#A.9.#V" gives
            // positions 2, 3 and 5 and the OID "1.3.0.0.9.0"; an absent placeholder gives -1,
            // while the parameterless constructor leaves all three at 0.
            var list = OID.Split('.').ToList();
            DetectorPosition = list.IndexOf("#T");
            AreaPosition = list.IndexOf("#A");
            ValuePosition = list.IndexOf("#V");
            OID = OID.Replace("#T", "0");
            OID = OID.Replace("#A", "0");
            OID = OID.Replace("#V", "0");
        }
    }
}
