/*
 * Subclass of CustomLightComponent that adds no members or constructor logic.
 */
namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
	public class LightComponentOfAlarmSystem : CustomLightComponent
	{
		public LightComponentOfAlarmSystem()
		{
		}
	}
}
