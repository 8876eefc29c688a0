using System.Windows.Forms;

namespace Quasaren.Forms
{
	/// <summary>
	/// Class for handle design time events
	/// </summary>
	public static class Design
	{
		/// <summary>
		/// Check if the controller is on a form or a user control during design time
		/// </summary>
		public static bool IsDesignTime(Control ctrl)
		{
			// Site is null for a control that no designer hosts, so it is checked before
			// DesignMode is read.
			if (ctrl.Site != null && ctrl.Site.DesignMode)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
