/*
 * Subclass of CustomLightComponent that declares nothing beyond an empty constructor.
 */
using Utilities;

namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
	public class LightComponentOfInput : CustomLightComponent
	{
		public LightComponentOfInput()
		{
		}
	}
}
