/*
 * Serializable Kantech server type that adds nothing to KantechServer6Base; its constructors only
 * forward to the base.
 */
using System;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class KantechServer7130 : KantechServer6Base
	{
		public KantechServer7130()
		{ }

		public KantechServer7130(string name, int tag, string ip, string login, string pass)
			: base(name, tag, ip, login, pass)
		{}
	}
}
