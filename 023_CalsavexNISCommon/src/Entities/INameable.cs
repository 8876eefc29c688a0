/*
 * Any object with a name that can be read and set.
 */
namespace Calsavex.NIS.Common.Entities
{
    public interface INameable
    {
        string Name { get; set; }
    }
}
