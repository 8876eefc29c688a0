/*
 * Carries an element's Init inputs, namely the parent panel, the init mode and an offset that
 * defaults to 0, all set once in the constructor; it also declares a marker attribute for
 * properties.
 */
using System;

namespace Calsavex.NIS.Common
{
	public class VisualElementInitParameters
	{
		public ShownPanel ParentShownPanel { get; private set; }
		public VisualElementInitMode InitMode { get; private set; }
		public double Offset { get; private set; }
		public VisualElementInitParameters(ShownPanel shownPanel, VisualElementInitMode initMode, double offset = 0)
		{
			ParentShownPanel = shownPanel;
			InitMode = initMode;
			Offset = offset;
		}
	}

	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public class CheckPropertyChange : Attribute
	{
	}
}
