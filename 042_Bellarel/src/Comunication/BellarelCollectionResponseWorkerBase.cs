using Bellarel.Common;
using Bellarel.Comunication.TCPFrame;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Bellarel.Comunication
{
    /// <summary>
    /// Hands the frames read from the manager on, one at a time and in the order they came, to
    /// MessageReceived on its own thread, so the reading thread never waits for a handler. Stop
    /// ends the thread; frames still queued are dropped.
    /// </summary>
    public class BellarelCollectionResponseWorkerBase
    {
        private readonly IBellarelLogger Logger;
        private readonly BlockingCollection<TCPFrameBase> frames = new BlockingCollection<TCPFrameBase>();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        public event EventHandler<BellarelFrameEventArgs> MessageReceived;

        public BellarelCollectionResponseWorkerBase(IBellarelLogger l)
        {
            Logger = l;
        }

        public void Start()
        {
            var worker = new Thread(Work);
            worker.IsBackground = true;
            worker.Name = "Bellarel responses";
            worker.Start();
        }

        public void Stop()
        {
            stop.Cancel();
        }

        public void Add(TCPFrameBase frame)
        {
            if (!stop.IsCancellationRequested)
                frames.Add(frame);
        }

        private void Work()
        {
            try
            {
                foreach (var frame in frames.GetConsumingEnumerable(stop.Token))
                {
                    try
                    {
                        MessageReceived?.Invoke(this, new BellarelFrameEventArgs("Received", frame));
                    }
                    catch (Exception ex)
                    {
                        Logger?.Error("Response handling error", new BellarelExceptionFrameEventArgs(frame, ex));
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
