/*
 * Describes an output's change of state; the constructor stores partitionNb as Number.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
	public class OutputChangeStatePackage : ChangeStatePackage
	{
		public OutputStatus State { get; private set; }

		public OutputChangeStatePackage(int partitionNb, bool val, OutputStatus state)
		{
			Number = partitionNb;
			Val = val;
			State = state;
		}
	}
}
