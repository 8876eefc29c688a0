/// <summary>
/// Lists advanced PTZ orders; the capitalized members are aliases with the same values, so Preset
/// and PreSet both equal preset.
/// </summary>
public enum PTZAdvancedOrderType
{
	autofocus,
	home,
	preset,
	pattern,
	tour,
	autoscan,

	Autofocus = autofocus,
	Home = home,
	Preset = preset,
	PreSet = preset,
	Pattern = pattern,
	Tour = tour,
	Autoscan = autoscan,
	AutoScan = autoscan
}

namespace QUASARENCommon.PTZ
{
	public interface IAdvancedPTZ
	{
		void PTZCommand(PTZAdvancedOrderType Order, int nb);
	}
}
