/*
 * Adds one integer, StorageTimeInDay, to Settings; IEventImagesModule.UpdateSettings takes this
 * type.
 */
namespace Quasaren.CalviMex.CommonInterfaces
{
    using VSS.Common.ServiceStatus;

    public interface EventModuleSettings : Settings
    {
        int StorageTimeInDay { get; set; }
    }
}
