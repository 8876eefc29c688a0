/*
 * Line kind: addressed 0 or conventional 1.
 */
namespace Calsavex.NIS.Common
{
    public enum Polon6000LineType
    {
        AddressedLine = 0,
        ConventionalLine = 1
    }
}
