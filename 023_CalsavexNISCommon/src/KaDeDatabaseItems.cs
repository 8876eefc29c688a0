using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A controller row of the KaDe access database (table Controller), with the doors, inputs
    /// and outputs KaDeDatabase reads for it from the Door and Alarm tables.
    /// </summary>
    public class DbController
    {
        public DbController(long id, string name, long doorNum, string commString, int commAddress, int commMode, long contType)
        {
            Id = id;
            Name = name;
            DoorNum = doorNum;
            IP = commString;
            Address = commAddress;
            CommMode = commMode;
            ContType = contType;
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public long DoorNum { get; set; }

        /// <summary>
        /// The communication string of the row: the controller's (or its converter's) IP address
        /// when CommMode is TCP/IP.
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// The controller's address on its bus.
        /// </summary>
        public int Address { get; set; }

        public int CommMode { get; set; }

        /// <summary>
        /// The controller type code (StaticToolsProtocol.KaDeContType).
        /// </summary>
        public long ContType { get; set; }

        public List<DbDoor> LDbDoors { get; } = new List<DbDoor>();

        public List<DbDetector> LDbDetectors { get; } = new List<DbDetector>();

        public List<DbExInput> LDbExInputs { get; } = new List<DbExInput>();

        public List<DbOutput> LDbOutptus { get; } = new List<DbOutput>();

        public List<DbExOutput> LDbExOutputs { get; } = new List<DbExOutput>();
    }

    public class DbDoor
    {
        public DbDoor(long id, string name, int doorNb)
        {
            Id = id;
            Name = name;
            DoorNb = doorNb;
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public int DoorNb { get; set; }
    }

    public class DbDetector
    {
        public DbDetector(string name, int detectorNb)
        {
            Name = name;
            DetectorNb = detectorNb;
        }

        public string Name { get; set; }

        public int DetectorNb { get; set; }

        /// <summary>
        /// The week schedule (DbWeekSchedule.Id) that arms the input.
        /// </summary>
        public long WeekDbId { get; set; }
    }

    public class DbExInput
    {
        public DbExInput(string name, int inputNb)
        {
            Name = name;
            InputNb = inputNb;
        }

        public string Name { get; set; }

        public int InputNb { get; set; }

        public long WeekDbId { get; set; }
    }

    public class DbOutput
    {
        public DbOutput(string name, int outputNb)
        {
            Name = name;
            OutputNb = outputNb;
        }

        public string Name { get; set; }

        public int OutputNb { get; set; }
    }

    public class DbExOutput
    {
        public DbExOutput(string name, int outputExNb)
        {
            Name = name;
            OutputExNb = outputExNb;
        }

        public string Name { get; set; }

        public int OutputExNb { get; set; }
    }
}
