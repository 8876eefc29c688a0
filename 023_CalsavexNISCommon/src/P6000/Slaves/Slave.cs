/*
 * Describes one slave unit to be polled and turns the register addresses it needs into read
 * requests. CreateRegistersLists groups consecutive addresses into runs, and each run becomes a
 * SystemSlaveRegistersToRead tagged with this slave's unit id, register type and slave type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlaren.Integrations.Polon.Common;

namespace Calsavex.NIS.Common.P6000.Slaves
{
    [Serializable]
    public class Slave
    {
        public Polon6000RegisterType RegisterType { get; set; }
        public SlaveTypes SlaveType { get; set; }

        public byte SlaveShift { get; set; }
        public string Name { get; set; }

        public string LogDisplayName
        {
            // Pads the id to two characters; for example, SlaveUnitId 5 gives "Slave  5".
            get { return "Slave " + SlaveUnitId.ToString().PadLeft(2, ' '); }
        }

        public long ParentId { get; set; }
        public byte SlaveUnitId { get; set; }


        public Slave(string name, long parentId, byte slaveUnitId, Polon6000RegisterType regType, SlaveTypes slaveType)
        {
            RegisterType = regType;
            this.Name = name;
            this.SlaveUnitId = slaveUnitId;
            this.ParentId = parentId;
            this.SlaveType = slaveType;
            // The full constructor starts with an empty request list, and CreateRegistersLists
            // appends to it.
            RegistersList = new List<SystemSlaveRegistersToRead>();
        }

        public List<SystemSlaveRegistersToRead> RegistersList { get; set; }




        /// <summary>
        /// Adjacency is checked only between neighbours, so runs form only when keyList is in
        /// ascending order; an empty list adds nothing. Example: keys 10, 11, 12, 20 yield a run at
        /// 10 with 3 registers, then a run at 20 with 1. The loop ends once a run's last register
        /// reaches the largest key, 20.
        /// </summary>
        public void CreateRegistersLists(System.Collections.Generic.List<UInt16> keyList)
        {
            if (RegistersList == null)
                RegistersList = new List<SystemSlaveRegistersToRead>();

            if (keyList.Count > 0)
            {
                UInt16 startRegister;
                byte registersNb;
                int i = 0;

                do //przejdz po wszystkich elementach listy zaczytanych adresow
                {
                    startRegister = keyList[i];
                    registersNb = 1;

                    for (int m = i; m < (keyList.Count - 1); m++) //przejdz po wszystkich kolejnych elementach listy liczac ile ich po kolei jest +1 = rejestry do pobrania
                    {
                        i++;
                        if ((keyList[m + 1] - keyList[m]) != 1)
                            break;
                        else
                        {
                            registersNb += 1;
                            // A run is closed once it reaches 125 registers.
                            if (registersNb == 125)
                                break;
                        }
                    }

                    RegistersList.Add(new SystemSlaveRegistersToRead(SlaveUnitId, startRegister, registersNb, RegisterType, SlaveType));

                } while ((startRegister + registersNb - 1) < keyList.Max());
            }

        }
    }


}
