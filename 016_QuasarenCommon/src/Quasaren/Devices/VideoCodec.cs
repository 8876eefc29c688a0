/*
 * A serializable video codec that adds nothing to the base Codec, passing owner, name and id on.
 */
using System;

namespace Quasaren.Devices
{
    [Serializable]
    public class VideoCodec : Quasaren.Common.Base.Config.Codec
    {
        public VideoCodec(Quasaren.Common.Base.Config.CodecCollection owner, string name, int id) :
			base(owner, name, id)
		{           
        }      
    }
}
