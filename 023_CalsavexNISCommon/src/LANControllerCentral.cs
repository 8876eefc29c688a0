/*
 * Simulator server that owns LAN controller children and feeds their readings into the kernel. On
 * each GetAndSetStates it collects its LANControllerAnalogInputSim children into
 * listLANControllers. It then sends one changeValue request listing their Ids, writes every
 * changed temperature through the kernel, and passes the remaining children to the base server.
 * listLANControllers is shared state: it is filled at the start of GetAndSetStates and read later
 * by SetValues and GetAndSetStateWitoutLanControler. Output and program-alarm commands from child
 * objects are forwarded to the simulator through DoCommandSim.
 */
using Logs.Enum;
using Calsavex.NIS.Common.Essential.MeasureData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerCentral : SimulatorServer, IProgramAlarm, ISimulator,INotLicensed
    {
        private List<LANControllerAnalogInputSim> listLANControllers;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }
        public List<StateValueDouble> ListStateValueDouble { get; set; }

        public LANControllerCentral()
            : base()
        {

            listLANControllers = new List<LANControllerAnalogInputSim>();
            ListStateValueDouble = new List<StateValueDouble>();

        }

        public LANControllerCentral(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {
            listLANControllers = new List<LANControllerAnalogInputSim>();
            ListStateValueDouble = new List<StateValueDouble>();

        }

        public override bool SetState(State state, int val)
        {
            // Converted before the base call but used only when the state is alarmProgram.
            bool result = Tools.IntToBool(val);
            bool resultBase = base.SetState(state, val);
            if (resultBase)
            {
                // The program alarm is forwarded only after the base class has accepted the
                // change, so a rejected state sends nothing to the simulator.
                if (state == State.alarmProgram)
                {
                    SetProgramAlarm(Id, result);
                }
            }

            return resultBase;


        }

        public override void GetAndSetStates(List<AppObject> listChildren)
        {
            // Rebuilt on every poll so that SetValues and the filtering step see the current
            // children. OfType never returns null; a list without analog inputs gives an empty
            // list.
            listLANControllers = GetListOfType<LANControllerAnalogInputSim>(listChildren);

            if (listLANControllers != null && listLANControllers.Count > 0)
            {

                AskAndSetValue();

                // Runs after AskAndSetValue, and still runs when the simulator returned nothing.
                GetAndSetStateWitoutLanControler();

            }
            else
            {
                // With no analog inputs, every child is handled by the base server unchanged.
                base.GetAndSetStates(listChildren);
            }
        }

        private void AskAndSetValue()
        {
            var controllerIdsValues = GetIdsFromLanControllers(listLANControllers);

            // One request carries every analog input Id. The reply is expected to hold a
            // List<ChangeStateAnalogInputSim> in Value; a null reply or null Value leaves all
            // readings as they were.
            var response = SendAndRead(new MessageSim(MessageTypeSim.changeValue, controllerIdsValues));
            if (response != null && response.Value != null)
            {
                SetValues(response);
            }
        }

        private List<ChangeStateAnalogInputSim> GetIdsFromLanControllers(List<LANControllerAnalogInputSim> listLANControllers)
        {
           List<ChangeStateAnalogInputSim> lsIDs = new List<ChangeStateAnalogInputSim>();
            foreach (var item in listLANControllers)
            {
                // Each entry holds only the Id, with 0 as its second argument.
                lsIDs.Add(new ChangeStateAnalogInputSim(item.Id, 0));
            }
            return lsIDs;
        }

        private void GetAndSetStateWitoutLanControler()
        {
            // Works on a binary clone of the member listChildren, not on the method argument, so
            // the member list keeps its analog inputs. Remove is called for each analog input
            // before the rest is handed to the base class.
            var withoutLanControllers = Cloner.CloneBinary(listChildren);

            foreach (LANControllerAnalogInputSim item in listLANControllers)
            {
                withoutLanControllers.Remove(item);
            }

            base.GetAndSetStates(withoutLanControllers);
        }

        private void SetValues(MessageSim response)
        {
            // The as cast yields null for any other payload type, and the method then does
            // nothing.
            var controllerIdValue = (response.Value as List<ChangeStateAnalogInputSim>);

            if (controllerIdValue != null && controllerIdValue.Count > 0)
            {
                foreach (var item in controllerIdValue)
                {
                    // Reply entries are matched to children by Id; an Id with no matching child is
                    // skipped.
                    var appObject = listLANControllers.FirstOrDefault(x => x.Id == item.IdSim);
                    // Only changed readings are written. For example, with ValueTmp 21.5, a reply
                    // of 21.5 is skipped. A reply of 22.0 calls SetValue, stores 22.0 and, for
                    // measurement objects, records a measure. The comparison is exact double
                    // equality.
                    if (appObject != null && appObject.ValueTmp != item.Temperature)
                    {
                        Kernel.KernelFactory.Instance.SetValue(appObject, item.Temperature);
                        appObject.ValueTmp = item.Temperature;
                        // A measure result is produced only when the input also implements
                        // IMeasurment; it reuses the input's unit and its unit-based measure name.
                        IMeasurment measurment = appObject as IMeasurment;
                        if (measurment != null)
                        {
                            MeasureResult measureResult = new MeasureResult(
                                    appObject.GetMeasureNameByUnit());

                            measureResult.Unit = appObject.Unit;
                            measureResult.Value = item.Temperature;

                            Kernel.KernelFactory.Instance.SetMeasure(measurment, measureResult);

                        }
                    }
                }
            }
        }

        public List<T> GetListOfType<T>(List<AppObject> listAppObjects)
        {

            return listAppObjects.OfType<T>().ToList();
        }

        internal void SetOutputOnDevice(long Id, bool val)
        {
            // Set and switch send the same on command. For a switch, the caller has already
            // inverted the current value.
            DoCommandSim(Id, State.on, val);
        }

        internal void SwitchOutputOnDevice(long Id, bool val)
        {
            DoCommandSim(Id, State.on, val);
        }
        internal void SetPWMDutyOnDevice(AppObject appObject, double val)
        {
            // Unlike the other commands, this one does not go through DoCommandSim. It writes val
            // times ten straight into the kernel, for example 4.5 becomes 45.
            Kernel.KernelFactory.Instance.SetValue(appObject, val*10);
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            DoCommandSim(Id, State.alarmProgram, val);
        }
    }
}
