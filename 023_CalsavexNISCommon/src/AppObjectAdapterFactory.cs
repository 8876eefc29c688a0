/*
 * Creates a plain AppObjectAdapter for each AppObject it is handed.
 */
namespace Calsavex.NIS.Common
{
	public class AppObjectAdapterFactory : IDeviceElementBrokerFactory<AppObjectAdapter>
	{
		public AppObjectAdapterFactory() { }

		public AppObjectAdapter CreateBrokerInstance(AppObject deviceElement)
		{
			return new AppObjectAdapter(deviceElement);
		}
	}
}
