/*
 * Holds snapshots of an alarm control panel's state: check strings and indices, fault and alarm
 * flags, name tables, and per-partition status. Only StructCentralCheck, StructPartition and
 * StructSystemCheck carry the Serializable attribute. StructSystemCheck wraps an array of
 * StructCentralCheck, and its Equals walks that array, calling StructCentralCheck.Equals on each
 * pair, so the two snapshots match only when every element matches. The remaining classes are
 * plain field containers with no logic.
 */
using System;

namespace Quasaren.Common.Structs.Devices.Alarm
{
    //Podstawowe informacje dotyczące centrali
    [Serializable]
    public class StructCentralCheck
    {
        public string DVSCheckStatusLinii; //bity stanu linii
        public string DVSCheckStatusPodsystemow; //bity stanu podsystemów
        public string DVSCheckStatusAlarmow; //bity alammów w obiekcie
        public string DVSCheckStatusUsterek; //bits faulty in object
        public string DVSCheckOpisyObiektu; //bity opisów elementów w obiekcie
        public string DVSCheckProgram; //oznaczenie programu pod którym pracuje centrala  
        public int INDEX_OBIEKTU; //index obiektu w sterowniku
        public int INDEX_TREE; //index obiektu na drzewie

        /// <summary>
        /// This is an overload taking StructCentralCheck, not an override of object.Equals, so
        /// GetHashCode and any call through an object reference keep reference equality. It is also
        /// what StructSystemCheck.Equals calls for each array element.
        /// </summary>
        public Boolean Equals(StructCentralCheck obj)
        {
            // A null argument gives false, so a missing element on the other side of
            // StructSystemCheck.Equals yields false rather than an exception.
            if (obj == null)
                return false;

            // String == compares by value, and two nulls are equal. Two instances with identical
            // strings but different INDEX_TREE values (for example 3 and 4) give false.
            if (DVSCheckStatusLinii == obj.DVSCheckStatusLinii
                && DVSCheckStatusPodsystemow == obj.DVSCheckStatusPodsystemow
                && DVSCheckStatusAlarmow == obj.DVSCheckStatusAlarmow
                && DVSCheckStatusUsterek == obj.DVSCheckStatusUsterek
                && DVSCheckOpisyObiektu == obj.DVSCheckOpisyObiektu
                && DVSCheckProgram == obj.DVSCheckProgram
                && INDEX_OBIEKTU == obj.INDEX_OBIEKTU
                && INDEX_TREE == obj.INDEX_TREE)
            {
                return true;
            }
            else 
                return false;
        }
    }
    
    /// <summary>
    /// Unlike StructCentralCheck, this class is not marked Serializable.
    /// </summary>
    public class StructCentralMain
    {
        public int INDEX_OBIEKTU;
        public string CENTRALA_TYP;
        public string NAZWA_OBIEKTU;
        public int ZONE_MAX;
        public int PARTITION_MAX;
        public int USERS_MAX;
        public int MAPS_COUNT;
    }
    //Struktura trzymająca informację o usterkach na czujce
    public class StructCentralFault
    {
        /// <summary>
        /// Array fields default to null until assigned, so readers must check for null and length
        /// before indexing.
        /// </summary>
        public bool[] ZoneTamper;
        public bool[] ZoneFault;
        public bool[] WirelessLowBattery;
        public bool[] HKeypadLowBattery;
        public bool[] DeviceLowBattery;
        public bool[] TroubleStatus;

        public bool WaterFlowTrouble;
        public bool TLMTroubleLine2;
        public bool TLMTroubleLine1;
        public bool AUX;
        public bool HomeAutomotionTrouble;
        public bool GroundFault;
        public bool GeneralSystemTrouble;
        public bool GeneralSystemTamper;
        public bool GeneralModuleComFault;
        public bool FTCTrouble;
        public bool CombusTrouble;
        public bool BatteryTrouble;
        public bool ACTrouble;
        public bool Wire2SmokeTrouble;
        public bool BELLTrouble;
        public bool FireTrouble;

        public bool CurrDateTime;
        public bool BrakKomunikacjiSerialport;

        public string Port;       
    }
    //Struktura przechowująca informacje o alarmach
    public class StructCentralAlarm
    {
        public bool[] ZoneAlarm;
        public bool Wire2SmokeAlarm;
        public bool WaterflowAlarm;

