/*
 * Builds static tables giving each video codec type a display name and a support flag, then wraps
 * a single codec value whose ToString returns that display name. The static constructor fills all
 * three tables once, before the class is first used.
 */
using System;
using System.Collections.Generic;
using CodecType = Quasaren.Common.Enums.VideoCodecType;

namespace Quasaren.Video
{
	public class CodecTypeSupported
	{
		static public Dictionary<CodecType, string> Dictionary = new Dictionary<CodecType, string>();
		public static Dictionary<CodecType, bool> IsSupported = new Dictionary<CodecType, bool>();
		public static List<CodecType> Supported = new List<CodecType>();
		public CodecType codec;

		static CodecTypeSupported()
		{
			Array arr = Enum.GetValues(typeof(CodecType));
			foreach (CodecType ct in arr)
			{
				Dictionary[ct] = ct.ToString();
				IsSupported[ct] = false;
			}
			Dictionary[CodecType.MPEG4] = "MPEG-4 (H.263)";
			IsSupported[CodecType.MPEG4] = true;
			Dictionary[CodecType.MJPEG] = "MJPEG";
			IsSupported[CodecType.MJPEG] = true;
			Dictionary[CodecType.H264] = "H.264";
			IsSupported[CodecType.H264] = true;
			Dictionary[CodecType.H265] = "H.265/HEVC";
			IsSupported[CodecType.H265] = true;

			// This runs after the overrides above, so Supported holds only the four flagged
			// codecs, in the order Enum.GetValues returns them.
			foreach (CodecType ct in arr)
			{
				if (IsSupported[ct]) Supported.Add(ct);
			}
		}

		public CodecTypeSupported(CodecType ct)
		{
			codec = ct;
		}


		public override string ToString()
		{
			// A codec value outside the enum's defined members has no entry, and this lookup
			// throws.
			return Dictionary[codec];
		}
	}
}
