/*
 * Models a conventional line of a Polon 6000 central module, adding an active flag, a pre-reset
 * flag and a pre-reset time to the shared line handling of Polon6000Line. The three settings are
 * logged through translated Yes/No texts and a time text, and CopyPropertiesFromAnother carries
 * them between instances. Unlike the addressed line, this type accepts test and alarm states. With
 * the Polon control license it also offers test on and test off orders besides block and unblock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Res = Translation.dictionary;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class Polon6000ConventionalLine : Polon6000Line,IPolon6000ConventionalLine
    {
        public Polon6000ConventionalLine(Polon6000CentralModule module, Config6000ElemModbus ce6000modbus,BasePolonParameters param)
            : base(module, ce6000modbus, param)
        {
            // Both constructors set LineType, which IsTheSame uses to keep a conventional line
            // from matching an addressed line with the same number.
            LineType = Polon6000LineType.ConventionalLine;
        }

        public Polon6000ConventionalLine()
        {
            LineType = Polon6000LineType.ConventionalLine;
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // Only another conventional line is copied from; any other object leaves this one
            // untouched.
            Polon6000ConventionalLine polon6000ConventionalLine = anotherAppObject as Polon6000ConventionalLine;
            if (polon6000ConventionalLine != null)
            {
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);

                this.IsPrereset = polon6000ConventionalLine.IsPrereset;
                this.IsActive = polon6000ConventionalLine.IsActive;
                this.PreresetTimeSpan = polon6000ConventionalLine.PreresetTimeSpan;
            }
        }

        public bool IsActive { get; set; }
        [IgnorePropertyOnComparasion]
        public string ActiveText
        {
            get
            {
                // The Yes/No texts come from the translation dictionary, so their wording follows
                // the current language.
                if(IsActive)
                    return Res.Instance["Yes"];
                else
                    return Res.Instance["No"];
            }
        }
        [IgnorePropertyOnComparasion]
        public string PreresetText
        {
            get
            {
                if (IsPrereset)
                    return Res.Instance["Yes"];
                else
                    return Res.Instance["No"];
            }
        }

        [IgnorePropertyOnComparasion]
        public string PreresetTimeText
        {
            get
            {
                // TimeSpan.ToString uses the constant format; for example, 90 seconds gives
                // 00:01:30.
                return this.PreresetTimeSpan.ToString();
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override PropertyInfo[] LogProperties
        {
            get
            {
                // Besides the three setting texts, the module number and zone number are logged;
                // the addressed line does not log either of them.
                return new List<PropertyInfo>()
                {
                    typeof(Polon6000ConventionalLine).GetProperty("ActiveText"),
                    typeof(Polon6000ConventionalLine).GetProperty("PreresetText"),
                    typeof(Polon6000ConventionalLine).GetProperty("PreresetTimeText"),
                    typeof(Polon6000ConventionalLine).GetProperty("LineNumber"),
                    typeof(Polon6000ConventionalLine).GetProperty("DeviceType"),
                    typeof(Polon6000ConventionalLine).GetProperty("LoopNb"),
                    typeof(Polon6000ConventionalLine).GetProperty("Nb"),
                    typeof(Polon6000ConventionalLine).GetProperty("ModuleNumber"),
                    typeof(Polon6000ConventionalLine).GetProperty("ZoneNb"),
                }.ToArray();
            }
        }

        public bool IsPrereset { get; set; }

        public TimeSpan PreresetTimeSpan { get; set; }

        /// <summary>
        /// States that element can accepted
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Test and both alarm states are listed because Polon6000Line.SetDataOnElement
                // sets test and alarm from the element-state register.
                return new List<State>()
                {
                        State.damage,
                        State.bypass,
                        State.test,
                        State.connected,
                        State.noLicense,
                        State.alarm,
                        State.alarmProgram
                };
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> orders = new List<Order>();

                // The four orders map one to one to Block, Unblock, TestOn and TestOff in
                // Polon6000Line.DoCommand.
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order>()
                    {
                        new Order(OrderKind.blockElement),
                        new Order(OrderKind.unblockElement)
                                                ,
                        new Order(OrderKind.testOn)                        
                        ,
                        new Order(OrderKind.testOff)
                    };
                }

                return orders;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Adds nothing of its own and returns the base log types in a new list.
                List<LogType> logTypes = new List<LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        /// <summary>
        /// Полонокие возможные ошибки асинхронного демона (переопределенное в потомках)
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Fault codes 0 to 2, built anew on every read.
                return new List<DamageDescription>(
                    new List<DamageDescription>
                    {
                        new DamageDescription("General damage of line",0),
                        new DamageDescription("Short circuit of line",1),
                        new DamageDescription("Break",2)
                    }
                    );
            }
        }
    }
}
