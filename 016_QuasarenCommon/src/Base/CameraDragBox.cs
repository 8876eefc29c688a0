/*
 * Wraps one camera, or a list of cameras, as a drag payload through the generic DragBoxElement
 * base.
 */
using System.Collections.Generic;
using Quasaren.Common.Interfaces.Devices;


namespace Quasaren.Common.Base
{
	public class CameraDragBox : DragBoxElement<ICamera>
	{
		public CameraDragBox(ICamera element)
			: base(element) { }

		public CameraDragBox(List<ICamera> elements)
			: base(elements) { }
	}
}
