/*
 * Contract with one method that returns a data-reader communication object.
 */
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;

namespace Calsavex.NIS.Client.Devices.TextReader
{
    interface IConfigurator
    {
        DataReaderCommunicationBase GetCommunicationObject();
    }
}
