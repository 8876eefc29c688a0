/*
 * Contract with one method that returns a PackageBuilderBase object.
 */
using Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader;

namespace Calsavex.NIS.Client
{
    interface IPackageBuilder
    {
        PackageBuilderBase GetSeparatorObject();
    }
}
