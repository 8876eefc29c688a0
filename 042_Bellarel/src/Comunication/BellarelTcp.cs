/*
 * Wraps a device protocol over TCP: each request method asks Builder for a frame, hands it to
 * AddMessageToSend, and reports whether it was queued in a BellarelSendingTaskResult. The
 * build-and-queue step runs on a worker task that the calling thread blocks on, so every returned
 * Task is already complete, and failures are logged through Logger. Replies are not read by the
 * request methods. Where a reply is needed, the code reads shared state: the
 * ActualisationDeviceTypeFrame field, or frames taken from ActualiseFrames and filtered by message
 * type and device address. GetAllElements chains a device-type query, range and GPS-path alarm
 * queries and description lookups into a list of device nodes, each with its sensor and control
 * points.
 */
using Bellarel.Common;
using Bellarel.Common.Nodes;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace Bellarel.Comunication
{
    public class BellarelTcp : BellarelTcpBase
    {
        /// <summary>
        /// Pause in milliseconds after each request that built a frame, whether or not it was
        /// queued. Back-to-back calls from one thread are therefore at least 200 ms apart.
        /// </summary>
        private int threadSleep = 200;

        /// <summary>
        /// All logging in this class goes through Logger?., so when Logger is null, failures are
        /// still returned in results but nothing is logged.
        /// </summary>
        public BellarelTcp(IBellarelLogger l) : base(l)
        {
        }
        /// <summary>
        /// Queues a version request. The result only says whether AddMessageToSend accepted the
        /// frame; no reply is awaited. Any answer has to be handled where incoming frames are
        /// processed.
        /// </summary>
        public Task<BellarelSendingTaskResult> AskForVersion()
        {
            // Declared outside the worker so the logging after Wait can tell whether a frame was
            // built.
            TCPFrameBase f = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            // The worker builds and queues the frame. Its own catch turns any exception into a
            // failed result carrying the exception and a description.
            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    f = Builder.VersionPackage();
                    // When the builder returns null, nothing is queued, no sleep happens, and res
                    // keeps the value it was created with.
                    if (f != null)
                    {
                        // Only a true return replaces res with a completed result. A false return
                        // only sets Desc on the initial object.
                        if (AddMessageToSend(f))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in asking version";

                        }

                        // Runs after the queue attempt on both branches, so the caller is held for
                        // threadSleep ms even when queueing failed.
                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in asking version");
                }

            }
                                        );
            try
            {
                // Blocks the calling thread until the worker ends. Reads of f and res after this
                // see the worker's last assignments.
                taskA.Wait();
            }
            catch (Exception ex)
            {
                // Wait wraps a faulted task's exception in an AggregateException. This marks the
                // result failed and keeps that wrapper as its exception.
                res.IsCempleted = false;
                res.BellarelException = ex;
            }

            // Failed results are logged with the frame when one was built. Otherwise the exception
            // and Desc are logged without a frame, since this request has no device number.
            if (!res.IsCempleted)
            {
                if (f != null)
                    Logger?.Error("AskForVersion error", new Common.BellarelExceptionFrameEventArgs(f, res.BellarelException, res.Desc));
                else
                    Logger?.Error("AskForVersion error", new Common.BellarelExceptionEventArgs(res.BellarelException, res.Desc));
            }

            // The work is already done, so this hands back a completed task, and awaiting it never
            // yields.
            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a communication-status request for one device, following the same build, queue,
        /// sleep and wait pattern as AskForVersion. Here the result starts as an explicit failure,
        /// so a null frame or a refused queue reports IsCempleted false.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetCommStatus(int device)
        {
            var r = new BellarelSendingTaskResult(false);

            TCPFrameBase frame = null;

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    // frame is captured by the worker and read after Wait to choose the log
                    // arguments.
                    frame = Builder.GetCommStatus(device);
                    if (frame != null)
                    {


                        if (AddMessageToSend(frame))
                        {
                            r = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            r.Desc = "Error in getting communication status";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    r = new BellarelSendingTaskResult(false, ex, "Error in getting communication status");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                r.IsCempleted = false;
                r.BellarelException = ex;

            }

            if (!r.IsCempleted)
            {
                // With no frame, the device number is logged instead, so the failure can still be
                // traced to its target.
                if (frame != null)
                    Logger?.Error("GetCommStatus error", new Common.BellarelExceptionFrameEventArgs(frame, r.BellarelException, r.Desc));
                else
                    Logger?.Error("GetCommStatus error", new Common.BellarelExceptionDeviceEventArgs(device, r.BellarelException, r.Desc));
            }

            return Task.FromResult(r);
        }
        /// <summary>
        /// After a connection is made, sends a device-type query for device -1 and waits for it.
        /// That is up to about 2000 ms of polling plus the 200 ms pause. The returned result is not
        /// used.
        /// </summary>
        protected override void AfterConnect()
        {
            GetDeviceType(-1);
        }
        /// <summary>
        /// Looks up a device number in AvailableDevices and returns false while that list is null.
        /// Number.Value throws InvalidOperationException for an entry whose Number is null.
        /// </summary>
        public bool CheckIfDeviceExists(int device)
        {
            if (AvailableDevices == null)
                return false;

            return AvailableDevices.Any(x => x.Number.Value == device);
        }
        /// <summary>
        /// True only when some entry has both the device number and the type. Example: with device
        /// 3 listed as type 5, (3, 5) gives true, (3, 6) gives false, and (4, 5) gives false
        /// because device 4 is not listed.
        /// </summary>
        public bool CheckIfDeviceTypeIsOk(int device, int type)
        {
            if (CheckIfDeviceExists(device))
            {
                if (AvailableDevices.Any(x => x.Number.Value == device && x.Type == type))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Queues a device-type request and, when waitFor is true, spins until
        /// ActualisationDeviceTypeFrame becomes non-null or 2000 ms pass. The field is set
        /// elsewhere. This method does not clear it, so a value left from an earlier reply ends the
        /// wait at once. GetAllElements clears it before calling.
        /// </summary>
        protected Task<BellarelSendingTaskResultDeviceType> GetDeviceType(int device, bool waitFor = true)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResultDeviceType res = new BellarelSendingTaskResultDeviceType();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The start time is taken before the frame is built, so the 2000 ms budget
                    // includes building and queueing.
                    System.DateTime actDate = DateTime.Now;

                    frame = Builder.GetDeviceType(device);
                    if (frame != null)
                    {


                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResultDeviceType(true);

                            // With waitFor false, the field is read straight away, so
                            // DeviceTypeResp is only filled when a reply was already stored.
                            if (waitFor)
                            {
                                // Busy loop with no sleep, so it keeps one thread fully occupied
                                // for up to 2000 ms while no reply is stored.
                                while (!BellarelHelper.IsTimeout(actDate, 2000, DateTime.Now))
                                {
                                    if (ActualisationDeviceTypeFrame != null)
                                        break;
                                }
                            }

                            // Copied even after a timeout, so DeviceTypeResp is null when no reply
                            // arrived, while IsCempleted stays true because the frame was queued.
                            res.DeviceTypeResp = ActualisationDeviceTypeFrame;
                        }
                        else
                        {
                            res.Desc = "Error in getting device type";
                        }

                        // The pause comes after the wait, so a call with waitFor can block for
                        // about 2200 ms in total.
                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResultDeviceType(false, ex, "Error in getting device type");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                // A faulted worker is reported through the same result object the caller receives,
                // with the AggregateException from Wait.
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetDeviceType error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetDeviceType error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a diagnostic-alarm request for one device. Success means the frame was accepted
        /// for sending, not that alarms were received.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetDiagAlarm(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetDiagAlarm(device);
                    if (frame != null)
                    {
                        // A refused queue leaves res as the default-constructed result with only
                        // Desc set.
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting diagnostic alarm";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    // Replacing res here drops any earlier assignment. The exception and the fixed
                    // description become the reported failure.
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting diagnostic alarm");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                // The frame variant is chosen whenever the builder returned a frame, even if the
                // exception came later, from AddMessageToSend.
                if (frame != null)
                    Logger?.Error("GetDiagAlarm error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetDiagAlarm error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a sensor-alarm request for one device and sensor. Both numbers are passed to
        /// Builder.GetSensorAlarm unchanged.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetSensorAlarm(int device, int sen)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetSensorAlarm(device, sen);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting sensor alarm";
                        }

                        // Applies to this request the same threadSleep spacing as the other
                        // request methods.
                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting sensor alarm");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                // Only the device number goes into the frameless log entry, so the sensor number
                // is missing when no frame was built.
                if (frame != null)
                    Logger?.Error("GetSensorAlarm error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetSensorAlarm error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a request for a device's full sensor-alarm list, in the same way as the
        /// single-sensor form but without a sensor number.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetSensorAlarmList(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetSensorAlarmList(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting sensor alarms";
                        }

                        // Holds the calling thread for threadSleep ms after any built frame, so
                        // polling many devices in a row costs at least 200 ms each.
                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting sensor alarms");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetSensorAlarmList error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetSensorAlarmList error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a shunt request for one device and sensor. The result reports only whether the
        /// frame was accepted for sending.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetShunt(int device, int sen)
        {
            TCPFrameBase frame = null;

            // Created before the worker starts so the code after Wait always has an object to
            // inspect, even if the worker never assigns one.
            BellarelSendingTaskResult res = new BellarelSendingTaskResult();
            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetShunt(device, sen);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting shunt";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting shunt");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetShunt error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetShunt error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a shunt-setting frame. Builder.SetShunt receives mask and state unchanged, and
        /// any rules about how they combine are applied there.
        /// </summary>
        public Task<BellarelSendingTaskResult> SetShunt(int device, int sen, ShuntMonitoringSource mask, ShuntMonitoringSource state)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.SetShunt(device, sen, mask, state);
                    if (frame != null)
                    {
                        // A true return only means the frame was queued. Whether the device
                        // applied the new shunt state is not checked here.
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in setting shunt state";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    // Builder exceptions are caught too, for example ones raised for an unusable
                    // mask or state, and reported as this failure.
                    res = new BellarelSendingTaskResult(false, ex, "Error in setting shunt state");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("SetShunt error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("SetShunt error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a request for the shunt list of one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetShuntList(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetShuntList(device);
                    if (frame != null)
                    {


                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting shunts";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting shunts");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetShuntList error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetShuntList error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a frame built from the given shunt list. The list goes to Builder.SetShuntList as
        /// passed, so how a null or empty list is handled is decided there.
        /// </summary>
        public Task<BellarelSendingTaskResult> SetShuntList(int device, List<ShuntListElement> list)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {

                    frame = Builder.SetShuntList(device, list);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in setting shunts";
                        }

                        // The pause applies to this batched write as well, once per call rather
                        // than once per list element.
                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in setting shunts");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("SetShuntList error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("SetShuntList error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a standby query. There is no device number, so a failure without a frame is
        /// logged with plain exception arguments.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetStandBy()
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetStandBy();
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting standby";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting standby");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetStandBy error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetStandBy error", new Common.BellarelExceptionEventArgs(res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a database-version request for one device. The outcome only covers queueing.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetDataBaseVersion(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetDataBaseVersion(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting database version";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting database version");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetDataBaseVersion error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetDataBaseVersion error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a control-in-use request for one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetControlInUse(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetControlInUse(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting control in use";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting control in use");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetControlInUse error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetControlInUse error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a request for one control output. device, point and s are all passed through to
        /// Builder.GetControlOutput.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetControlOutput(int device, int point, bool s)
        {
            TCPFrameBase frame = null;

            // Starts as an explicit failure, so a null frame reports IsCempleted false rather than
            // relying on the default constructor.
            BellarelSendingTaskResult res = new BellarelSendingTaskResult(false);

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetControlOutput(device, point, s);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting control output";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting control output");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetControlOutput error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetControlOutput error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Builds the control-outputs frame and fills it from points: PointsControl is set to the
        /// element count, then each element is added in list order. Example: three elements give
        /// PointsControl 3 and three AddElem calls.
        /// </summary>
        public Task<BellarelSendingTaskResult> SetControlOutputs(int device, List<PointListElement> points)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult(false);

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The frame comes from the same builder call as GetControlOutputs and is then
                    // filled in here.
                    frame = Builder.GetControlOutputs(device);
                    // If the builder returns a frame that is not a ControlOutputsFrame, the
                    // as-cast yields null. The member access then throws, and the catch reports
                    // the failure.
                    if (frame != null)
                    {
                        (frame as ControlOutputsFrame).PointsControl = points.Count;
                        // A null points list throws at the Count read before any element is added,
                        // and that is reported as a failed result.
                        foreach (var elem in points)
                        {
                            (frame as ControlOutputsFrame).AddElem(elem);
                        }

                        // The frame is queued only after every element has been added, so a
                        // failure part-way through the list sends nothing.
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in setting state on control outputs";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in setting state on control outputs");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetControlOutputs error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetControlOutputs error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a request for all control outputs of one device, using the builder frame
        /// unchanged.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetControlOutputs(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetControlOutputs(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting control outputs";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting control outputs");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetControlOutputs error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetControlOutputs error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a filter-alarm request for one device and sensor.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetFilterAlarm(int device, int sen)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetFilterAlarm(device, sen);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting filtered alarm";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting filtered alarm");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetFilterAlarm error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetFilterAlarm error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a request for all filter alarms of one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetFilterAlarms(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetFilterAlarms(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting filter alarms";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting filter alarms");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetFilterAlarms error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetFilterAlarms error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a mate-state query. Like AskForVersion and GetStandBy, it has no device, so a
        /// frameless failure is logged without one.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetMateState()
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetMateState();
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting mate state";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting mate state");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetMateState error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetMateState error", new Common.BellarelExceptionEventArgs(res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a pre-alarm request for one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetPreAlarms(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetPreAlarms(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting pre alarms";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting pre alarms");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetPreAlarms error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetPreAlarms error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Unlike the request methods, this returns the reply frame itself rather than a result
        /// object, or null when no reply arrives. Errors are only logged, never passed back.
        /// </summary>
        public RangeAlarmsFrame GetRangeAlarms(int device)
        {
            RangeAlarmsFrame frame = null;
            RangeAlarmsFrame result = null;

            // The clock starts before the worker is scheduled, so the 10000 ms limit also covers
            // building and queueing the request.
            System.DateTime actdate = DateTime.Now;
            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    // frame holds the request; result takes the reply once a matching one
                    // arrives and stays null when none does.
                    frame = Builder.GetRangeAlarms(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            TCPFrameBase f = null;
                            // Waits up to 10000 ms for this device's range-alarm reply. The
                            // loop ends when a matching frame is taken, the time runs out or the
                            // connection drops.
                            while (f == null)
                            {
                                // A disconnect ends the wait before the timeout, leaving result
                                // null.
                                if (!IsConnected || BellarelHelper.IsTimeout(actdate, 10000, DateTime.Now))
                                {
                                    break;
                                }
                                else
                                    if (ActualiseFrames.TryTake(out f, 100))
                                {

                                    // A reply is accepted only if it is a RangeAlarmsFrame with
                                    // the range-alarms message type and this device's address.
                                    // Anything else is put back.
                                    var a = f as RangeAlarmsFrame;
                                    if (a != null)
                                    {
                                        if (a.MessageType == MessageType.NM_MT_LRANGE_ALARMS)
                                        {
                                            if (a.DeviceAddress == device)
                                            {

                                                result = a;
                                                // With f now set, the while condition fails and the
                                                // loop exits.
                                                continue;
                                            }
                                        }
                                    }
                                    // Non-matching frames are returned to ActualiseFrames so other
                                    // readers can still take them. Clearing f keeps the loop
                                    // running.
                                    ActualiseFrames.TryAdd(f, 100);
                                    f = null;
                                    continue;
                                }
                            }
                        }

                        // Also runs after a timeout, so a call with no reply takes about 10200 ms.
                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged and result stays null, so the caller cannot tell a
                    // failure from a missing reply.
                    if (frame != null)
                        Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionFrameEventArgs(frame, ex, "Error in getting range alarms"));
                    else
                        Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionDeviceEventArgs(device, ex, "Error in getting range alarms"));
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                // Covers a fault escaping the worker. The same log text is used as inside the
                // worker.
                if (frame != null)
                    Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionFrameEventArgs(frame, ex, "Error in getting range alarms"));
                else
                    Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionDeviceEventArgs(device, ex, "Error in getting range alarms"));
            }

            return result;
        }
        /// <summary>
        /// Sends a GPS-path alarm request for one device and returns the matching reply frame, or
        /// null when none arrives within 10000 ms or the connection drops. Errors are only logged.
        /// </summary>
        public GraphPathAlarmsFrame GetGraphAlarms(int device)
        {
            GraphPathAlarmsFrame frame = null;
            GraphPathAlarmsFrame result = null;

            // Taken before the worker starts, so the timeout includes frame building.
            System.DateTime actdate = DateTime.Now;
            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetGraphAlarms(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            TCPFrameBase f = null;
                            // Same rule as in GetRangeAlarms: the loop ends on a matching
                            // GPS-path reply, after 10000 ms or on disconnect.
                            while (f == null)
                            {
                                if (!IsConnected || BellarelHelper.IsTimeout(actdate, 10000, DateTime.Now))
                                {
                                    break;
                                }
                                else
                                    if (ActualiseFrames.TryTake(out f, 100))
                                {

                                    // Only a GraphPathAlarmsFrame with the GPS-path message type
                                    // and the requested device address is kept. Every other frame
                                    // is returned to ActualiseFrames.
                                    var a = f as GraphPathAlarmsFrame;
                                    if (a != null)
                                    {
                                        if (a.MessageType == MessageType.NM_MT_GPS_PATH_ALARMS)
                                        {
                                            if (a.DeviceAddress == device)
                                            {

                                                // Keeps the received reply; the non-null f then
                                                // ends the loop.
                                                result = a;
                                                continue;
                                            }
                                        }
                                    }
                                    ActualiseFrames.TryAdd(f, 100);
                                    f = null;
                                }
                            }
                        }

                        // Runs whether a reply was found or the wait ended, adding threadSleep ms
                        // to every call that built a frame.
                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    if (frame != null)
                        Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionFrameEventArgs(frame, ex, "Error in getting range alarms"));
                    else
                        Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionDeviceEventArgs(device, ex, "Error in getting range alarms"));
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                if (frame != null)
                    Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionFrameEventArgs(frame, ex, "Error in getting range alarms"));
                else
                    Logger?.Error("GetRangeAlarms error", new Common.BellarelExceptionDeviceEventArgs(device, ex, "Error in getting range alarms"));
            }

            // Null when no frame was built, the queue refused it, no matching reply came, or an
            // exception was logged.
            return result;
        }
        /// <summary>
        /// Queues a sensor-in-use request for one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetSensorInUse(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetSensorInUse(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting sensor in use";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting sensor in use");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetSensorInUse error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetSensorInUse error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a sensor-trouble request for one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetSensorTrouble(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetSensorTrouble(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting sensor trouble";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting sensor trouble");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetSensorTrouble error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetSensorTrouble error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));
            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a device-summary request for one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetSummaryDevice(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetSummaryDevice(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting summary device";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting summary device");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetSummaryDevice error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetSummaryDevice error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));

            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Queues a device-summary-in-use request for one device.
        /// </summary>
        public Task<BellarelSendingTaskResult> GetSummaryDeviceInUse(int device)
        {
            TCPFrameBase frame = null;

            BellarelSendingTaskResult res = new BellarelSendingTaskResult();

            Task taskA = Task.Factory.StartNew(() =>
            {
                try
                {
                    frame = Builder.GetSummaryDeviceInUse(device);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            res = new BellarelSendingTaskResult(true);
                        }
                        else
                        {
                            res.Desc = "Error in getting summary device in use";
                        }

                        Thread.Sleep(threadSleep);
                    }
                }
                catch (Exception ex)
                {
                    res = new BellarelSendingTaskResult(false, ex, "Error in getting summary device in use");
                }

            }
                                        );
            try
            {
                taskA.Wait();
            }
            catch (Exception ex)
            {
                res.IsCempleted = false;
                res.BellarelException = ex;

            }

            if (!res.IsCempleted)
            {
                if (frame != null)
                    Logger?.Error("GetSummaryDeviceInUse error", new Common.BellarelExceptionFrameEventArgs(frame, res.BellarelException, res.Desc));
                else
                    Logger?.Error("GetSummaryDeviceInUse error", new Common.BellarelExceptionDeviceEventArgs(device, res.BellarelException, res.Desc));


            }

            return Task.FromResult(res);
        }
        /// <summary>
        /// Turns a device-type reply into device nodes. Any frame that is not a DeviceTypeFrame,
        /// including null, gives an empty list.
        /// </summary>
        private List<BellarelDeviceNode> BuildDevies(FrameBase frame)
        {
            var ret = new List<BellarelDeviceNode>();

            if (frame as DeviceTypeFrame != null)
            {
                /* DevicesUsed */
                BellarelDeviceNode elem = null;
                foreach (DeviceTypeSimpleElem p in (frame as DeviceTypeFrame).Elements)
                {
                    // Elements whose Type is 65535 or whose Number is null are skipped. Example:
                    // (Number 2, Type 7), (Number null, Type 3) and (Number 4, Type 65535) yield
                    // one node, for device 2 with type 7.
                    if (p.Type != 65535)
                    {
                        if (p.Number != null)
                        {
                            // A null Type becomes -1. The alarm and point totals are copied so
                            // GetAllElements knows how many points to enumerate.
                            elem = new BellarelDeviceNode(p.Number.Value, p.Type ?? -1);
                            elem.TotalAlarms = p.TotalAlarms;
                            elem.TotalDiagAlarms = p.TotalDiagAlarms;
                            elem.TotalPoints = p.TotalPoints;
                            if (elem != null)
                                ret.Add(elem);
                        }
                        
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Fills AllElements with every device from a device-type reply, including its sensor
        /// points, control points and name, and returns a completed task holding true only when the
        /// whole walk finished while connected. The calling thread blocks for the whole walk.
        /// AllElements is an empty list on any failure.
        /// </summary>
        public Task<bool?> GetAllElements(out List<BellarelDeviceNode> AllElements)
        {
            System.DateTime actdate = DateTime.Now;
            // Holds the device list built from the reply. The continuation reads it through
            // taskA.Result.
            Task<List<BellarelDeviceNode>> taskA = null;
            List<BellarelDeviceNode> nodes = new List<BellarelDeviceNode>();

            Task wcont1 = null;
            // Shared by both tasks and the catch. The value read after WaitAll becomes the task
            // result.
            bool? _result = false;
            try
            {
                // Cleared before the request goes out, so the reply to it is not wiped.
                ActualisationDeviceTypeFrame = null;

                // The outer task sends a device-type request for -1 and then polls for the stored
                // reply. It returns null on timeout and on disconnect, so the continuation
                // reports failure for both.
                taskA = Task<List<BellarelDeviceNode>>.Factory.StartNew(() =>
                {
                    // This call itself waits up to about 2200 ms for the reply.
                    GetDeviceType(-1);

                    // Gives the reply a further second to be stored before polling starts.
                    Thread.Sleep(1000);

                    // Polls every 10 ms. Because actdate is the method's entry time, the time
                    // already spent in GetDeviceType and the sleep counts against the 10000 ms
                    // limit.
                    while (ActualisationDeviceTypeFrame == null)
                    {
                        
                        if (!IsConnected)
                        {
                            break;
                        }

                        // Example: if the method was entered at t=0, the poll gives up once 10000
                        // ms have passed. It returns null, which the continuation treats as
                        // failure.
                        if (BellarelHelper.IsTimeout(actdate, 10000, DateTime.Now))
                        {
                            ActualisationDeviceTypeFrame = null;

                            // Null fails the check in the continuation, so _result stays
                            // false and AllElements comes back empty.
                            return null;
                        }

                        System.Threading.Thread.Sleep(10);
                    }

                    // A disconnect that ended the polling loop is reported as null, the same as a
                    // timeout.
                    if(!IsConnected)
                    {
                        _result = false;
                        return null;
                    }

                    // ActualisationDeviceTypeFrame is read again here, after the loop saw it
                    // non-null.
                    return BuildDevies(ActualisationDeviceTypeFrame);
                });

                // Runs after the first task finishes and does the slow per-device work. Each
                // device costs two reply waits plus one description lookup per point.
                wcont1 = taskA.ContinueWith((res) =>
                {
                    // Disconnected before the walk starts: returns null and reports false.
                    if (!IsConnected)
                    {
                        nodes = new List<BellarelDeviceNode>();
                        _result = false;
                        return null;
                    }

                    // Null from the first task means a disconnect or timeout while polling; it reports false
                    // without building nodes.
                    if (res.Result != null)
                    {

                        // Iterates over the device list returned by the first task. A disconnect
                        // breaks out of the whole device loop, and the later connection check then
                        // discards everything.
                        for (int j = 0; j < taskA.Result.Count; j++)
                        {
                            if (!IsConnected)
                            {
                                break;
                            }


                        var nodes3 = new List<SensorNodeElement>();
                        var nodes6 = new List<NodeElement>();
                        // Devices without a DeviceAddress are left without points or name.
                        if (taskA.Result[j].DeviceAddress.HasValue)
                        {
                            // Both requests run one after the other, each waiting up to 10000 ms.
                            // A null result just means this device gets no range or position data.
                            RangeAlarmsFrame Ranges = GetRangeAlarms(taskA.Result[j].DeviceAddress.Value);
                            GraphPathAlarmsFrame Graphs = GetGraphAlarms(taskA.Result[j].DeviceAddress.Value);

                            // Sensor points are numbered from 1 up to TotalAlarms inclusive.
                            // Example: TotalAlarms 3 gives points 1, 2 and 3, and TotalAlarms 0
                            // gives none.
                            for (int i = 1; i <= taskA.Result[j].TotalAlarms; i++)
                            {
                                if (!IsConnected)
                                {
                                    break;
                                }

                                    // Times each point's work. The elapsed milliseconds are
                                    // written to the console after the node is added.
                                    System.Diagnostics.Stopwatch s = new Stopwatch();
                                    s.Start();
                                    var zone = GetDescription(taskA.Result[j].DeviceAddress.Value,
                                        i, BellarelDescriptionEnum.SensorPoint);
                                    SensorNodeElement zi;
                                    // With a description, the node takes its text and its
                                    // PointNumber, falling back to i. Without one, only i is used.
                                    if (zone != null)
                                        zi = new SensorNodeElement(zone.Desc, zone.PointNumber ?? i,
                                            BellarelDescriptionEnum.SensorPoint);
                                    else
                                        zi = new SensorNodeElement(i, BellarelDescriptionEnum.SensorPoint);

                                    if (Ranges != null)
                                    {
                                        // The lookup number is the description's PointNumber when
                                        // present, otherwise i. Example: i 4 with a description
                                        // numbered 12 looks up point 12, and with no description
                                        // it looks up point 4.
                                        RangeAlarmElement ta = Ranges.GetElemByNum(zone?.PointNumber ?? i);
                                        if (ta != null)
                                        {
                                            zi.Ranges.Add(new RangeInfoElement(ta.Number.Value, ta.Side, ta.RangeStart,
                                                ta.RangeStop));
                                        }

                                    }
                                    if (Graphs != null)
                                    {
                                        // Uses the same point number as the range lookup. A point
                                        // can carry several positions, and each becomes one
                                        // PositionInfoElement.
                                        var graph = Graphs.GetElemsByNum((zone?.PointNumber ?? i));
                                        if (graph != null)
                                        {
                                            foreach (var p in graph)
                                            {
                                                zi.Positions.Add(new PositionInfoElement(p.Number.Value, p.Latitude,
                                                    p.Longitude, p.Altitude));
                                            }
                                        }
                                    }

                                    nodes3.Add(zi);
                                Console.WriteLine("total alarm " + s.ElapsedMilliseconds);
                                s.Stop();
                            }
                            // Stored even when the loop stopped early on disconnect. The final
                            // connection check decides whether any of it is returned.
                            taskA.Result[j].ZonesOrInputs = nodes3;

                            // Control points run from 1 to TotalPoints and get only a description,
                            // with no range or position data.
                            for (int i = 1; i <= taskA.Result[j].TotalPoints; i++)
                            {
                                if (!IsConnected)
                                {
                                    break;
                                }


                                    System.Diagnostics.Stopwatch s = new Stopwatch();
                                    s.Start();
                                    var zone = GetDescription(taskA.Result[j].DeviceAddress.Value,
                                        i, BellarelDescriptionEnum.ControlPoint);
                                    if (zone != null)
                                        nodes6.Add(new NodeElement(zone.Desc, zone.PointNumber ?? i,
                                            BellarelDescriptionEnum.ControlPoint));
                                    else
                                        nodes6.Add(new NodeElement(i, BellarelDescriptionEnum.ControlPoint));
                                Console.WriteLine("total point " + s.ElapsedMilliseconds);
                                s.Stop();
                            }
                            taskA.Result[j].ControlsAndOutputs = nodes6;

                            // The device description is looked up with point number 0.
                            var desc3 = GetDescription(taskA.Result[j].DeviceAddress.Value, 0,
                                BellarelDescriptionEnum.Device);
                            if (desc3 != null)
                            {
                                taskA.Result[j].Name = desc3.Desc;
                                // An empty description falls back to the type number as text.
                                // Example: Type 7 gives the name "7".
                                if (string.IsNullOrEmpty(taskA.Result[j].Name))
                                {
                                    taskA.Result[j].Name = taskA.Result[j].Type.Value.ToString();
                                }
                            }
                            else
                            {
                                taskA.Result[j].Name = taskA.Result[j].Type.Value.ToString();
                            }
                        }
                        }
                        
                        // Checked once more after the walk, so a disconnect at any point discards
                        // the partly built list and reports false.
                        if(!IsConnected)
                        {
                            nodes = new List<BellarelDeviceNode>();
                            _result = false;
                        }
                        else
                        {
                            nodes = taskA.Result;
                            _result = true;
                        }
                        

                        // Cleared after a successful walk. It is also cleared at the start of each
                        // call and in the catch.
                        ActualisationDeviceTypeFrame = null;
                    }
                    else
                    {
                        // Null from the first task means a timeout or disconnect while waiting for
                        // the device-type reply.
                        _result = false;
                        return null;
                    }

                    return nodes;
                });
                // Resets the shared results, then blocks until both the request task and the
                // continuation have finished.
                nodes = new List<BellarelDeviceNode>();
                _result = false;

                // An exception from either task arrives here as an AggregateException and is
                // handled by the catch below.
                Task.WaitAll(new Task[] { taskA, wcont1 });

            }
            catch (Exception ex)
            {
                // Any failure leaves AllElements empty and the result false, and clears the stored
                // reply.
                Logger?.Error("GetAllElements error ",new BellarelExceptionEventArgs(ex,""));
                ActualisationDeviceTypeFrame = null;
                _result = false;
                nodes = new List<BellarelDeviceNode>();

            }

            // The out value is whatever the continuation or the catch last assigned to nodes.
            AllElements = nodes;

            // Already finished when returned. A false value always comes with an empty AllElements
            // list.
            return Task.FromResult(_result);
        }

    }
}
