/*
 * Parents provider for AppObject that hands the lookup to the child's GetLogicalParents over the
 * given collection, where AppObjectParentsProvider uses GetParents instead.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO;
using Calsavex.NIS.Common.QUASARENControls;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Entities;
namespace Calsavex.NIS.Common.Helpers
{
	public class AppObjectByLogicalParentsProvider : IParentsProvider<AppObject>
	{
		public IEnumerable<AppObject> GetParents(AppObject child, IEnumerable<AppObject> collection)
		{
			return child.GetLogicalParents(collection);
		}
	}
}
