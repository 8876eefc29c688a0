/*
 * Detector settings built from a KaDeDetectorBase, keeping its detector number as a settable
 * property.
 */
using Calsavex.NIS.Common;

namespace KaDeSettings
{
    public class KaDe_DetectorSettingsBase 
    {
        public int DetectorNb {get;set;}

        public KaDe_DetectorSettingsBase(KaDeDetectorBase input)
        {
            // Only the input's DetectorNb is copied.
            this.DetectorNb = input.DetectorNb;
        }
    }
}
