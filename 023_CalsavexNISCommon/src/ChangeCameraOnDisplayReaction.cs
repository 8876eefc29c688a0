/*
 * Switches a panel display to another camera stream by sending an application command. The Stream
 * object is resolved from StreamId just before sending.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ChangeCameraOnDisplayReaction : ApplicationReaction
    {
        public long PanelId { get; set; }
        public long StreamId { get; set; }
        public Stream Stream { get; set; }
        public int MonitorNb { get; set; }

        public ChangeCameraOnDisplayReaction()
        {

        }

        public override void Execute(object source)
        {
            // When StreamId does not resolve to a Stream, this sets null, and the command is still
            // sent.
            this.Stream = AppObjects.Instance.GetAppObjectById(StreamId) as Stream;
            base.Execute(source);
        }

    }
}
