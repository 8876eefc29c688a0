using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater._1._15
{
    public class Polon6000ModbusSlaveLinearElementUpdater :ConfigurationUpdaterBase
    {
        /// <summary>
        /// Fixes the release version, so RequiresUpdate is true for any configuration below
        /// 1.15.63.0.
        /// </summary>
        public Polon6000ModbusSlaveLinearElementUpdater(string configuratonDirectory, string logDirectory)
            :base(configuratonDirectory, logDirectory, new System.Version(1, 15, 63, 0))
        {
            
        }

        /// <summary>
        /// Returns false when AppObjects cannot be loaded, and the save result otherwise. A failed
        /// save is also written to the log.
        /// </summary>
        public override bool PerformUpdate(System.Version version)
        {
            AppObjects appObjects = Load<AppObjects>();
            if (appObjects != null)
            {
                
                // OfType filters by runtime type, so each pass touches only elements of that type
                // and skips every other application object.
                foreach(var fireDetector in appObjects.LAppObjects.OfType<Polon6000FireDetector>())
                {
                    ReCalculateModbus_Polon6000FireDetector(fireDetector);                   
                }

                foreach(var linearElement in appObjects.LAppObjects.OfType<Polon6000LinearElement>())
                {
                    ReCalculateModbus_Polon6000LinearElement(linearElement);
                }
                
                foreach (var ropElement in appObjects.LAppObjects.OfType<Polon6000ROP>())
                {
                    ReCalculateModbus_Polon6000ROPElement(ropElement);
                }
                
                bool saved = appObjects.Save(ConfigurationDirectory);
                if (!saved)
                {
                    Log("Polon6000ModbusSlaveLinearElementUpdater: Saving AppObjects FAILED");
                }
                return saved;
            }
            return false;
        }

        /// <summary>
        /// Addressing previously stored on the detector is discarded. Only the loop and element
        /// numbers feed the new values.
        /// </summary>
        private void ReCalculateModbus_Polon6000FireDetector(Polon6000FireDetector fireDetector)
        {
            var newModbus = Config6000ElemModbus.CreateModbusForLinearElement(fireDetector.LoopNb, fireDetector.Nb);

            fireDetector.SlaveUnitId = newModbus.SlaveUnitId;
            fireDetector.SlaveUnitId = newModbus.SlaveUnitId;
            fireDetector.RegisterAddress = newModbus.RegisterAddress;
            fireDetector.DamageRegisterAddress = newModbus.DamageRegisterAddress;
            fireDetector.BlockRegisterAddress = newModbus.BlockRegisterAddress;
            fireDetector.TestRegisterAddress = newModbus.TestRegisterAddress;
        }

        private void ReCalculateModbus_Polon6000LinearElement(Polon6000LinearElement linearElement)
        {
            var newModbus = Config6000ElemModbus.CreateModbusForLinearElement(linearElement.LoopNb, linearElement.Nb);

            linearElement.SlaveUnitId = newModbus.SlaveUnitId;
            linearElement.SlaveUnitId = newModbus.SlaveUnitId;
            linearElement.RegisterAddress = newModbus.RegisterAddress;
            linearElement.DamageRegisterAddress = newModbus.DamageRegisterAddress;
            linearElement.BlockRegisterAddress = newModbus.BlockRegisterAddress;
            linearElement.TestRegisterAddress = newModbus.TestRegisterAddress;
        }

        /// <summary>
        /// ROP elements take their addresses from the same linear-element calculation as detectors
        /// and linear elements.
        /// </summary>
        private void ReCalculateModbus_Polon6000ROPElement(Polon6000ROP ropElement)
        {
            var newModbus = Config6000ElemModbus.CreateModbusForLinearElement(ropElement.LoopNb, ropElement.Nb);

            ropElement.SlaveUnitId = newModbus.SlaveUnitId;
            ropElement.RegisterAddress = newModbus.RegisterAddress;
            ropElement.DamageRegisterAddress = newModbus.DamageRegisterAddress;
            ropElement.BlockRegisterAddress = newModbus.BlockRegisterAddress;
            ropElement.TestRegisterAddress = newModbus.TestRegisterAddress;
        }


    }
}
