using Seldelor.Utilities;
using Seldelor.Utilities.PropertiesSh;

namespace Calsavex.NIS.Common.Essential.Integrations.Junson
{
    public class JunsonDoor
    {
        public JunsonDoor()
        {
            
        }
    }
}
