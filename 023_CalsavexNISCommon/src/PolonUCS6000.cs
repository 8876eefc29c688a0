/*
 * Models another element type of the same family, with a fixed set of module inputs and outputs.
 * GenerateIO builds the full default layout, while GenerateIOWithZones builds only the modules
 * listed in a configuration and labels inputs with their zones through AddInputWithZone. Orders go
 * through a license-gated DoCommand to test, block or unblock packets, which TrySendPacket routes
 * via the owning central or its transmission central. InputInZone and ModuleInZone are plain pairs
 * of an id string and a zone number.
 */
using Seldelor.Utilities;
using Logs.Enum;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utilities.Enums;
using Utilities.ExtensionMethods;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// this class represents a polon - UCS - 6000
    /// </summary>
    [Serializable]
    public class PolonUCS6000 : PolonLinearElement
    {
        /// <summary>
        /// Module type codes. They are compared with UCS6000Module.Type in GenerateIOWithZones and
        /// used as name parts in GenerateIO.
        /// </summary>
        private const string MGS = "MGS";
        private const string MGL = "MGL";
        private const string MPW = "MPW";
        private const string MPD = "MPD";

        /// <summary>
        /// Initializes a new instance of the <see cref="PolonUCS6000"/> class
        /// </summary>
        public PolonUCS6000()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PolonUCS6000"/> class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="nb"></param>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        public PolonUCS6000(string name, int nb, long parentId, int loopNb) : base(name, nb, parentId, loopNb) { }

        #region Logic

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Adds connected and on to the base states and removes only the first "test"
                // entry.
                var result = new List<State>() { State.connected, State.on };
                result.AddRange(base.PossibleStates);
                result.Remove(State.test);
                return result;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The same twelve log kinds are removed from the base list as for the other linear
                // element type.
                var result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);
                result.Remove(LogType.summerOrWinterTime);
                result.Remove(LogType.tooHighRange);
                result.Remove(LogType.newInProcessingOfTheAlarm);
                result.Remove(LogType.commandAccepted);
                result.Remove(LogType.commandCancelled);
                result.Remove(LogType.commandRefused);
                result.Remove(LogType.noActionInAcceptableTime);
                result.Remove(LogType.tooHighRangeCauseByTheBatch);
                result.Remove(LogType.elementIsRunning);
                result.Remove(LogType.elementIsStopped);
                result.Remove(LogType.bypassRestored);
                result.Remove(LogType.positiveReport);
                return result;
            }
        }

        /// <summary>
        /// function that genetate a list of appobjects:input,output
        /// </summary>
        /// <param name="polonUCS6000Object"></param>
        /// <returns></returns>
        public AppObject[] GenerateIO(PolonUCS6000 polonUCS6000Object)
        {
            // Builds 27 objects in all: one MGS input, eight MGL input/output pairs, eight MPW
            // outputs and two MPD outputs.
            var result = new List<AppObject>();

            //adding MGS input
            result.Add(new PolonInputUCS6000(polonUCS6000Object.Name + "/" + MGS + " /" + Translation.dictionary.Instance["Input"], polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, 0, 0, PolonIOType.zoneLocalOrUCS));
            //adding 8 MGL inputs and 8 MGL outputs
            for (var i = 0; i < 8; i++)
            {
                // MGL input and output of module i+1 share the number i+1, so MGL 3 uses 3 for
                // both. The MGS input above uses 0.
                result.Add(new PolonInputUCS6000(polonUCS6000Object.Name + "/" + MGL + " " + (i + 1) + "/" + Translation.dictionary.Instance["Input"], polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, i + 1, 0, PolonIOType.zoneLocalOrUCS));
                result.Add(new PolonOutputUCS6000(polonUCS6000Object.Name + "/" + MGL + " " + (i + 1) + "/" + Translation.dictionary.Instance["Output"], polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, i + 1, PolonIOType.sirenOrOutput));
            }
            //adding 4 MPW modules with 2 output per module
            for (var i = 0; i < 4; i++)
            {
                // The number is module plus output times ten. Module 3 and output 2 give 3 + 2*10
                // = 23, so the ones digit is the module and the tens digit is the output.
                for (var j = 0; j < 2; j++) result.Add(new PolonOutputUCS6000(polonUCS6000Object.Name + "/" + MPW + " " + (i + 1) + "/" + Translation.dictionary.Instance["Output"] + " " + (j + 1), polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, (i + 1) + (j + 1) * 10, PolonIOType.sirenOrOutput));
            }
            //adding 2 MPD outputs
            for (var j = 0; j < 2; j++)
            {
                // MPD outputs take module digit 5, so they get 15 and 25 and do not clash with MPW
                // numbers 11 to 24.
                result.Add(new PolonOutputUCS6000(polonUCS6000Object.Name + "/" + MPD + " /" + Translation.dictionary.Instance["Output"] + " " + (j + 1), polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, 5 + (j + 1) * 10, PolonIOType.sirenOrOutput));
            }
            return result.ToArray();
        }
        /// <summary>
        /// function that genetate a list of input, output with Zones
        /// </summary>
        /// <param name="zones"></param>
        /// <param name="polonUCS6000Object"></param>
        /// <param name="modulesList"></param>
        /// <param name="modulesZoneList"></param>
        /// <returns></returns>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonUCS6000 polonUCS6000Object, List<UCS6000Module> modulesList, List<int> modulesZoneList)
        {
            // Holds the channel number for the current module and is reused across loop passes.
            int inpNb = 0, nb = 0;
            List<AppObject> lAppObjects = new List<AppObject>();

            if (modulesList != null)
            {
                // modulesZoneList is read at the same index as modulesList for MGS and MGL
                // entries. It must be at least as long as those indexes, or the indexer throws.
                for (int i = 0; i < modulesList.Count; i++)
                {
                    // Module types other than the four codes add nothing.
                    if (modulesList[i].Type == MGS)
                    {
                        AddInputWithZone(ref lAppObjects, zones, polonUCS6000Object, modulesList[i], modulesZoneList[i], 0);
                    }
                    else if (modulesList[i].Type == MGL)
                    {
                        // ModNb must be a decimal integer string, because int.Parse throws on
                        // anything else, including null.
                        inpNb = int.Parse(modulesList[i].ModNb);
                        nb = inpNb;
                        AddInputWithZone(ref lAppObjects, zones, polonUCS6000Object, modulesList[i], modulesZoneList[i], nb);
                        lAppObjects.Add(new PolonOutputUCS6000(polonUCS6000Object.Name + "/" + modulesList[i].Name + "/" + Translation.dictionary.Instance["Output"], polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, inpNb, PolonIOType.sirenOrOutput));
                    }
                    else if (modulesList[i].Type == MPW || modulesList[i].Type == MPD)
                    {
                        // One output per configured entry. Missing outputs in ListUCS6000Outputs
                        // are simply not created.
                        for (var j = 0; j < modulesList[i].ListUCS6000Outputs.Count; j++)
                        {
                            if (modulesList[i].Type == MPW)
                            {
                                // The same module-plus-ten-times-output rule as GenerateIO. ModNb
                                // "4" with output 1 gives 14.
                                inpNb = int.Parse(modulesList[i].ModNb) + (modulesList[i].ListUCS6000Outputs[j].Output) * 10;
                            }
                            else if (modulesList[i].Type == MPD)
                            {
                                inpNb = int.Parse(modulesList[i].ModNb) + ( modulesList[i].ListUCS6000Outputs[j].Output) * 10;
                            }
                            lAppObjects.Add(new PolonOutputUCS6000(polonUCS6000Object.Name + "/" + modulesList[i].Name + "/" + Translation.dictionary.Instance["Output"] + " " + modulesList[i].ListUCS6000Outputs[j].Output, polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, inpNb, PolonIOType.sirenOrOutput));
                        }
                    }
                }
            }
            return lAppObjects.ToArray();
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var result = new List<Order>();

                // Only test on and test off are offered, and nothing at all without the control
                // license.
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    result = new List<Order>() { new Order(OrderKind.testOn), new Order(OrderKind.testOff) };
                }
                return result;
            }
        }

        /// <summary>
        /// executing the order
        /// </summary>
        /// <param name="order">ORDER</param>
        internal override void DoCommand(Order order)
        {
            // Accepts block and unblock as well as the two offered test orders. Any other kind
            // does nothing.
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        Block();
                        break;
                    case OrderKind.unblockElement:
                        UnBlock();
                        break;
                    case OrderKind.testOn:
                        TestOn();
                        break;
                    case OrderKind.testOff:
                        TestOff();
                        break;
                }
            }
        }

        /// <summary>
        /// execute command: test on
        /// </summary>
        private void TestOn()
        {
            // Each command builds its packet from this element's LoopNb and Nb, then shares one
            // routing path.
            var ppUnBlock = PolonPacket.CreatePacketToTestOnEKSOrSALorUCSorSABSAW(LoopNb, Nb);

            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// execute command: test off
        /// </summary>
        private void TestOff()
        {
            var ppUnBlock = PolonPacket.CreatePacketToTestOffEKSOrSALorUCSorSABSAW(LoopNb, Nb);

            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// execute command: block
        /// </summary>
        private void Block()
        {
            var ppUnBlock = PolonPacket.CreatePacketToBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);

            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// execute command: unblok UCS-6000/EKS/SAB...
        /// </summary>
        private void UnBlock()
        {
            var ppUnBlock = PolonPacket.CreatePacketToUnBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);

            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// sending poloning packet
        /// </summary>
        /// <param name="ppUnBlock"></param>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            var centralId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            var centralObj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(centralId) as Polon;
            // Taken from the owning central before any relay lookup replaces centralObj, so the
            // relayed packet keeps that central's number.
            int CentNb = 0;
            if (centralObj != null)
            {
                CentNb = centralObj.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "central to send " + centralObj.Name);
                // Direct send when the owning central is a transmission central. Otherwise the
                // packet is relayed through the object found by TransmisionId.
                if (centralObj.TransmissionCentral == true)
                {
                    centralObj.TryToSendCommandFromChildren(ppUnBlock, CentNb);
                }
                else
                {
                    var transmissionId = centralObj.TransmisionId;
                    centralObj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(transmissionId) as Polon;
                    if (centralObj != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "Transmission central to send " + centralObj.Name);
                        centralObj.TryToSendCommandFromChildren(ppUnBlock, CentNb);
                    }
                    else
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "Transmission central null ");
                    }
                }
            }
            else
            {
                // Failures are only logged as diagnostics, with no exception for the caller.
                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "central is null  ");
            }
        }

        /// <summary>
        /// adding zone to inputs
        /// </summary>
        /// <param name="lAppObjects"></param>
        /// <param name="zones"></param>
        /// <param name="polonUCS6000Object"></param>
        /// <param name="um"></param>
        /// <param name="moduleZone"></param>
        /// <param name="inpNb"></param>
        private void AddInputWithZone(ref List<AppObject> lAppObjects, List<AppObject> zones, PolonUCS6000 polonUCS6000Object, UCS6000Module um, int moduleZone, int inpNb)
        {
            // A zone of -1 means no zone, so the input is named without a suffix and gets zone 0.
            if (moduleZone == -1)
            {
                lAppObjects.Add(new PolonInputUCS6000(polonUCS6000Object.Name + "/" + um.Name + "/" + Translation.dictionary.Instance["Input"], polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, inpNb, 0, PolonIOType.zoneLocalOrUCS));
            }
            else
            {
                if (zones != null)
                {
                    // Takes the first PolonZone whose Nb equals moduleZone and ignores any other
                    // kinds of objects in the list.
                    var zoneObj = zones.Cast<AppObject>().Where(ao => ao is PolonZone && ((ao as PolonZone).Nb == moduleZone)).FirstOrDefault();
                    if (zoneObj != null)
                    {
                        // When a zone is found, the name gets " - " plus the zone name and the
                        // input stores the zone number. For example, zone 4 named "Hall" gives
                        // ".../Input - Hall" with zone 4.
                        lAppObjects.Add(new PolonInputUCS6000(polonUCS6000Object.Name + "/" + um.Name + "/" + Translation.dictionary.Instance["Input"] + " - " + zoneObj.Name, polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, inpNb, moduleZone, PolonIOType.zoneLocalOrUCS));
                    }
                    else
                    {
                        // An unmatched zone number or a null zone list falls back to zone 0 and an
                        // unsuffixed name, as for -1.
                        lAppObjects.Add(new PolonInputUCS6000(polonUCS6000Object.Name + "/" + um.Name + "/" + Translation.dictionary.Instance["Input"], polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, inpNb, 0, PolonIOType.zoneLocalOrUCS));
                    }
                }
                else
                {
                    lAppObjects.Add(new PolonInputUCS6000(polonUCS6000Object.Name + "/" + um.Name + "/" + Translation.dictionary.Instance["Input"], polonUCS6000Object.Nb, polonUCS6000Object.Id, polonUCS6000Object.LoopNb, inpNb, 0, PolonIOType.zoneLocalOrUCS));
                }
            }
        }

        #endregion

    }
    /// <summary>
    /// Pairs an input id string with a zone number. The parameterless constructor leaves Id null
    /// and ZoneNb 0.
    /// </summary>
    public class InputInZone
    {
        public InputInZone()
        { }
        public InputInZone(string sId, int zoneNb)
        {
            Id = sId;
            ZoneNb = zoneNb;
        }

        public string Id { get; set; }
        public int ZoneNb { get; set; }
    }
    /// <summary>
    /// Same shape as InputInZone, pairing a module id string with a zone number.
    /// </summary>
    public class ModuleInZone
    {
        public ModuleInZone()
        { }
        public ModuleInZone(string sId, int zoneNb)
        {
            Id = sId;
            ZoneNb = zoneNb;
        }

        public string Id { get; set; }
        public int ZoneNb { get; set; }
    }
}
