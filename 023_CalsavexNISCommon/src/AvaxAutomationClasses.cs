/*
 * Models output-type elements on a loop and the commands that can be sent to them. The four
 * Polon6000 linear element classes turn each XmlPolonOutput listed on an imported line element
 * into a typed output object, named from the element's name, a translated word, the logical output
 * number and any description. PolonOutput adds loop and output numbers to Output and widens its
 * states and log types. Its subclasses trim those lists and, when the licence flag
 * IsPolonControling is set, offer block, unblock and test orders. An order goes from DoCommand to
 * a private method that builds a PolonPacket from LoopNb, Nb and OutNb, then to TrySendPacket,
 * which finds the owning Polon central in the shared AppObjects collection and hands the packet to
 * it or to the transmission central it names.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    #region Polon 6000 SAW Output

    /// <summary>
    /// Linear element whose outputs become PolonOutput6000SAW3001 objects. The constructors only
    /// forward to Polon6000LinearElement, so everything this object stores is set there.
    /// </summary>
    [Serializable]
    public class Polon6000_SAW3001 : Polon6000LinearElement
    {
        #region constructors
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild instances from XML.
        /// </summary>
        public Polon6000_SAW3001() { }

        public Polon6000_SAW3001(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus)
        {

        }

        public Polon6000_SAW3001(long parentId, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement param)
            : base(parentId, param)
        {


        }

        /// <summary>
        /// Builds one output object per entry in element.LineElementOutputs, in list order, and
        /// returns them as a new array. Each entry is cast to XmlPolonOutput, so an entry of any
        /// other type throws InvalidCastException and no partial result is returned. The created
        /// outputs take their Nb, parent id and loop from polonObject, not from this instance.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000_SAW3001 polonObject, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement element)
        {
            int nr;

            List<AppObject> ios = new List<AppObject>();
            // A null output list gives an empty array rather than null, so callers can iterate the
            // result without a null check.
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string name = "";

                    // The logical output number is used twice: in the displayed name and as the
                    // output number of the new object.
                    nr = ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).LogicalOutputNumber;
                    // Example: Name "L1/12", translated word W for "Output" and number 3 give
                    // "L1/12/W 3". The translation lookup runs on every pass through the loop.
                    name = polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + nr.ToString();
                    // A null or empty description adds nothing, so the name never ends with a
                    // trailing space; a description "Fan" turns the example above into "L1/12/W 3
                    // Fan".
                    if (!string.IsNullOrEmpty(((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description))
                    {
                        name = name + " " + ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description;
                    }

                    // The new object gets the element's Nb, its Id as parent id, its LoopNb, the
                    // logical number, the fixed SAW3001 IO type and the source XmlPolonOutput
                    // itself.
                    ios.Add(new PolonOutput6000SAW3001(name, polonObject.Nb, polonObject.Id, polonObject.LoopNb, nr, PolonIOType.AvaxTech6000SAW3001, ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i]))));
                }
            }

            return ios.ToArray();
        }

        #endregion
    }

    #endregion

    #region Polon 6000 SAW Output

    /// <summary>
    /// Same shape as Polon6000_SAW3001. It differs only in creating PolonOutput6000SAW3006 objects
    /// tagged with the SAW3006 IO type.
    /// </summary>
    [Serializable]
    public class Polon6000_SAW3006 : Polon6000LinearElement
    {
        #region constructors
        public Polon6000_SAW3006() { }

        public Polon6000_SAW3006(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus)
        {

        }

        public Polon6000_SAW3006(long parentId, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement param)
            : base(parentId, param)
        {


        }

        /// <summary>
        /// Same loop, cast and naming rule as in Polon6000_SAW3001.GenerateIOWithZones. A change to
        /// the naming rule has to be repeated in all four element classes.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000_SAW3006 polonObject, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement element)
        {
            int nr;

            List<AppObject> ios = new List<AppObject>();
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string name = "";

                    nr = ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).LogicalOutputNumber;
                    name = polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + nr.ToString();
                    if (!string.IsNullOrEmpty(((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description))
                    {
                        name = name + " " + ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description;
                    }

                    ios.Add(new PolonOutput6000SAW3006(name, polonObject.Nb, polonObject.Id, polonObject.LoopNb, nr, PolonIOType.AvaxTech6000SAW3006, ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i]))));
                }
            }

            return ios.ToArray();
        }

        #endregion
    }
    #endregion

    #region Polon 6000 SAB Output

    /// <summary>
    /// Same shape as Polon6000_SAW3001, producing PolonOutput6000SAB3001 objects tagged with the
    /// SAB3001 IO type.
    /// </summary>
    [Serializable]
    public class Polon6000_SAB3001 : Polon6000LinearElement
    {
        #region constructors
        public Polon6000_SAB3001() { }

        public Polon6000_SAB3001(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus)
        {

        }

        public Polon6000_SAB3001(long parentId, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement param)
            : base(parentId, param)
        {


        }

        /// <summary>
        /// Identical steps to the SAW versions; only the created type and the PolonIOType value
        /// differ.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000_SAB3001 polonObject, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement element)
        {
            int nr;

            List<AppObject> ios = new List<AppObject>();
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string name = "";

                    nr = ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).LogicalOutputNumber;
                    name = polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + nr.ToString();
                    if (!string.IsNullOrEmpty(((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description))
                    {
                        name = name + " " + ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description;
                    }

                    ios.Add(new PolonOutput6000SAB3001(name, polonObject.Nb, polonObject.Id, polonObject.LoopNb, nr, PolonIOType.AvaxTech6000SAB3001, ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i]))));
                }
            }

            return ios.ToArray();
        }

        #endregion
    }

    #endregion

    #region Polon 6000 SAB Output

    /// <summary>
    /// Same shape as Polon6000_SAW3001, producing PolonOutput6000SAB3006 objects tagged with the
    /// SAB3006 IO type.
    /// </summary>
    [Serializable]
    public class Polon6000_SAB3006 : Polon6000LinearElement
    {

        #region constructors
        public Polon6000_SAB3006() { }

        public Polon6000_SAB3006(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus)
        {

        }

        public Polon6000_SAB3006(long parentId, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement param)
            : base(parentId, param)
        {


        }

        /// <summary>
        /// Identical steps to the other three GenerateIOWithZones methods, including the empty
        /// array for a null output list.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, Polon6000_SAB3006 polonObject, Torlaren.Integrations.Polon.P6000.XmlPolonLineElement element)
        {
            int nr;

            List<AppObject> ios = new List<AppObject>();
            if (element.LineElementOutputs != null)
            {
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    string name = "";

                    nr = ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).LogicalOutputNumber;
                    name = polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + nr.ToString();
                    if (!string.IsNullOrEmpty(((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description))
                    {
                        name = name + " " + ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i])).Description;
                    }

                    ios.Add(new PolonOutput6000SAB3006(name, polonObject.Nb, polonObject.Id, polonObject.LoopNb, nr, PolonIOType.AvaxTech6000SAB3006, ((Torlaren.Integrations.Polon.P6000.XmlPolonOutput)(element.LineElementOutputs[i]))));
                }
            }

            return ios.ToArray();
        }

        #endregion
    }
    #endregion

    #region Polon Output
    /// <summary>
    /// Base for loop outputs. It adds loop number, output number and IO type to Output and prepends
    /// fault and service entries to the states and log types Output reports.
    /// </summary>
    [Serializable]
    public class PolonOutput : Output
    {
        /// <summary>
        /// Loop the output sits on. Each subclass passes it as the first argument to every
        /// PolonPacket factory it calls.
        /// </summary>
        public int LoopNb { get; set; }
        /// <summary>
        /// Output index within the element. It is 0 when the object is built through the
        /// five-argument constructor.
        /// </summary>
        public int OutNb { get; set; }
        public PolonIOType IOType { get; set; }

        #region Constructors

        public PolonOutput() { }

        /// <summary>
        /// Five-argument form for outputs addressed without an output index; OutNb is set to 0
        /// explicitly.
        /// </summary>
        public PolonOutput(string name, int nb, long parentId, int loopNb, PolonIOType ioType)
            : base(name, nb, parentId)
        {
            LoopNb = loopNb;
            IOType = ioType;
            OutNb = 0;
        }

        /// <summary>
        /// Full form. The output number is stored unchanged, with no range check.
        /// </summary>
        public PolonOutput(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType)
            : base(name, nb, parentId)
        {
            LoopNb = loopNb;
            IOType = ioType;
            OutNb = outNb;
        }

        #endregion

        #region Orders, States
        /// <summary>
        /// A fresh list is built on each read: the five fault and service states first, then
        /// whatever Output reports. XmlIgnore keeps this computed list out of serialized XML.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State> { State.test, State.bypass, State.damage, State.damageUnmask, State.techAlarm };
                // Own states come before the base ones. List.Remove drops only the first match, so
                // the Remove calls in subclasses take out these leading entries first.
                states.AddRange(base.PossibleStates);
                return states;
            }
        }
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Twelve entries in start/end pairs: connection, alarm, test, masking, damage and
                // technical alarm.
                List<LogType> logTypes = new List<LogType>
                {
                    LogType.ConnectionLost,
                    LogType.ConnectionRestored,

                    LogType.Alarm,
                    LogType.ResetAlarm,

                    LogType.EnterTest,
                    LogType.ExitTest,

                    LogType.AlarmMasking,
                    LogType.StopAlarMmasking,

                    LogType.Damage,
                    LogType.DamageUnmasked,

                    LogType.TechAlarm,
                    LogType.TechAlarmEnds
                };
                // The base log types are appended after the twelve own entries, in the same order
                // as for states.
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Central relay output. When licensed it offers block and unblock orders, and its packets come
    /// from the relay-specific PolonPacket factories.
    /// </summary>
    [Serializable]
    public class PolonCentralOutputRelay : PolonOutput
    {
        public PolonCentralOutputRelay() { }

        /// <summary>
        /// Five-argument form; the object ends up with OutNb 0.
        /// </summary>
        public PolonCentralOutputRelay(string name, int nb, long parentId, int loopNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, ioType)
        {
            OutNb = 0;
        }

        public PolonCentralOutputRelay(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, outNb, ioType)
        {
        }


        /// <summary>
        /// Empty list unless IsPolonControling is set, in which case block and unblock are offered.
        /// The licence is checked on each read because the list is rebuilt every time.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var orders = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order> {
                         new Order(OrderKind.blockElement),
                         new Order(OrderKind.unblockElement)
                     };
                }
                return orders;
            }
        }

        /// <summary>
        /// Acts only if IsPolonControling is true at call time, so a licence change after the order
        /// list was read still stops the command. The switch dispatches four kinds; any other kind
        /// does nothing and writes no log.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement: Block(); break;
                    case OrderKind.unblockElement: UnBlock(); break;
                    case OrderKind.testOn: TestOn(); break;
                    case OrderKind.testOff: TestOff(); break;
                }
            }
        }

        /// <summary>
        /// Each of the four private methods builds one packet addressed by LoopNb, Nb and OutNb
        /// with a relay factory, then passes it to TrySendPacket. None of them looks at the
        /// outcome.
        /// </summary>
        private void Block()
        {
            PolonPacket ppBlock = PolonPacket.CreatePacketToBlockRelay(LoopNb, Nb, OutNb);
            TrySendPacket(ppBlock);
        }

        private void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlockRelay(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }

        private void TestOn()
        {
            PolonPacket ppTest = PolonPacket.CreatePacketToTestRelay(LoopNb, Nb, OutNb);
            TrySendPacket(ppTest);
        }

        private void TestOff()
        {
            PolonPacket ppTestOff = PolonPacket.CreatePacketToTestOffRelay(LoopNb, Nb, OutNb);
            TrySendPacket(ppTestOff);
        }

        /// <summary>
        /// Routes a packet to a central. FindDeviceId over the shared AppObjects collection gives
        /// the owning device id, which is looked up as a Polon. If that central has
        /// TransmissionCentral set, it sends the packet itself; otherwise the packet goes to the
        /// central whose id is in TransmisionId. Every failure only writes an information log, so
        /// the caller gets no error.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            long parentId = this.FindDeviceId(AppObjects.Instance.Collection);
            Polon polon = AppObjects.Instance.GetAppObjectById(parentId) as Polon;
            // Stays 0 only when no central is found, and in that case nothing is sent.
            int centNb = 0;

            if (polon != null)
            {
                // Read from the owning central before any redirect, so a packet forwarded through
                // a transmission central still carries the owner's CentNb. Example: owner with
                // CentNb 4 and TransmisionId pointing at central T sends via T with 4.
                centNb = polon.CentNb;

                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                 Utilities.Enums.LogsType.InformationMessage,
                 new string[] { "central to send " + polon.Name });

                // The log line above always names the owning central, even when the packet is then
                // forwarded.
                if (!polon.TransmissionCentral)
                {
                    long transmId = polon.TransmisionId;
                    // The variable now refers to the transmission central, so the name logged next
                    // is that central's, not the owner's.
                    polon = AppObjects.Instance.GetAppObjectById(transmId) as Polon;
                    if (polon != null)
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                     Utilities.Enums.LogsType.InformationMessage,
                     new string[] { "Transmission central to send " + polon.Name });
                        polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        // If no Polon exists under TransmisionId, the packet is dropped after this
                        // log line.
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                    Utilities.Enums.LogsType.InformationMessage,
                        new string[] { "Transmission central null " }); ;
                    }
                }
                else
                {
                    // The owner is itself a transmission central, so it sends directly with its
                    // own CentNb.
                    polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
            }

            else
            {
                // Reached when the device id matches no object, or matches an object that is not a
                // Polon; the packet is dropped.
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                Utilities.Enums.LogsType.InformationMessage,
                new string[] { "central is null  " });
            }
        }


        /// <summary>
        /// Removes damageUnmask and techAlarm from the inherited list. Of PolonOutput's own five
        /// states, test, bypass and damage remain, followed by Output's states.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                states.Remove(State.damageUnmask);
                states.Remove(State.techAlarm);
                return states;
            }
        }


        /// <summary>
        /// Drops the damage and technical alarm log pairs. Of PolonOutput's twelve entries, the
        /// connection, alarm, test and masking pairs remain.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                logTypes.Remove(LogType.Damage);
                logTypes.Remove(LogType.DamageUnmasked);
                logTypes.Remove(LogType.TechAlarm);
                logTypes.Remove(LogType.TechAlarmEnds);
                return logTypes;
            }
        }
    }

    /// <summary>
    /// Central potential output. It has the same orders, dispatch, routing and trimming as
    /// PolonCentralOutputRelay, but builds its packets with the potential-specific PolonPacket
    /// factories.
    /// </summary>
    [Serializable]
    public class PolonCentralOutputPotential : PolonOutput
    {

        /// <summary>
        /// Same licence-dependent block and unblock list as the relay class, rebuilt on each read.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var orders = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order> {
                         new Order(OrderKind.blockElement),
                         new Order(OrderKind.unblockElement) 
                     };
                }
                return orders;
            }
        }

        /// <summary>
        /// Same licence check at call time and four-kind dispatch as the relay class; unknown kinds
        /// are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement: Block(); break;
                    case OrderKind.unblockElement: UnBlock(); break;
                    case OrderKind.testOn: TestOn(); break;
                    case OrderKind.testOff: TestOff(); break;
                }
            }
        }
        /// <summary>
        /// Uses CreatePacketToBlockPotential. The unblock and test methods below follow the same
        /// pattern with their matching potential factories.
        /// </summary>
        private void Block()
        {
            PolonPacket ppBlock = PolonPacket.CreatePacketToBlockPotential(LoopNb, Nb, OutNb);
            TrySendPacket(ppBlock);
        }

        private void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlockPotential(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }

        private void TestOn()
        {
            PolonPacket ppTest = PolonPacket.CreatePacketToTestPotential(LoopNb, Nb, OutNb);
            TrySendPacket(ppTest);
        }

        private void TestOff()
        {
            PolonPacket ppTestOff = PolonPacket.CreatePacketToTestOffPotential(LoopNb, Nb, OutNb);
            TrySendPacket(ppTestOff);
        }

        /// <summary>
        /// Same routing as the relay version: the owner's CentNb is kept even when the packet goes
        /// through the transmission central, and each failure only logs.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            long parentId = this.FindDeviceId(AppObjects.Instance.Collection);
            Polon polon = AppObjects.Instance.GetAppObjectById(parentId) as Polon;
            int centNb = 0;
            
            if (polon != null)
            {
                centNb = polon.CentNb;

                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                 Utilities.Enums.LogsType.InformationMessage,
                 new string[] { "central to send " + polon.Name });

                if (!polon.TransmissionCentral)
                {
                    long transmId = polon.TransmisionId;
                    polon = AppObjects.Instance.GetAppObjectById(transmId) as Polon;
                    if (polon != null)
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                     Utilities.Enums.LogsType.InformationMessage,
                     new string[] { "Transmission central to send " + polon.Name });
                        polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                    Utilities.Enums.LogsType.InformationMessage,
                        new string[] { "Transmission central null " }); ;
                    }
                }
                else
                {
                    polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
            }

            else
            {
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                Utilities.Enums.LogsType.InformationMessage,
                new string[] { "central is null  " });
            }
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer.
        /// </summary>
        public PolonCentralOutputPotential() { }

        /// <summary>
        /// Five-argument form; OutNb ends up 0.
        /// </summary>
        public PolonCentralOutputPotential(string name, int nb, long parentId, int loopNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, ioType)
        {
            OutNb = 0;
        }

        public PolonCentralOutputPotential(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, outNb, ioType)
        {
        }

        /// <summary>
        /// Same trimming as the relay: damageUnmask and techAlarm are removed, so test, bypass and
        /// damage stay.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                states.Remove(State.damageUnmask);
                states.Remove(State.techAlarm);
                return states;
            }
        }

        /// <summary>
        /// The same four damage and technical alarm log types are removed as for the relay.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                logTypes.Remove(LogType.Damage);
                logTypes.Remove(LogType.DamageUnmasked);
                logTypes.Remove(LogType.TechAlarm);
                logTypes.Remove(LogType.TechAlarmEnds);
                return logTypes;
            }
        }
    }

    /// <summary>
    /// Loop output that offers all four orders when licensed. Its packets come from the generic
    /// PolonPacket factories, which PolonOutputEWS also uses. Besides INotLicensed, its orders
    /// still depend on IsPolonControling.
    /// </summary>
    [Serializable]
    public class PolonOutputEKS : PolonOutput, INotLicensed
    {
        /// <summary>
        /// When licensed, four orders are offered: block, unblock, test on and test off, each
        /// matching a case in DoCommand.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var orders = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order> {
                         new Order(OrderKind.blockElement),
                         new Order(OrderKind.unblockElement),
                         new Order(OrderKind.testOn),
                         new Order(OrderKind.testOff)
                     };
                }
                return orders;
            }
        }

        /// <summary>
        /// Same gate and dispatch as the central outputs; with the licence flag off, no packet is
        /// built.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement: Block(); break;
                    case OrderKind.unblockElement: UnBlock(); break;
                    case OrderKind.testOn: TestOn(); break;
                    case OrderKind.testOff: TestOff(); break;
                }
            }
        }

        /// <summary>
        /// Uses the generic CreatePacketToBlock, not the relay or potential variant; the other
        /// three methods follow the same pattern.
        /// </summary>
        private void Block()
        {
            PolonPacket ppBlock = PolonPacket.CreatePacketToBlock(LoopNb, Nb, OutNb);
            TrySendPacket(ppBlock);
        }

        private void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlock(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }

        private void TestOn()
        {
            PolonPacket ppTest = PolonPacket.CreatePacketToTestOn(LoopNb, Nb, OutNb);
            TrySendPacket(ppTest);
        }

        private void TestOff()
        {
            PolonPacket ppTestOff = PolonPacket.CreatePacketToTestOff(LoopNb, Nb, OutNb);
            TrySendPacket(ppTestOff);
        }

        /// <summary>
        /// Same owner and transmission-central routing as in PolonCentralOutputRelay, with the
        /// owner's CentNb and log-only failures.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            long parentId = this.FindDeviceId(AppObjects.Instance.Collection);
            Polon polon = AppObjects.Instance.GetAppObjectById(parentId) as Polon;
            int centNb = 0;

            if (polon != null)
            {
                centNb = polon.CentNb;

                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                 Utilities.Enums.LogsType.InformationMessage,
                 new string[] { "central to send " + polon.Name });

                if (!polon.TransmissionCentral)
                {
                    long transmId = polon.TransmisionId;
                    polon = AppObjects.Instance.GetAppObjectById(transmId) as Polon;
                    if (polon != null)
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                     Utilities.Enums.LogsType.InformationMessage,
                     new string[] { "Transmission central to send " + polon.Name });
                        polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                    Utilities.Enums.LogsType.InformationMessage,
                        new string[] { "Transmission central null " }); ;
                    }
                }
                else
                {
                    polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
            }

            else
            {
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                Utilities.Enums.LogsType.InformationMessage,
                new string[] { "central is null  " });
            }
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer.
        /// </summary>
        public PolonOutputEKS() { }

        public PolonOutputEKS(string name, int nb, long parentId, int loopNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, ioType)
        {
            OutNb = 0;
        }

        public PolonOutputEKS(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, outNb, ioType)
        {
        }

        /// <summary>
        /// Removes test, damage, damageUnmask and techAlarm. Of PolonOutput's own five states only
        /// bypass stays, ahead of Output's states.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                states.Remove(State.test);
                states.Remove(State.damage);
                states.Remove(State.damageUnmask);
                states.Remove(State.techAlarm);
                return states;
            }
        }

        /// <summary>
        /// Removes the connection, test, damage and technical alarm pairs. Of PolonOutput's twelve
        /// entries, Alarm, ResetAlarm, AlarmMasking and StopAlarMmasking remain.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                logTypes.Remove(LogType.ConnectionLost);
                logTypes.Remove(LogType.ConnectionRestored);
                logTypes.Remove(LogType.EnterTest);
                logTypes.Remove(LogType.ExitTest);
                logTypes.Remove(LogType.Damage);
                logTypes.Remove(LogType.DamageUnmasked);
                logTypes.Remove(LogType.TechAlarm);
                logTypes.Remove(LogType.TechAlarmEnds);
                return logTypes;
            }
        }
    }

    /// <summary>
    /// Same orders, generic packet factories and routing as PolonOutputEKS. Its trimming differs:
    /// it keeps the test state and the connection log types.
    /// </summary>
    [Serializable]
    public class PolonOutputEWS : PolonOutput, INotLicensed
    {
        public PolonOutputEWS() { }

        /// <summary>
        /// Five-argument form; OutNb ends up 0.
        /// </summary>
        public PolonOutputEWS(string name, int nb, long parentId, int loopNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, ioType)
        {
            OutNb = 0;
        }

        public PolonOutputEWS(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, outNb, ioType)
        {
        }

        /// <summary>
        /// Removes damage, damageUnmask and techAlarm, so test and bypass stay from PolonOutput's
        /// five states.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                states.Remove(State.damage);
                states.Remove(State.damageUnmask);
                states.Remove(State.techAlarm);
                return states;
            }
        }

        /// <summary>
        /// Removes the test, damage and technical alarm log pairs but keeps ConnectionLost and
        /// ConnectionRestored. For example, PolonOutput's twelve own entries shrink to six.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                logTypes.Remove(LogType.EnterTest);
                logTypes.Remove(LogType.ExitTest);
                logTypes.Remove(LogType.Damage);
                logTypes.Remove(LogType.DamageUnmasked);
                logTypes.Remove(LogType.TechAlarm);
                logTypes.Remove(LogType.TechAlarmEnds);
                return logTypes;
            }
        }
        /// <summary>
        /// When licensed, the same four orders as PolonOutputEKS; otherwise an empty list.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var orders = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order> {
                         new Order(OrderKind.blockElement),
                         new Order(OrderKind.unblockElement),
                         new Order(OrderKind.testOn),
                         new Order(OrderKind.testOff)
                     };
                }
                return orders;
            }
        }

        /// <summary>
        /// Acts only while IsPolonControling is true; any other order kind does nothing.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement: Block(); break;
                    case OrderKind.unblockElement: UnBlock(); break;
                    case OrderKind.testOn: TestOn(); break;
                    case OrderKind.testOff: TestOff(); break;
                }
            }
        }

        /// <summary>
        /// Generic block packet, the same as PolonOutputEKS. The following three methods use the
        /// matching generic factories.
        /// </summary>
        private void Block()
        {
            PolonPacket ppBlock = PolonPacket.CreatePacketToBlock(LoopNb, Nb, OutNb);
            TrySendPacket(ppBlock);
        }

        private void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlock(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }

        private void TestOn()
        {
            PolonPacket ppTest = PolonPacket.CreatePacketToTestOn(LoopNb, Nb, OutNb);
            TrySendPacket(ppTest);
        }

        private void TestOff()
        {
            PolonPacket ppTestOff = PolonPacket.CreatePacketToTestOff(LoopNb, Nb, OutNb);
            TrySendPacket(ppTestOff);
        }

        /// <summary>
        /// Same routing as the other output classes: send directly if the owner is a transmission
        /// central, else via TransmisionId with the owner's CentNb; any lookup failure only logs.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            long parentId = this.FindDeviceId(AppObjects.Instance.Collection);
            Polon polon = AppObjects.Instance.GetAppObjectById(parentId) as Polon;
            int centNb = 0;

            if (polon != null)
            {
                centNb = polon.CentNb;

                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                 Utilities.Enums.LogsType.InformationMessage,
                 new string[] { "central to send " + polon.Name });

                if (!polon.TransmissionCentral)
                {
                    long transmId = polon.TransmisionId;
                    polon = AppObjects.Instance.GetAppObjectById(transmId) as Polon;
                    if (polon != null)
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                     Utilities.Enums.LogsType.InformationMessage,
                     new string[] { "Transmission central to send " + polon.Name });
                        polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                    Utilities.Enums.LogsType.InformationMessage,
                        new string[] { "Transmission central null " }); ;
                    }
                }
                else
                {
                    polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
            }

            else
            {
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon,
                Utilities.Enums.LogsType.InformationMessage,
                new string[] { "central is null  " });
            }
        }
    }
}
