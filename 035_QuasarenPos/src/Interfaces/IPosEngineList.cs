namespace Quasaren.Pos
{
    /// <summary>
    /// A terminal in the list of the POS engine (Pos_engine).
    /// </summary>
    public interface IPosEngineList
    {
    }
}
