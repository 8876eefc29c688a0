/*
 * Frame buffer contract. Frames enter through AddFrame or through a data item obtained from
 * UseDataItem. They leave by frame number, as the last full frame, or as the first or last frame.
 * The NoIncrement variants sit beside a separate IncrementLastAddFrame call, and LastAddFrame
 * reports the resulting counter.
 */
using System;
using Quasaren.Common.Base.Accounts;

namespace Quasaren.Common.Interfaces.NBuffer
{
    public interface INBuffer2
    {
        void AddFrame(ref byte[] buff, int size);
        void AddFrame(IDataItem fram);
        void AddFrameNoIncrement(Interfaces.NBuffer.IDataItem fram);
        int BufforSize { get; set; }

        /// <summary>
        /// The GetFrame overloads differ by their arguments. A bool third argument returns an
        /// IDataItem, an int third argument returns raw bytes, and the two-argument form returns
        /// bytes and fills sizeF by reference.
        /// </summary>
        IDataItem GetFrame(int nrFrame, ref int NextFrame, bool test);
        IDataItem GetLastFullFrame(int nrFrame);
        IDataItem GetLastFrame();
        IDataItem GetFirstFrame();

        byte[] GetFrame(int nrFrame, ref int NextFrame, int Nop);
        byte[] GetFrame(int nrFrame, ref int sizeF);
        double IsFreeProcent(int nrFrame);
        double IsFreeProcent();
        int LastAddFrame { get; }
        int LastAddFullFrame { get; }
        long LastGetStamp { get; set; }
        int TotalBuffSize { get; }
        int TotalSize { get; }

        IDataItem UseDataItem();

        IDataItem UseDataItemNoIncrement();
        void IncrementLastAddFrame();
        void WaitForFrame(uint nrFrame);
        void ClearStamp();
        void Clear();
        void ClearData();

        int FirstFrame { get; }
        TimeSpan TimeRange { get; }

        /// <summary>
        /// Zwraca tablice IDataItem o wielkosci buffora
        /// </summary>
        Interfaces.NBuffer.IDataItem[] Buffor { get; }

    }
}
