/*
 * SaikACDoor is a serializable SaikDeviceChild with no members of its own; both constructors pass
 * their arguments straight to the base.
 */
using IntegrationsCommunication.REST.Saik.JsonDto;
using System;

namespace Calsavex.NIS.Common.Saik
{
    [Serializable]
    public class SaikACDoor: SaikDeviceChild
    {
        public SaikACDoor()
            :base()
        {
        }

        public SaikACDoor(string name, long parent, SaikJsonKeyItem it)
            : base(name, parent, it)
        {
        }
    }
}
