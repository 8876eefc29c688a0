/*
 * Matches incoming panel frames against commands waiting for a reply. A sender wraps its commands
 * with getBlockObject and passes the result to WaitUntilEndOrExpired, which registers them in a
 * shared list and blocks. checkCmd takes a received frame, unpacks it when DSCTools reports it as
 * encapsulated, and hands each frame to every registered waiter that accepts it. One lock object
 * guards the list, so registration, matching and removal never overlap.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System.Collections.Generic;
using System.Threading;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class FrameResponseManager
    {
        List<BlockFunction> list = new List<BlockFunction>();

        object forControlObject = new object();

        public void WaitUntilEndOrExpired(BlockFunction[] args)
        {
            ManualResetEvent[] events = new ManualResetEvent[args.Length];

            for (int i = 0; i < args.Length; i++)
            {
                events[i] = args[i].manualEvent;
            }

            lock (forControlObject)
            {
                list.AddRange(args);//dodajemy w celu przyszłego sprawdzenia czy limity czasowe nie zostały przekroczone
            }

            // Waits at most 6000 ms for every event; the result is only logged, so callers learn
            // the outcome from each BlockFunction. WaitHandle.WaitAll accepts at most 64 handles.
            if (WaitHandle.WaitAll(events, 6000))
            {
                DisplayEngine.WriteLog("otrzyamno sygnał");
            }
            else
            {
                DisplayEngine.WriteLog("nie otrzymano sygnału");
            }

            // Entries are removed whether or not a reply came, so a later reply finds no waiter.
            lock (forControlObject)
            {
                foreach (var item in args)
                {
                    list.Remove(item);
                }
            }
        }
        public void checkCmd(FrameDSCPanel dscPc)
        {
            lock (forControlObject)
            {
                // Inner packets are matched one by one, so a waiter receives a single packet
                // rather than the wrapper.
                if (DSCTools.checkIfFrameIsEncapsulatedCmd(dscPc))// czy jest to pakiet encapsulated ktory zawiera wiele ramek
                {
                    EncapsulatedCmdForMultiplePackets obj = new EncapsulatedCmdForMultiplePackets(dscPc);

                    foreach (var dsc in obj.Packets)
                    {
                        DisplayEngine.WriteLog(DisplayTool.getStingValueFromArray(dsc.GetFrame()));
                        checkList(dsc);
                    }
                }
                else
                {
                    checkList(dscPc);
                }
            }
        }
        void checkList(FrameBaseDsc dscPc)
        {
            foreach (var item in list)
            {
                // Every waiter that accepts the frame gets it, so one frame can release several
                // commands.
                if (item.checkIfAppriateResponse(dscPc))
                {
                    item.resultFrame = dscPc;
                    item.Unblock(dscPc);
                }
            }
        }
        internal BlockFunction[] getBlockObject(FrameDSCPc[] cmd)
        {
            // This local list shadows the shared field; the new objects are registered only once
            // WaitUntilEndOrExpired is called.
            List<BlockFunction> list = new List<BlockFunction>();
            foreach (var item in cmd)
            {
                DisplayEngine.WriteLog("Before block");
                DisplayEngine.WriteLog(DisplayTool.getStingValueFromArray(item.GetFrame()));
                BlockFunction bl = new BlockFunction(item);
                list.Add(bl);
            }
            return list.ToArray();
        }
    }
}
