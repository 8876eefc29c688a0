/*
 * Identity output calculation: GetOutputValue returns its input unchanged, and CompareTo reports
 * every pair as equal.
 */
using System;
using Bellarel.Common.Nodes;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class CalculateOutputMPDU : IComparable
	{
		public CalculateOutputMPDU()
		{

		}

		public virtual double GetOutputValue(double value)
		{
			return value;
		}

		public virtual int CompareTo(object obj)
		{
			return 0;
		}
	}
}
