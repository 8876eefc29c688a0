/*
 * Turns panel trouble reports into add and remove events keyed by trouble type, and holds the
 * small value types the protocol code uses to judge command results and wait for responses.
 * DscNeoTroubleStatusCache raises one event per trouble type, however many modules or devices
 * report it. TroubleStatusInfo describes one report and decides, by module, which trouble types
 * the application handles. DscResult maps a response frame to Ok or an error text, while
 * BlockFunction and BlockResult let a caller wait for one matching response or for several
 * response frames.
 */
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    class DscNeoTroubleStatusCache : DeviceTroubleStatusCache
    {
        /// <summary>
        /// Reports of any other ITroubleStatus type are ignored. The type check runs before the
        /// add, so the add event fires only for the first active entry of a trouble type. Example:
        /// DeviceTamper on keypad 1 fires add with DeviceTamper; the same trouble on keypad 2 is
        /// then stored without an event.
        /// </summary>
        protected override void HandleNewTrouble(ITroubleStatus arg)
        {
            if (arg is TroubleStatusInfo)
            {
                TroubleStatusInfo trouble = (TroubleStatusInfo)arg;

                if (!checkIfElementIsOnTheList(trouble))
                {
                    bool newtroubleIsWithNewName = !checkIfListContainsOtherTrouble(trouble);
                    active.Add(trouble);
                    if (newtroubleIsWithNewName)
                    {
                        fireEvent(TroubleAction.add, trouble.getDescription());
                    }
                }
            }
        }

        /// <summary>
        /// The remove event fires only when no active entry of that trouble type is left after the
        /// removal. Example: with keypads 1 and 2 both in DeviceTamper, restoring keypad 1 sends
        /// nothing, and restoring keypad 2 afterwards sends remove.
        /// </summary>
        protected override void handleRestoreTrouble(ITroubleStatus arg)
        {
            if (arg is TroubleStatusInfo)
            {
                TroubleStatusInfo trouble = (TroubleStatusInfo)arg;
                removeAllRelevantTrouble(trouble);
                if (!checkIfListContainsOtherTrouble(trouble))
                {
                    fireEvent(TroubleAction.remove, trouble.getDescription());
                }
            }
        }

        /// <summary>
        /// Compares trouble type only, ignoring module, device and status, and an empty list gives
        /// false. After the first match the remaining entries are still iterated but no longer
        /// compared.
        /// </summary>
        private bool checkIfListContainsOtherTrouble(TroubleStatusInfo status)
        {
            bool result = false;
            foreach (TroubleStatusInfo active in this.active)
            {
                if (!result)
                {
                    if (active.trouble == status.trouble)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Immutable report of one trouble: its state, type, device number and module.
    /// </summary>
    public struct TroubleStatusInfo : ITroubleStatus
    {
        public TroubleStatus status { get; private set; }

        public TroubleType trouble { get; private set; }

        public int deviceNr { get; private set; }

        public ModuleType module { get; private set; }

        /// <summary>
        /// Any status other than Trouble counts as not active.
        /// </summary>
        public bool IsDamageActive { get { return status == TroubleStatus.Trouble; } }

        public string Description { get { return trouble.ToString(); } }

        /// <summary>
        /// Matches on module, trouble type and device number but not on status, so a trouble report
        /// and its restore report for the same device count as similar. Anything that is not a
        /// TroubleStatusInfo, including null, gives false.
        /// </summary>
        public bool IsSimilar(ITroubleStatus status)
        {
            if (status is TroubleStatusInfo)
            {
                TroubleStatusInfo info = (TroubleStatusInfo)status;
                if (info.module == module && info.trouble == trouble && info.deviceNr == deviceNr)
                {
                    return true;
                }
            }
            return false;
        }

        public string getDescription()
        {
            return trouble.ToString();
        }

        public TroubleStatusInfo(TroubleStatus status, TroubleType trouble, int deviceNr, ModuleType module)
        {
            this.status = status;
            this.trouble = trouble;
            this.deviceNr = deviceNr;
            this.module = module;
        }

        /// <summary>
        /// Chooses the list of supported trouble types by module. Keypads and repeaters share the
        /// device list, seven module types share the short simple-module list, and System, power
        /// supply and alternate communicator each have their own. A module not named here gives
        /// false. Example: PrinterModule with ModuleTamper is supported, but PrinterModule with
        /// DeviceTamper is not.
        /// </summary>
        public bool ErrorIsSupportedInApp()
        {
            switch (module)
            {
                case ModuleType.System:
                    return ErrorIsSupportedInSystem();
                case ModuleType.KeypadDevice:
                    return ErrorIsSupportedInDevice();
                case ModuleType.RepeaterDevice:
                    return ErrorIsSupportedInDevice();
                case ModuleType.AMLModule:
                    return ErrorIsSupportedInSimpleModule();
                case ModuleType.ZoneExpanderModule:
                    return ErrorIsSupportedInSimpleModule();
                case ModuleType.WirelessTransreceiverModule:
                    return ErrorIsSupportedInSimpleModule();
                case ModuleType.PowerSupplyModule:
                    return ErrorIsSupportedInPowerSupplyModule();
                case ModuleType.OutputExpanderModule:
                    return ErrorIsSupportedInSimpleModule();
                case ModuleType.PrinterModule:
                    return ErrorIsSupportedInSimpleModule();
                case ModuleType.HardwiredKeypadModule:
                    return ErrorIsSupportedInSimpleModule();
                case ModuleType.AudioAlarmVerificationModule:
                    return ErrorIsSupportedInSimpleModule();
                case ModuleType.AlternateCommunicatorModule:
                    return ErrorIsSupportedInAltComAudio();

            }
            return false;
        }

        private bool ErrorIsSupportedInAltComAudio()
        {
            TroubleType[] supported = new TroubleType[]
            {   TroubleType.SIMLockTrouble
            ,TroubleType.GSMTrouble
            ,TroubleType.EthernetTrouble
            ,TroubleType.ModuleSupervisoryTrouble
            ,TroubleType.ConfigurationTrouble
            ,TroubleType.DeviceFault
            ,TroubleType.FailureToCommunicate
            ,TroubleType.RadioSIMFailure
            ,TroubleType.RadioLowSignalTrouble
            ,TroubleType.AllReceiverNotAvailableStatus
            ,TroubleType.AllReceiverSupervisionTrouble
            ,TroubleType.RadioLowSignalTrouble


            };
            // The property is copied to a local because a lambda in a struct instance method
            // cannot capture this.
            TroubleType local = trouble;
            return supported.Any(x => x == local);
        }

        private bool ErrorIsSupportedInPowerSupplyModule()
        {
            TroubleType[] supported = new TroubleType[]
            {TroubleType.ModuleLowBatteryTrouble
            ,TroubleType.ModuleBatteryMissingTrouble
            ,TroubleType.ModuleBatteryChargerTrouble
            ,TroubleType.ModuleBusLowVoltageTrouble
            ,TroubleType.ModuleACTrouble
            ,TroubleType.ModuleSupervisoryTrouble
            ,TroubleType.ModuleTamper
            ,TroubleType.ModuleAUXTrouble


            };
            TroubleType local = trouble;
            return supported.Any(x => x == local);
        }

        private bool ErrorIsSupportedInSimpleModule()
        {
            TroubleType[] supported = new TroubleType[]
            {   TroubleType.ModuleBusLowVoltageTrouble
            ,TroubleType.ModuleSupervisoryTrouble
            ,TroubleType.ModuleTamper
            };
            TroubleType local = trouble;
            return supported.Any(x => x == local);
        }

        private bool ErrorIsSupportedInDevice()
        {
            TroubleType[] supported = new TroubleType[]
            {    TroubleType.DeviceTamper
                ,TroubleType.DeviceFault
                ,TroubleType.DeviceLowBattery
                ,TroubleType.DeviceDelinquency
                ,TroubleType.DeviceACTrouble
            };
            TroubleType local = trouble;
            return supported.Any(x => x == local);
        }

        /// <summary>
        /// The System list also accepts some device and module trouble types, such as
        /// DeviceACTrouble and ModuleLowBatteryTrouble.
        /// </summary>
        private bool ErrorIsSupportedInSystem()
        {
            TroubleType[] supported = new TroubleType[]
            {           TroubleType.FailureToCommunicate
                       ,TroubleType.TLMTelephoneLineMonitoringTrouble
                       ,TroubleType.DeviceACTrouble
                       ,TroubleType.BellTrouble

                       ,TroubleType.RFJamTrouble

                       ,TroubleType.ModuleAUXTrouble
                       ,TroubleType.Time_DateTrouble
                       ,TroubleType.ModuleLowBatteryTrouble
                       ,TroubleType.ModuleBatteryMissingTrouble
                       ,TroubleType.ModuleBatteryChargerTrouble
                       ,TroubleType.SmokeTrouble
            };
            TroubleType local = trouble;
            return supported.Any(x => x == local);
        }
    }

    /// <summary>
    /// Outcome of a panel command: Ok with an empty description, or Error with a text explaining
    /// why.
    /// </summary>
    public struct DscResult
    {
        private const string NoResponse = "No response";
        private const string Unknown = "Unknown";
        private const string ErrorConnection = "Error connection. Device doesn't response";

        public static readonly DscResult noResponse = new DscResult()
        {
            result = ResponseResult.Error
            ,
            description = NoResponse
        };
        public static readonly DscResult errorConnection = new DscResult()
        {
            result = ResponseResult.Error
            ,
            description = ErrorConnection
        };
        public static readonly DscResult unknownResponse = new DscResult()
        {
            result = ResponseResult.Error
            ,
            description = Unknown
        };
        public static readonly DscResult okResult = new DscResult()
        {
            result = ResponseResult.Ok
            ,
            description = string.Empty
        };

        /// <summary>
        /// A frame that is null, is not a 05 02 response, or whose data is not exactly one byte
        /// gives unknownResponse. Otherwise the single byte is translated by GetDscResult.
        /// </summary>
        public static DscResult checkFrame<T>(FrameBaseDsc frame) where T : struct, IConvertible
        {
            if (frame != null)
            {
                // 05 02 is the panel's command response, as DSCTools.getPossibleResponseForCmd
                // expects it.
                if (frame.HighCmd == 0x05 &&
                     frame.LowCmd == 0x02 &&
                     frame.Data.Length == 1)
                {
                    return GetDscResult<T>(frame.Data[0]);
                }
            }
            return unknownResponse;
        }

        /// <summary>
        /// Zero means success. Any other byte is converted to a member of T, and that member's name
        /// becomes the error text; if the conversion throws, the text is Unknown. Example: 0 gives
        /// okResult, while a non-zero code gives Error with T's name for that code.
        /// </summary>
        private static DscResult GetDscResult<T>(byte value) where T : struct, IConvertible
        {
            if (value == 0)
            {
                return okResult;
            }
            else
            {
                try
                {
                    T enumResult = Utilities.Enums.EnumUtilities.GetEnumFromByte<T>(value);
                    string msg = enumResult.ToString();
                    return new DscResult()
                    {
                        result = ResponseResult.Error
                        ,
                        description = msg
                    };
                }
                catch (Exception)
                {
                    return new DscResult()
                    {
                        result = ResponseResult.Error
                        ,
                        description = Unknown
                    };
                }
            }
        }

        public ResponseResult result { get; private set; }

        public string description { get; private set; }
    }

    /// <summary>
    /// Lets one caller wait for the response to a sent command. The reader checks an incoming frame
    /// with checkIfAppriateResponse and, on a match, calls Unblock, which wakes whoever waits on
    /// manualEvent.
    /// </summary>
    public class BlockFunction
    {
        public System.Threading.ManualResetEvent manualEvent = new System.Threading.ManualResetEvent(false);
        public CheckFrame[] possibleResponse { get; set; }

        public BlockFunction(FrameDSCPc frame)
        {
            possibleResponse = DSCTools.getPossibleResponseForCmd(frame);
        }

        public void Unblock(FrameBaseDsc frame)
        {
            // The frame is stored before the event is set, so the woken thread finds it in
            // resultFrame. As a manual-reset event, it stays set, and later waits return at once.
            resultFrame = frame;
            manualEvent.Set();
        }

        internal bool checkIfAppriateResponse(FrameBaseDsc baseFrame)
        {
            // When there are no patterns for the command, no frame is ever accepted.
            if (possibleResponse != null)
            {
                foreach (var possible in possibleResponse)
                {
                    if (possible.Compare(baseFrame))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public FrameBaseDsc resultFrame { get; set; }
    }

    /// <summary>
    /// Collects several response frames from the panel. Frames arrive through addElement on the
    /// reading side, and block moves them into Result on the waiting side.
    /// </summary>
    public class BlockResult : IDisposable
    {
        System.Collections.Concurrent.BlockingCollection<FrameDSCPanel> bc = new System.Collections.Concurrent.BlockingCollection<FrameDSCPanel>();

        List<FrameDSCPanel> result = new List<FrameDSCPanel>();

        List<CheckFrame> possibleResponse = new List<CheckFrame>();


        public BlockResult(int timeOut)
        {
            TimeOut = timeOut;
        }

        /// <summary>
        /// Patterns from all the given commands are pooled, so a frame matching any of them is
        /// accepted; commands without patterns add nothing.
        /// </summary>
        public void setPossibleResponse(params FrameDSCPc[] frames)
        {
            foreach (FrameDSCPc element in frames)
            {
                CheckFrame[] frame = DSCTools.getPossibleResponseForCmd(element);
                if (frame != null)
                {
                    possibleResponse.AddRange(frame);
                }
            }
        }

        private int TimeOut { get; set; }

        public List<FrameDSCPanel> Result { get { return result; } }

        public void addElement(FrameDSCPanel frame)
        {
            bc.Add(frame);
        }

        internal bool checkIfAppriateResponse(FrameBaseDsc baseFrame)
        {
            if (possibleResponse != null)
            {
                foreach (var possible in possibleResponse)
                {
                    if (possible.Compare(baseFrame))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public FrameDSCPanel block()
        {
            FrameDSCPanel tempRes;
            // Waits at most TimeOut milliseconds for one frame, and on timeout Result is left
            // unchanged. The return value is always null, so callers read Result instead.
            if (bc.TryTake(out tempRes, TimeOut))
            {
                result.Add(tempRes);
            }
            return null;
        }

        /// <summary>
        /// condition returns true while more frames are needed; for example, r =&gt; r.Count &lt; 3
        /// waits until three frames have been collected. There is no overall deadline: each pass
        /// waits up to TimeOut and then sleeps 1 ms, and the loop runs until condition turns false.
        /// </summary>
        public void blockUntilCondition(Func<List<FrameDSCPanel>, bool> condition)
        {
            while (condition(Result))
            {
                block();
                System.Threading.Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            // Adding a frame after this throws ObjectDisposedException.
            bc.Dispose();
        }
    }
}
