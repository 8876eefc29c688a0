/*
 * Communication state with Unknown at 0, so the default is Unknown.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.PanelComponents
{
    public enum PanelComponentCommunication : int
    {
        Unknown = 0,
        OK = 1,
        NotOk = 2
    }
}
