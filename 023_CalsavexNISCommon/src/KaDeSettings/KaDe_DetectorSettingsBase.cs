using Calsavex.NIS.Common;

namespace KaDeSettings
{
    public class KaDe_DetectorSettingsBase 
    {
        public int DetectorNb {get;set;}

        public KaDe_DetectorSettingsBase(KaDeDetectorBase input)
        {
            // The input is read as a Detector, and only its DetectorNb is copied.
            var tmp = (Calsavex.NIS.Common.Detector)input;

            this.DetectorNb = tmp.DetectorNb;
        }
    }
}
