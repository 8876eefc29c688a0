using System;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.DataStream
{
	public class HeadFrameAudioInfo : HeadFrame
	{
		public IntPtr PAudioInfo = IntPtr.Zero;
		public int infolen = 0;

		public HeadFrameAudioInfo()
			: base()
		{
		}
	}
}
