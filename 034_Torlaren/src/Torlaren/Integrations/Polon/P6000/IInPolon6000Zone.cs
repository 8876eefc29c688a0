/*
 * Places an item in a zone through a parent Id and a zone number.
 */
namespace Torlaren.Integrations.Polon.P6000
{
    public interface IInPolon6000Zone
    {
        long ParentId { get; set; }
        int ZoneNb { get; set; }
    }
}
