/*
 * Subclass of CustomLightComponent; its empty constructor only runs the base constructor.
 */
using Utilities;

namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
	public class LightComponentOfController : CustomLightComponent
	{
		public LightComponentOfController()
		{
		}
	}
}
