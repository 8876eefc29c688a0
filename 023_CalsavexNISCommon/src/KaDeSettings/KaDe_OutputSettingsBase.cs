/*
 * Output settings holding an output number as a settable property.
 */
using Calsavex.NIS.Common;

namespace KaDeSettings
{
    public class KaDe_OutputSettingsBase
    {
        public int OutputNb {get;set;}

        public KaDe_OutputSettingsBase(KaDeOutputD output)
        {
        }
    }
}
