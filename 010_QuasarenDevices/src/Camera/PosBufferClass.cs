using System;
using System.Collections.Generic;
using Quasaren.Common;

namespace Quasaren.Devices
{
    /// <summary>
    /// The text lines (POS receipts, plate readers, counters) shown over a camera's video: at
    /// most MaxLines, the oldest dropped first. A header line stays on top and is replaced by the
    /// next header line.
    /// </summary>
    [Serializable]
    public class PosBufferClass
    {
        public const int MaxLines = 20;

        private readonly List<PosListView> posBuffer = new List<PosListView>();
        private PosListView headerLine;
        private DateTime timestampPosBuffer = DateTime.MinValue;

        public List<PosListView> PosBuffer
        {
            get { return posBuffer; }
        }

        /// <summary>
        /// When a line was last added (or the buffer marked as updated).
        /// </summary>
        public DateTime TimestampPosBuffer
        {
            get { return timestampPosBuffer; }
        }

        public void UpdatePosBuffer()
        {
            timestampPosBuffer = DateTime.Now;
        }

        public void AddPosLine(PosListView newLine)
        {
            lock (posBuffer)
            {
                posBuffer.Add(newLine);
                int first = headerLine != null && posBuffer.Count > 0 && posBuffer[0] == headerLine ? 1 : 0;
                while (posBuffer.Count > MaxLines && posBuffer.Count > first)
                    posBuffer.RemoveAt(first);
                timestampPosBuffer = DateTime.Now;
            }
        }

        public void AddHeaderLine(PosListView newLine)
        {
            lock (posBuffer)
            {
                if (headerLine != null && posBuffer.Count > 0 && posBuffer[0] == headerLine)
                    posBuffer[0] = newLine;
                else
                    posBuffer.Insert(0, newLine);
                headerLine = newLine;
            }
        }
    }
}
