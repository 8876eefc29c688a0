/*
 * Reads frames from an INBuffer2 one position at a time, starting two positions before the
 * buffer's LastAddFrame. Next returns the stream type of each DataFrame it reads and keeps that
 * frame for CurrentDataFrame and CurrentHeadFrame. When a read returns nothing and the position is
 * negative or has fallen more than BufforSize behind, Next re-anchors the scan through SetSource.
 */
using System;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.NBuffer;

namespace Quasaren.Devices.Camera
{
    public class BufferScan : IDisposable
    {
        public BufferScan(ref INBuffer2 buff)
        {

            SetSource(ref buff);
        }

        int posInBuff;
        INBuffer2 buffer;
        IDataItem currentItem;

        public IDataItem CurrentItem
        {
            get
            {
                return currentItem;
            }
        }

        DataFrame df = null;
        public HeadFrame CurrentHeadFrame
        {
            get { return df != null ? df.head : null; }
        }
        public DataFrame CurrentDataFrame
        {
            get
            {
                return (currentItem as DataFrame);
            }
        }

        public void SetSource(ref INBuffer2 buff)
        {
            buffer = buff;
            posInBuff = buffer.LastAddFrame - 2;
        }

        /// <summary>
        /// The position advances only when GetFrame returns an item, so a null read retries the
        /// same slot on the next call. Example: with BufforSize 50, last 200 and posInBuff 120, the
        /// gap of 80 exceeds 50, so the scan restarts at LastAddFrame - 2.
        /// </summary>
        public StreamType Next()
        {
            df = null;
            int last = 0;
            currentItem = buffer.GetFrame(posInBuff, ref last, false);
            if (currentItem != null)
            {
                posInBuff++;
                DataFrame d = (currentItem is DataFrame) ? currentItem as DataFrame : null;
                if (d != null)
                {
                    df = d;
                    return df.head.StreamType;
                }
            }
            else if ((posInBuff < 0) || ((last >= posInBuff) && ((last - posInBuff) > buffer.BufforSize)))
                SetSource(ref buffer);

            return StreamType.UnknownDataType;
        }


        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                buffer = null;
                currentItem = null;
                df = null;
                GC.SuppressFinalize(this);
            }
        }
    }
}
