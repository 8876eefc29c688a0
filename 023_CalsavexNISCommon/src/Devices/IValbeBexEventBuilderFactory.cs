/*
 * Creates an event builder for a given ValbeBex controller.
 */
using ZENRIREN.Entities;

namespace Calsavex.NIS.Common.Devices
{
    public interface IValbeBexEventBuilderFactory
    {
        IValbeBexEventBuilder CreateEventBuilder(IValbeBexController controller);
    }
}
