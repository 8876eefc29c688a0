/*
 * Groups a device's digital inputs and outputs into two collections and keeps the owning device
 * beside them. The constructors either create empty collections, fill them with numbered DI and DO
 * elements, or take the collections the device already exposes. UpdateOutputs forwards a timeout
 * refresh to every output.
 */
using System;
using System.Linq;

namespace Quasaren.Common.Base.DIO
{
    [Serializable]
    public class DInOut
    {
        protected DigitalInputs inputs;
        protected DigitalOutputs outputs;

        /// <summary>
        /// The device is not serialized, so after deserialization Owner is null until it is set
        /// again.
        /// </summary>
        [NonSerialized]
        protected Quasaren.Common.Interfaces.Devices.IDevice dev;

        #region Constructors
        public DInOut()
        {
            inputs = new DigitalInputs();
            outputs = new DigitalOutputs();
        }
        public DInOut(Quasaren.Common.Interfaces.Devices.IDevice dev) : this()
        {
            this.dev = dev;
        }
        public DInOut(Quasaren.Common.Interfaces.Devices.IDevice dev, bool cloneRef)
        {
            this.dev = dev;
            // With cloneRef true, this object takes the collections dev.DIO exposes instead of
            // making new ones, so dev must be non-null and already have its DIO set.
            if (cloneRef)
            {
                inputs = dev.DIO.Inputs;
                outputs = dev.DIO.Outputs;
            }
            else
            {
                inputs = new DigitalInputs();
                outputs = new DigitalOutputs();
            }
        }

        public DInOut(Quasaren.Common.Interfaces.Devices.IDevice dev, int DIcount, int DOcount)
            : this(dev)
        {
            // The elements get ids 0 to count-1; for example, DIcount 3 creates inputs 0, 1 and 2,
            // which DI shows as names ending in 1 to 3.
            for (int i = 0; i < DIcount; i++) inputs.Add(new DI(dev, i));
            for (int i = 0; i < DOcount; i++) outputs.Add(new DO(dev, i));
        }
        #endregion
        #region Properties
        /// <summary>
        /// Excluded from XML serialization, matching the binary NonSerialized rule on the field.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Quasaren.Common.Interfaces.Devices.IDevice Owner { get { return dev; } set { dev = value; } }

        public DigitalInputs Inputs
        {
            get { return inputs; }
            set { inputs = value; }
        }
        public DigitalOutputs Outputs
        {
            get { return outputs; }
            set { outputs = value; }
        }
        #endregion

        public override string ToString()
        {
            return text_Name;
        }
        public override bool Equals(object obj)
        {
            DInOut d = obj as DInOut;
            if (d == null) return false;
            // Equality looks only at the input and output counts, so two groups with the same
            // counts are equal whatever their elements or devices.
            if (inputs.Count != d.Inputs.Count) return false;
            if (outputs.Count != d.Outputs.Count) return false;
            return true;
        }

        /// <summary>
        /// Aktualizuje stan wyjsć o ich ostatnio załaczone wartości
        /// </summary>
        public void UpdateOutputs()
        {
            // Outputs are refreshed in index order through ValueUpdate_Timeout on each one.
            for (int ind = 0; ind < Outputs.Count; ind++)
                Outputs[ind].ValueUpdate_Timeout();
        }

        /// <summary>
        /// Static text shared by all instances and returned by ToString.
        /// </summary>
        private static string text_Name = "Digital IO";

    }
}
