/*
 * Opens the events window in client applications; it adds no settings, so Details stays empty.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ShowEventsWindowReaction : ApplicationReaction
    {
        public ShowEventsWindowReaction() { }
    }
}
