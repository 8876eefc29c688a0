/// <summary>
/// Advanced orders for IAdvancedPTZ.PTZCommand, each sent together with an integer.
/// </summary>
public enum PTZAdvancedOrderType
{
	autofocus,
	home,
	preset,
	pattern,
	tour,
	autoscan
}

namespace QUASARENCommon.PTZ
{
	public interface IAdvancedPTZ
	{
		void PTZCommand(PTZAdvancedOrderType Order, int nb);
	}
}
