/*
 * A public class with only an empty parameterless constructor; it keeps no state.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Entities;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    public class ACHelperClass
    {
        public ACHelperClass()
        {
        }
   }
}
