using System;
using System.Timers;
using Client.Core.Essential;

namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// Watches how long the console has had no keyboard or mouse input and tells, once per idle
    /// spell, when the logged user's group limits pass: the lock after TimeIdle minutes and the
    /// logout after TimeIdleLogout minutes, each only where the group enables it. It checks once a
    /// second from the operator's login until nobody is logged in.
    /// </summary>
    public class IdleTimeWatcher
    {
        private readonly IdleTimeFinder finder = new IdleTimeFinder();
        private readonly Timer timer = new Timer(1000);
        private bool lockTold;
        private bool logoutTold;

        public IdleTimeWatcher()
        {
            timer.Elapsed += (sender, e) => Check();
        }

        internal event EventHandler<InactivityEffect> IdleTimeout;

        public void OperatorLoggedIn()
        {
            lockTold = false;
            logoutTold = false;
            timer.Start();
        }

        private void Check()
        {
            LoggedUser user = LoggedUser.Instance;
            if (!user.IsLogged)
            {
                timer.Stop();
                return;
            }
            TimeSpan idle = finder.GetIdleTimeSpan();
            lockTold = lockTold && idle >= TimeSpan.FromMinutes(user.TimeIdle);
            logoutTold = logoutTold && idle >= TimeSpan.FromMinutes(user.TimeIdleLogout);
            if (user.EnabledIdleTimeLogout && !logoutTold && idle >= TimeSpan.FromMinutes(user.TimeIdleLogout))
            {
                logoutTold = true;
                IdleTimeout?.Invoke(this, InactivityEffect.Logout);
            }
            else if (user.EnabledIdleTime && !lockTold && idle >= TimeSpan.FromMinutes(user.TimeIdle))
            {
                lockTold = true;
                IdleTimeout?.Invoke(this, InactivityEffect.Lock);
            }
        }
    }
}
