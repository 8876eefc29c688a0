/*
 * Update engine that is a watchdog element and can start an update form.
 */
using Quasaren.Common.Interfaces.WatchDog;

namespace Quasaren.Common.Interfaces.Update
{
    public interface IUpdate_Engine : IWatchDogElement
    {
        void StartFormUpdate();
    }
}
