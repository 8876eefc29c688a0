/*
 * Subclass of CustomLightComponent; its empty constructor only runs the base constructor.
 */
namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
	public class LightComponentOfRelay : CustomLightComponent
	{
		public LightComponentOfRelay()
		{
		}
	}
}
