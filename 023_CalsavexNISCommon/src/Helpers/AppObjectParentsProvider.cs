/*
 * Parents provider for AppObject that returns whatever the child's GetParents yields when searched
 * against the supplied collection.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO;
namespace Calsavex.NIS.Common.Helpers
{
	public class AppObjectParentsProvider : IParentsProvider<AppObject>
	{
		public IEnumerable<AppObject> GetParents(AppObject child, IEnumerable<AppObject> collection)
		{
			return child.GetParents(collection);
		}
	}
}
