/*
 * Builds a grid row from an endpoint and an active flag: the port as text and a translated open or
 * close label.
 */
using Calsavex.NIS.Client.Converters;
using System.Net;

namespace Calsavex.NIS.Client
{
    public class DataGridSNMPRow
    {
        public string Port { get; set; }
        public string OpenClose { get; set; }
        public DataGridSNMPRow(IPEndPoint end, bool active)
        {
            Port = end.Port.ToString();
            OpenClose = active ? Translation.dictionary.Instance["open"] : Translation.dictionary.Instance["close"];
        }
    }
}
