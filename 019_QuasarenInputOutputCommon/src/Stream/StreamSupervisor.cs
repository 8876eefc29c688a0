/*
 * Watches a set of cameras and reports, for the current scenario, a state derived from whether all
 * their streams are connected. Each read of IsOn polls the cameras and feeds the result into a
 * State. On a change it turns on the matching conditions and logs the transition, then checks the
 * condition for the scenario read from PosssEngine. A Closed condition is reported once and reset
 * to Open. Camera list, conditions and server ip are recreated when null, and Clone copies only
 * the name, id and cameras.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Static;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Enums.Devices;
using Quasaren.InputOutputCommon.General;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quasaren.InputOutputCommon.Stream
{
    [Serializable]
    public class StreamSupervisor : QuasarenObject, IStreamListIOElement, IInput_StreamSupervisor, INotifyPropertyChanged
    {

        /// <summary>
        /// Not serialized; the MyState getter recreates it when it is null.
        /// </summary>
        [NonSerialized]
        private State myState;

        [Obsolete("Korzysta ze zmiennej globalnej powiązanej z inną klasą")]
        public int GetScenarioID_FromPosssEngine
        {
            // Reads the current scenario from a global engine on each access; IsOn calls it up to
            // twice per read.
            get { return Quasaren.Common.Root.PosssEngine.GetScenario(); }
        }

        private List<int> cameraIdList = new List<int>();

        private StreamSupervisorConditions condition = new StreamSupervisorConditions();

        /// <summary>
        /// Not serialized, so after loading ServerIp reads back as an empty string through the
        /// getter's null check.
        /// </summary>
        [NonSerialized]
        private string serverIp = "";

        public StreamSupervisor()
        {
            this.Name = "default";
        }

        /// <summary>
        /// Copies the name, id and a new camera list only; the clone starts with empty conditions
        /// and an empty ServerIp.
        /// </summary>
        public object Clone()
        {
            var clonedQuasarenObject = new StreamSupervisor()
            {
                Name = this.Name,
                QuasarenId = this.QuasarenId,
                CameraIdList = new List<int>(this.CameraIdList)
            };
            return clonedQuasarenObject;
        }

        public List<int> CameraIdList
        {
            get
            {
                if (cameraIdList == null) cameraIdList = new List<int>();
                return cameraIdList;
            }
            set
            {
                cameraIdList = value;
            }
        }

        public StreamSupervisorConditions Condition
        {
            get
            {
                if (condition == null) condition = new StreamSupervisorConditions();
                return condition;
            }
            set
            {
                condition = value;
            }
        }

        public string ServerIp
        {
            get
            {
                if (serverIp == null) serverIp = "";
                return serverIp;
            }
            set
            {
                serverIp = value;
            }
        }

        public override string ToString() { return Name; }

        #region IInput_SystemInformation

        public int Id { get { return QuasarenId; } }

        State MyState
        {
            get
            {
                if (myState == null)
                    myState = new State();
                return myState;
            }
            set { myState = value; }
        }

        public InputOutputState IsOn
        {
            get
            {

                // Current is set before WasChanged is read, so the start guard is already cleared:
                // on the first read a true result counts as a change from the default false, a
                // false result does not.
                MyState.Current = StreamSupervisorStateUpdater();
                // This operation type is the value that conditions are compared against: true maps
                // to State_1, false to State_0.
                var operationType = MyState.Current ? StreamSupervisorOperationType.State_1 : StreamSupervisorOperationType.State_0;
                if (MyState.WasChanged)
                {
                    Condition.UpdateState(operationType);
                    Log(Name + OperationTypeTranslator.GetString_StreamSupervisorOperationType(operationType));
                }

                // A Closed state for this scenario and operation type is passed on only once:
                // every condition of the scenario is then set to Open, so later reads return Open
                // until something sets Closed again.
                if (Condition.GetIsOn(GetScenarioID_FromPosssEngine, operationType) == InputOutputState.Closed)
                {
                    Condition.SetIsOn(GetScenarioID_FromPosssEngine, InputOutputState.Open);
                    return InputOutputState.Closed;
                }
                return InputOutputState.Open;
            }
        }

        /// <summary>
        /// True when every camera that is found is StreamConnected; ids with no camera are skipped,
        /// so an empty list or only missing ids give true. The loop stops at the first camera in
        /// any other state.
        /// </summary>
        bool StreamSupervisorStateUpdater()
        {
            var output = true;
            foreach (var cameraId in CameraIdList)
            {
                ICamera camera = Quasaren.Common.Root.BaseQuasarenRoot.Devices.GetCameraById(cameraId);
                if (camera != null)
                {
                    if (camera.State != ECameraState.StreamConnected)
                    {
                        output = false;
                        break;
                    }
                }
            }

            return output;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        [Category("General"), Browsable(true)]
        public virtual String Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Stamp of the first condition for the current scenario, or DateTime.MinValue if it has
        /// none.
        /// </summary>
        public DateTime LastOnStamp
        {
            get { return Condition.LastOnStamp(GetScenarioID_FromPosssEngine); }
        }

        public string NameElement { get { return Name; } }
        public string DescriptionElement { get { return Name; } }

        #endregion

        #region BaseOfQuasarenObject

        public override string CloseInit(Common.Interfaces.ICmd cmd)
        {
            return "close init";
        }

        public override string OpenInit(Common.Interfaces.ICmd cmd)
        {
            return "open init";
        }

        /// <summary>
        /// Writes at Urgent priority under the stream supervisor technical log type; being virtual,
        /// subclasses can override where it goes.
        /// </summary>
        protected virtual void Log(String Text)
        {
            Quasaren.Common.Root.LogApplication(Text, Priority.Urgent, LogType.System_Automat_StreamSupervisor_Tech);
        }

        #endregion

    }
}
