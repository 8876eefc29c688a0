using System;
using System.Linq;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    /// <summary>
    /// Access levels are compared by their numeric values, which have gaps (4, 5 and 8 to 12 are
    /// not defined), so a level received from outside may not cast to a named member.
    /// </summary>
    public enum SaikAccessLevel
    { 
        NoAccess = 0,
        AlarmAccess =1,
        ReportAccess = 2,
        /// <summary>
        /// To protect Door you need DoorKeeper access
        /// </summary>
        DoorKeeperAccess = 3,
        /// <summary>
        /// To assign Access Group to employee (access right) or unassign you need AccessGroupAdmin access
        /// </summary>
        AccessGroupAdmin =6,
        /// <summary>
        /// To administator group you need GroupAdmin acess
        /// </summary>
        GroupAdmin = 7,
        /// <summary>
        /// You need AccessAdmin access to view Access Card and you need to have AccessGroupAdmin access to view Card Type
        /// </summary>
        AccessAdmin = 13,
        /// <summary>
        /// Administaor of employees need this right to edit First name and Last name and AdminOfEmployees right...
        /// </summary>
        AdminOfEmployees = 14
    }
    /// <summary>
    /// Order codes sent to the key cabinet; the values have gaps and must match the cabinet's
    /// numbering.
    /// </summary>
    public enum SaikOrderType
    {
        FrontDoorOpening=2,
        KeyRelease=3,
        KeyUnlock=4,
        TimeSynch=5,
        HoleRelease= 35
    }
    public enum SaikVoiceType
    {
        Off =0,
        Men =1,
        Women=2
    }
    
    /// <summary>
    /// The enum is backed by long so it can hold 64-bit ids from the JSON. The values are not
    /// declared in order, which does not affect their meaning.
    /// </summary>
    public enum SaikKeyType : long
    {
        Key = 1,
        Tube = 2,
        Locker = 3,
        /// <summary>
        /// Terminál nabízí pouze tyto sloty: 80 / 81 nebo 81 /82 nebo 8 | 82 – 86
        /// </summary>
	[System.ComponentModel.Description("Insertion")]
        Insert = 7,
        /// <summary>
        /// Use Aliases Id from security matrix: F1 = 8,F2, F3 ,F4,F5
        /// </summary>
        Door = 8,
        /// <summary>
        /// Terminál umožňuje uživateli zkompletovat obsah skříňky s kontejnerem (jeden doklad)
        /// use Aliases Id from security matrix: L1 = 9
        /// </summary>
        [System.ComponentModel.Description("Deposit with container")]
        BoxInBox=9,
        /// <summary>
        /// RfidTag is 14 even though it is declared between 9 and 10; only the value matters, not
        /// the position.
        /// </summary>
        [System.ComponentModel.Description("RFID Tag")]
        RfidTag = 14,
        /// <summary>
        /// Terminál volá M6 make result with values ID=Call back id, VALUE= Result value
        /// </summary>
        [System.ComponentModel.Description("RelayOutput")]
        Output = 10,
        /// <summary>
        /// Spárování klíče a doku alespoň jedním dokladem. Obsazení klíče je možné
        ///alespoň do jedné z přiřazených sekcí/skříněk
        /// </summary>
        [System.ComponentModel.Description("Deposit paired key")]
        PairedKey = 11,
        [System.ComponentModel.Description("Weighing object")]
        WeighingObject =21,
        [System.ComponentModel.Description("Container")]
        Containder =22,
        [System.ComponentModel.Description("Code 2D")]
        Code2D =25,
        [System.ComponentModel.Description("Unblocked key")]
        UnblockedKey =6
    }
    
    /// <summary>
    /// Guest states in lifecycle order, from reserved to expired.
    /// </summary>
    public enum SaikJsonGuestStatus
    {
        Reserved = 0,
        Registered = 1,
        Unregistered = 2,
        Expired = 3
    }

}
