/*
 * Connection state with Unknown at 0, so the default is Unknown.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.PanelComponents
{
    public enum PanelComponentConnected : int
    {
        Unknown = 0,
        Connected = 1,
        NotConnected = 2
    }
}
