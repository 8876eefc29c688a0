/*
 * Event data pairing a trouble string with the action taken on it.
 */
using System;
namespace Calsavex.NIS.Common.DeviceTrouble
{
	public class TroubleChangedEventArgs : EventArgs
	{
		public string value { get; set; }

		public TroubleAction action { get; set; }

		public TroubleChangedEventArgs()
		{
		}
	}
}
