/*
 * Watchdog contracts. Each element holds a settable status and a start call. The engine holds a
 * devices container and is started and stopped with bool results.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.WatchDog;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common.Interfaces.WatchDog
{
    public interface IWatchDogElement
    {
        WatchDogStatusElement WatchDogStat { get; set; }
        void WatchDogStart();
    }

    public interface IWatchDog_Engine: IInit
    {
        WatchDogStatus WatchDogStatus { get; }
        IDevicesContainer DevicesIp { get; set; }
        bool Start();
        bool Stop();
    }
}