        public bool[] PKeyAlarm;
        public bool[] FKeyAlarm;
        public bool[] AKeyAlarm;

        public bool[] PartitionInAlarm;

        public bool[] DuressAlarm;
        public bool[] DoorOpenToLongAlarm;
        public bool[] DoorForcedAlarm;

        public bool UsterkaKomunikacji;
    }
    //Struktura przechowująca informacje o opisach w centrali alarmowej
    public class StructCentralObjectDescription
    {
        public string[] NAZWY_PODYSTSEMOW; //max 36 dla 6416
        public string[] NAZWY_LINII; //max 36 dla 6416
        public string[,] NAZWY_UZYTK; //max 24 dla 6416
        /*
         * 0 - 1024
         * 1 - 1000    
         */
        public string[,] NAZWY_PGM;
        public int[] PRZYPISANIE_LINII_INT;   
        
    }

    public class StructCentralPartitionDescription
    {
        public string[] NAZWY_PODYSTSEMOW; //max 36 dla 6416    
    }

    public class StructCentralZoneDescription
    {
        public string[] NAZWY_LINII; //max 36 dla 6416
        public int[] PRZYPISANIE_LINII_INT;
    }

    public class StructCentralUserDescription
    {
        public string[,] NAZWY_UZYTK; //max 24 dla 6416
    }

    public class StructCentralPGMDescription
    {
        /*
         * 0 - 1024
         * 1 - 1000    
         */
        public string[,] NAZWY_PGM; 
    }

    /// <summary>
    /// As a struct, a StructPartition is copied on assignment or when passed by value, so changing
    /// a copy leaves the original unchanged.
    /// </summary>
    [Serializable]
    public struct StructPartition
    {
        public int num;
        public string name;
        public string description;
        public int status;

        public Boolean enabled;
        public Boolean connected;
        public Boolean alarm;
        public Boolean armed;
        public Boolean ready;
        public Boolean fault;
        public Boolean tamper;
        public Boolean exitDelay;
        public Boolean entryDelay;
        public Boolean TroubleStatus;

        public Boolean PKeyAlarm;
        public Boolean FKeyAlarm;
        public Boolean AKeyAlarm;


        /// <summary>
        /// Unset timestamps hold DateTime.MinValue, the default for a struct field.
        /// </summary>
        public DateTime LastAlarmStamp;
        public DateTime LastTamperStamp;
        public DateTime LastArmedStamp;
        public DateTime LastDisarmedStamp;
        public DateTime LastFaultStamp;

        /// <summary>
        /// The result is true when the alarm flag or any of the three key alarms is set; with only
        /// FKeyAlarm true it returns true. Fault, tamper and TroubleStatus play no part.
        /// </summary>
        public bool IsInAlarm()
        {
            if ((PKeyAlarm || FKeyAlarm || AKeyAlarm) || alarm)
                return true;
            else
                return false;
        }
    }

    [Serializable]
    public struct StructSystemCheck
    {
        /// <summary>
        /// Element order matters because Equals compares elements position by position.
        /// </summary>
        public StructCentralCheck[] structSystemCheckArray; //Tablica struktur dotychczasowego stanu CheckStatus z centrali
        public string DVSCheckZmianaDrzewaObiektow;

        /// <summary>
        /// Only structSystemCheckArray is compared; DVSCheckZmianaDrzewaObiektow plays no part in
        /// the result.
        /// </summary>
        public Boolean Equals(StructSystemCheck obj)
        {
            // When this array is null the result is false even if obj's array is also null, so a
            // snapshot with no array never equals anything.
            if(structSystemCheckArray != null)
            {
                // A length mismatch ends the comparison early. For example, arrays of 3 and 4
                // elements give false without inspecting any element.
                if (obj.structSystemCheckArray == null || obj.structSystemCheckArray.Length != structSystemCheckArray.Length)
                    return false;

                // The loop returns false at the first index where the elements differ; reaching
                // the end means all pairs matched. Two empty arrays therefore give true.
                for(int i = 0, j = structSystemCheckArray.Length; i < j; i++)
                {
                    if (!structSystemCheckArray[i].Equals(obj.structSystemCheckArray[i]))
                    {
                        return false;
                    }       
                }
                return true;
            }
            else
                return false;
        }
    }
}
