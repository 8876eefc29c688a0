/*
 * Relay output of the controller with restart settings. DoCommand sends turn-on, turn-off, switch
 * and after-restart orders to the parent controller, but only while the output is connected.
 * PossibleOrders lists those four orders, MaxNb caps the number at 6, and two order-driven log
 * types come before the base ones.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4Output : Output
    {
        /// <summary>
        /// Czas w sekundach do przelaczenia wyjscia, po resecie
        /// W LC nie jest uzywana
        /// </summary>
        public double ResetTime { get; set; }

        /// <summary>
        /// Format: Flaga, czy aktywowac wyjscie po restarcie
        /// </summary>
        public int AfterRestartEnable { get; set; }

        /// <summary>
        /// Czas w sekundach na aktywowanie wyjscia po restarcie
        /// </summary>
        public double TimeAfterRestarting { get; set; }

        /// <summary>
        /// Nakazuje przed-restartowemu wyjsciu przyjedc sie "jaka" wtedy bylo
        /// 0 - brak znaczenia
        /// 1 - aktywne
        /// 2 - nieaktywne
        /// </summary>
        public int KeepStateAfterRestart { get; set; }

        public LanControllerV4Output()
        {
        }

        public LanControllerV4Output(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
        }

        public override int MaxNb
        {
            get { return 6; }
        }


        internal override void DoCommand(Order order)
        {
            // The parent is found by ParentId in the shared registry; if the parent is not a
            // controller or the output is disconnected, the order does nothing.
            AppObject parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (parent is LanControllerV4 && IsConnected)
            {
                // Order kinds that are not listed here are ignored.
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        (parent as LanControllerV4).SetOutputOnDevice(Nb, true);
                        break;
                    case OrderKind.turnOff:
                        (parent as LanControllerV4).SetOutputOnDevice(Nb, false);
                        break;
                    // Switch leaves the new state to the controller's SwitchOutputOnDevice instead
                    // of choosing true or false here.
                    case OrderKind.Switch:
                        (parent as LanControllerV4).SwitchOutputOnDevice(Nb);
                        break;
                    // The order's Enable, Value and Keep are sent to the controller as three calls
                    // in that order, each for this output's Nb.
                    case OrderKind.enableTimeAfterRestart:
                        (parent as LanControllerV4).EnableAfterRestartSetValues(Nb, (order as EnableAfterRestartOrder).Enable);
                        (parent as LanControllerV4).TimeAfterRestartingSetValues(Nb, (order as EnableAfterRestartOrder).Value);
                        (parent as LanControllerV4).OutSaveStateSetValues(Nb, (order as EnableAfterRestartOrder).Keep);
                        break;
                }
            }


        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A fresh list is built on each read; the after-restart entry is an
                // EnableAfterRestartOrder so that DoCommand can read its Enable, Value and Keep.
                return new List<Order> { new Order(OrderKind.turnOff), new Order(OrderKind.turnOn), new Order(OrderKind.Switch), new EnableAfterRestartOrder(OrderKind.enableTimeAfterRestart, 0, 65535, 30.0,0,0) };
            }
        }


        /// <summary>
        /// Jakie log'i alarmowe mozliwe sa do przypisania do zdarzen dla tego obiektu.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var logList = new List<LogType>
                                  {
                                      LogType.OutputOnByOrder,
                                      LogType.OutputOffByOrder
                                  };
                // The order-driven on/off types come first, then the base types.
                logList.AddRange(base.PossibleLogTypes);
                return logList;
            }
        }


    }
}
