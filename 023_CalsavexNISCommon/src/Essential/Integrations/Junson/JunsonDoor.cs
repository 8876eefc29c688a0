/*
 * Declares an empty door type with only a parameterless constructor.
 */
using Seldelor.Utilities;

namespace Calsavex.NIS.Common.Essential.Integrations.Junson
{
    public class JunsonDoor
    {
        public JunsonDoor()
        {
            
        }
    }
}
