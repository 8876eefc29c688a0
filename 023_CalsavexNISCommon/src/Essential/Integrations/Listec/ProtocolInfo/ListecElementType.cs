namespace Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo
{
    /// <summary>
    /// The values are implicit, from 0 in declared order, so inserting a member renumbers all the
    /// ones after it.
    /// </summary>
    public enum ListecElementType : int
    {
        Controller,
        Line,
        Sensor,
        Zone,
        Input,
        Relay,
        Output
    }
}
