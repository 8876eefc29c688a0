/*
 * Appends a header line holding the given text, the shared header colour and an identification
 * mark to point-of-sale views found from camera ids. One lazily created instance is reached
 * through Instance, and the display methods keep no state.
 */
using Quasaren.Common.Base.Counters;
using Quasaren.Common.Interfaces.Devices;
using static Quasaren.Common.Root;
using Quasaren.Common;
using Quasaren.Pos.Nodes;
using System.Collections.Generic;

namespace Quasaren.Pos
{
	public class ActionCounterDisplayEngine : IActionCounterDisplayEngine
	{
		private static volatile ActionCounterDisplayEngine singleton;

		private static object syncRoot = new object();

		public static ActionCounterDisplayEngine Instance
		{
			get
			{
				if (singleton == null)
				{
					lock (syncRoot)
					{
						// This second check runs under the lock, so two threads that both saw null
						// still build only one instance.
						if (singleton == null)
						{
							singleton = new ActionCounterDisplayEngine();
						}
					}
				}
				return singleton;
			}
		}

		public void DisplayCounters(List<int> CameraIdList, string TextToDisplay, string identificationMark)
		{
			List<IPos> iPos = CameraAndPos.BuildIPos(CameraIdList);
			foreach (IPos pos in iPos)
			{
				PosListView positionLine = new PosListView(TextToDisplay, PosssEngine.HeaderlineColor, identificationMark);
				pos.AddHeaderLine(positionLine);
			}
		}

		public void DisplayCounterValueFromServer(List<int> CameraIdList, string TextToDisplay, string identificationMark)
		{
			foreach (int CameraId in CameraIdList)
			{
				ICamera camera = CameraAndPos.FindaLocalCam(CameraId);
				// Ids whose camera is not found, or is not a point-of-sale view, are skipped
				// without error.
				if (camera is IPos)
				{
					(camera as IPos).AddHeaderLine(new PosListView(TextToDisplay, PosssEngine.HeaderlineColor, identificationMark));
				}
			}
		}
	}
}
