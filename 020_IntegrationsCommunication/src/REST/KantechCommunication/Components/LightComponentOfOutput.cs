/*
 * Subclass of CustomLightComponent with no added members or constructor logic.
 */
using Utilities;

namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
	public class LightComponentOfOutput : CustomLightComponent
	{
		public LightComponentOfOutput()
		{
		}
	}
}
