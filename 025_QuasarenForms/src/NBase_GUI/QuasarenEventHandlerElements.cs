using System;
using System.Collections.Generic;

namespace Quasaren.Base
{
    /// <summary>
    /// Window handles of the event pop-up message boxes now open (NMessageBox shown with
    /// IsOnEventsActiveWindowList); callers lock the list itself.
    /// </summary>
    public static class QuasarenEventHandlerElements
    {
        public static readonly List<IntPtr> EventsPopupMessageWindowsHandlersList = new List<IntPtr>();
    }
}
