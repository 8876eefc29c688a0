/*
 * Abstract specialization of ItemsConfigurationBase that uses ConfigurationFactory as its loader
 * and adds no members.
 */
namespace Calsavex.NIS.Common
{
	public abstract class ItemsConfigurationFromXML<TConfiguration, TItem> : ItemsConfigurationBase<TConfiguration, TItem, ConfigurationFactory<TConfiguration>>
		where TConfiguration : ItemsConfigurationFromXML<TConfiguration, TItem>, new()
	{
        

	}
}
