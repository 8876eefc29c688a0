/*
 * Corrects the Modbus addressing of Polon 6000 objects stored in AppObjects, touching only objects
 * whose SlaveUnitId is above 3. Central modules get RegisterAddress filled from
 * DamageRegisterAddress when it is zero. Fire detectors, linear elements and ROP elements have
 * their register address, damage register address and slave unit id recomputed from loop and
 * element number, and all three are overwritten when any one differs. The whole AppObjects
 * collection is then saved. If AppObjects cannot be loaded the update returns false, and a failed
 * save is logged and also returns false.
 */
using System;
using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    public class Polon6000ModbusUpdater : ConfigurationUpdaterBase
    {
        public Polon6000ModbusUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 12, 33, 0))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            var objs = Load<AppObjects>();
            if (objs != null)
            {
                foreach (Polon6000CentralModule centralModule in objs.LAppObjects.OfType<Polon6000CentralModule>())
                {
                    // Objects with a SlaveUnitId of 3 or below are left as they are.
                    if (centralModule.SlaveUnitId > 3)
                    {
                        ReCalculateModbus_Polon6000CentralModule(centralModule);
                    }
                }
                foreach (Polon6000FireDetector fireDetector in objs.LAppObjects.OfType<Polon6000FireDetector>())
                {
                    if (fireDetector.SlaveUnitId > 3)
                    {
                        ReCalculateModbus_Polon6000FireDetector(fireDetector);
                    }
                }
                foreach (Polon6000LinearElement linearElement in objs.LAppObjects.OfType<Polon6000LinearElement>())
                {
                    if (linearElement.SlaveUnitId > 3)
                    {
                        ReCalculateModbus_Polon6000LinearElement(linearElement);
                    }
                }
                foreach (Polon6000ROP ropElement in objs.LAppObjects.OfType<Polon6000ROP>())
                {
                    if (ropElement.SlaveUnitId > 3)
                    {
                        ReCalculateModbus_Polon6000ROPElement(ropElement);
                    }
                }

                // Save runs even when no object changed, so the file is rewritten on every run
                // that loads AppObjects.
                var rv = objs.Save(ConfigurationDirectory);
                if (!rv)
                {
                    Log("Polon6000ModbusUpdater: Saving AppObjects FAILED");
                }
                return rv;
            }
            return false;
        }

        private void ReCalculateModbus_Polon6000CentralModule(Polon6000CentralModule centralModule)
        {
            // Only fills a missing address: a module with RegisterAddress 0 and
            // DamageRegisterAddress 100 ends with RegisterAddress 100, and a nonzero
            // RegisterAddress is never overwritten.
            if (centralModule.RegisterAddress == 0 && centralModule.DamageRegisterAddress > 0)
            {
                centralModule.RegisterAddress = centralModule.DamageRegisterAddress;
            }
        }
        private void ReCalculateModbus_Polon6000FireDetector(Polon6000FireDetector fireDetector)
        {
            // The expected values come from the same CreateModbusForLinearElement helper used for
            // linear and ROP elements, so all three kinds get identical addressing for a given
            // loop and element number.
            var checkMod = Config6000ElemModbus.CreateModbusForLinearElement(fireDetector.LoopNb, fireDetector.Nb);
            // All three fields are written together, so a mismatch in any one of them also
            // rewrites the other two with the computed values.
            if (fireDetector.RegisterAddress != checkMod.RegisterAddress ||
                 fireDetector.DamageRegisterAddress != checkMod.DamageRegisterAddress ||
                 fireDetector.SlaveUnitId != checkMod.SlaveUnitId)
            {
                fireDetector.RegisterAddress = checkMod.RegisterAddress;
                fireDetector.DamageRegisterAddress = checkMod.DamageRegisterAddress;
                fireDetector.SlaveUnitId = checkMod.SlaveUnitId;
            }

        }
        private void ReCalculateModbus_Polon6000LinearElement(Polon6000LinearElement linearElement)
        {
            var checkMod = Config6000ElemModbus.CreateModbusForLinearElement(linearElement.LoopNb, linearElement.Nb);
            if (linearElement.RegisterAddress != checkMod.RegisterAddress ||
                 linearElement.DamageRegisterAddress != checkMod.DamageRegisterAddress ||
                 linearElement.SlaveUnitId != checkMod.SlaveUnitId)
            {
                linearElement.RegisterAddress = checkMod.RegisterAddress;
                linearElement.DamageRegisterAddress = checkMod.DamageRegisterAddress;
                linearElement.SlaveUnitId = checkMod.SlaveUnitId;
            }
        }
        private void ReCalculateModbus_Polon6000ROPElement(Polon6000ROP ropElement)
        {
            // Same recomputation as for fire detectors, applied to ROP elements.
            var checkMod = Config6000ElemModbus.CreateModbusForLinearElement(ropElement.LoopNb, ropElement.Nb);
            if (ropElement.RegisterAddress != checkMod.RegisterAddress ||
                 ropElement.DamageRegisterAddress != checkMod.DamageRegisterAddress ||
                 ropElement.SlaveUnitId != checkMod.SlaveUnitId)
            {
                ropElement.RegisterAddress = checkMod.RegisterAddress;
                ropElement.DamageRegisterAddress = checkMod.DamageRegisterAddress;
                ropElement.SlaveUnitId = checkMod.SlaveUnitId;
            }
        }
    }
}
