/*
 * Pushes settings to the controller that owns an element. The constructor's element supplies the
 * ContID that locates the controller and selects the settable elements. StartSendingSettings
 * passes that whole set to SendValbeBexElementSettings in one call.
 */
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
	public class ValbeBexElementSettingsProvider
	{
		private IValbeBexElement element;

		/// <summary>
		/// This is looked up again on each read; the as cast gives null when the controller is not
		/// an IValbeBexSettableController.
		/// </summary>
		private IValbeBexSettableController Controller
		{
			get
			{
				return ValbeBexAppObjectsManager.GetControllerWhereId(element.ContID) as IValbeBexSettableController;
			}
		}

		public ValbeBexElementSettingsProvider()
		{
		}



		public ValbeBexElementSettingsProvider(IValbeBexElement elem)
		{
			element = elem;
		}

		/// <summary>
		/// Needs the element's ContID to resolve to a ValbeBexControllerBase; otherwise this
		/// dereferences null.
		/// </summary>
		public void StartSendingSettings()
		{
			(Controller as ValbeBexControllerBase).SendValbeBexElementSettings(GetAllSettableElements());
		}

		/// <summary>
		/// The checks run in order and the first matching interface wins. A settable controller
		/// yields every settable controller with its ContID. A door, reader, input or output
		/// narrows to the items sharing its own Id, so reader Id 7 gives a one-item list if that
		/// reader is in the collection. Any other element yields all settable elements of the
		/// controller.
		/// </summary>
		private IEnumerable<IValbeBexSettableElement> GetAllSettableElements()
		{
			if (element is IValbeBexSettableController)
				return ValbeBexAppObjectsManager.GetSettableElementsOfType<IValbeBexSettableController>(element.ContID);
			else if (element is IValbeBexSettableDoor)
				return ValbeBexAppObjectsManager.GetSettableElementsOfType<IValbeBexSettableDoor>(element.ContID)
					.Where(x => x.Id == element.Id).Cast<IValbeBexSettableElement>().ToList();
			else if (element is IValbeBexSettableReader)
				return ValbeBexAppObjectsManager.GetSettableElementsOfType<IValbeBexSettableReader>(element.ContID)
					.Where(x => x.Id == element.Id).Cast<IValbeBexSettableElement>().ToList();
			else if (element is IValbeBexSettableInput)
				return ValbeBexAppObjectsManager.GetSettableElementsOfType<IValbeBexSettableInput>(element.ContID)
					.Where(x => x.Id == element.Id).Cast<IValbeBexSettableElement>().ToList();
			else if (element is IValbeBexSettableOutput)
				return ValbeBexAppObjectsManager.GetSettableElementsOfType<IValbeBexSettableOutput>(element.ContID)
					.Where(x => x.Id == element.Id).Cast<IValbeBexSettableElement>().ToList();
			else
				return ValbeBexAppObjectsManager.GetSettableElementsOfType<IValbeBexSettableElement>(element.ContID);

		}
	}
}
