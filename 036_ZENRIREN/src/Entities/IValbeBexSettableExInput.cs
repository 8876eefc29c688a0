namespace ZENRIREN.Entities
{
    /// <summary>
    /// An input on the extension board; its settings go out with the extension command.
    /// </summary>
    public interface IValbeBexSettableExInput : IValbeBexSettableInput
    {
    }
}
