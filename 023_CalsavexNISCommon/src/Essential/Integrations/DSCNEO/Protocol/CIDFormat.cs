/*
 * Parses a raw ASCII frame from a DSC NEO panel into a Contact ID record, then turns that record
 * into a readable event description. createCiDFormat reads fixed offsets from the frame: the
 * account, a "18" marker, a qualifier digit and a three-character event code. It then chooses a
 * group/zone layout from how many characters remain, and returns null when the marker or that
 * length does not match. getDescription switches on the event code and the qualifier, parsing
 * group or zone text where a case needs numbers, and writes log lines through
 * DisplayEngine.WriteLog as it goes. The properties are set only by the private constructor, so a
 * record can be described repeatedly with the same result.
 */
using System;
using System.Text;
using DisplayEngine = Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool.DisplayEngine;
using DisplayTool = Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool.DisplayTool;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    //Kontact ID Format (http://en.wikipedia.org/wiki/Contact_ID)
    public class CIDFormat
    {
        /// <summary>
        /// The four characters right after the first one, kept as text and never parsed. In
        /// "[1234...", this is "1234", and non-digit characters pass through unchanged.
        /// </summary>
        public string SubscriberID { get; private set; }
        /// <summary>
        /// Comes from casting the single digit after the "18" marker. The enum cast accepts numbers
        /// that match no named member. In that case every qualifier comparison in getDescription
        /// fails, and only cases that ignore the qualifier still return their own text.
        /// </summary>
        public EventQualifier EventQualifier { get; private set; }
        /// <summary>
        /// The three characters after the qualifier, copied exactly as received. Unlike the group
        /// and zone fields, 'A' is not replaced here, which is why switch labels such as "13A" and
        /// "1AA" keep the letter.
        /// </summary>
        public string EventCode { get; private set; }
        /// <summary>
        /// Two characters, or null for the layouts with nothing or only a zone after the event
        /// code. Each 'A' is stored as '0', so "A1" becomes "01". Cases that concatenate it keep
        /// the leading zero; cases that int.Parse it print 1.
        /// </summary>
        public string GroupNumber { get; private set; }
        /// <summary>
        /// Three characters, or null for the layouts with nothing or only a group after the event
        /// code. The same 'A' to '0' mapping applies, so "A05" is stored as "005" and parses to 5.
        /// </summary>
        public string ZoneOrUserOrSensor { get; private set; }
        /// <summary>
        /// The byte array handed to createCiDFormat, stored by reference and not copied.
        /// getDescription uses it only to log the raw frame, so later changes by the caller to that
        /// array show up in those log lines.
        /// </summary>
        public byte[] OrginalData { get; private set; }

        ///[W]YYYYEECCCGGGNNN  
        public string getDescription()
        {
            // Every call logs the raw frame first, before any branching, so even frames that end
            // in the fallback or "Unknown" leave this line in the log.
            DisplayEngine.WriteLog.Invoke("Orginal data " + DisplayTool.getStingValueFromArray(OrginalData));
            // When EventCode is null or not three characters long, the switch is skipped and
            // "Unknown" is returned. createCiDFormat takes the code with Substring(index, 3),
            // which yields exactly three characters or throws, so records it builds always enter
            // the switch.
            if (EventCode != null && EventCode.Length == 3)
            {
                // Cases come in three shapes. Some return one fixed text whatever the qualifier.
                // Some pick between two texts by NewEventOrOpening or NewRestoreOrClosing. Some
                // split the zone number into device ranges. A case that breaks, because the
                // qualifier is neither value or the number is in no listed range, continues to the
                // fallback after the switch.
                switch (EventCode)
                {
                    case "111"://2-Wire Smoke Detectors
                        // This case reads neither GroupNumber nor ZoneOrUserOrSensor, so it works
                        // for every layout, including a frame that ends right after the event
                        // code.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("PGM2 2-Wire Smoke Alarm");
                            return "PGM2 2-Wire Smoke Alarm";
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("PGM2 2-Wire Smoke Alarm restore");
                            return "PGM2 2-Wire Smoke Alarm restore";
                        }
                        // Reached only when the qualifier is neither of the two tested values.
                        // Control then goes to the fallback message after the switch.
                        break;
                    case "113"://SPRINKLER SUPR
                        #region
                        // This case requires ZoneOrUserOrSensor, which only the 3-, 5- and
                        // 6-character layouts set. int.Parse also drops leading zeros, so "005"
                        // prints as zone 5.
                        int zoneId = int.Parse(ZoneOrUserOrSensor);
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("24-Hr Sprinkler zone " + zoneId);
                            return "24-Hr Sprinkler zone "+zoneId;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("24-Hr Sprinkler restore zone " + zoneId);
                            return "24-Hr Sprinkler restore zone "+zoneId;
                        } 
                        #endregion
                        // Reached when the parsed zone is fine but the qualifier is neither
                        // NewEventOrOpening nor NewRestoreOrClosing, so the fallback text is
                        // returned.
                        break;
                    case "11A"://Fire------------------Fire
                        #region
                        // This case needs both fields, so only the 5- and 6-character layouts reach
                        // the branches below without throwing.
                        int groupId = int.Parse(GroupNumber);
                        // Zone 0 and non-zero zones lead to different texts. Group "01" with zone
                        // "000" gives "[F] Key alarm group 1" for a new event. Group "01" with
                        // zone "012" gives "Fire zone 12", and the group is not printed.
                        int zoneId1 = int.Parse(ZoneOrUserOrSensor);
                        // A zone of 0 is reported as the keypad fire key for the parsed group. Any
                        // other zone number is reported as a fire zone on its own.
                        if (zoneId1 == 0)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("[F] Key alarm group " + groupId);
                                return "[F] Key alarm group " + groupId;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("[F] Key alarm restore group " + groupId);
                                return "[F] Key alarm restore group " + groupId;
                            }
                        }
                        else
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("Fire zone " + zoneId1);
                                return "Fire zone " + zoneId1;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("Fire restore zone " + zoneId1);
                                return "Fire restore zone " + zoneId1;
                            }
                        }

                        #endregion
                        // Also reached from either zone branch when the qualifier matches neither
                        // tested value.
                        break;
                    case "121"://Duress Alarm - Code entered at keypad
                        #region
                        // Only GroupNumber is parsed, so this case needs a layout that carries a
                        // group: two, five or six characters after the event code. The qualifier
                        // is never read, and no break is needed because both branches return.
                        int duress = int.Parse(GroupNumber);
                        // The test uses the parsed number, but the text appends the raw
                        // GroupNumber string. So "00" gives the short text, while "03" gives "...
                        // keypad group 03" with the zero kept.
                        if (duress == 0)
                        {
                            DisplayEngine.WriteLog.Invoke("Duress Alarm - Code entered at keypad");
                            return "Duress Alarm - Code entered at keypad";
                        }
                        else
                        {
                            DisplayEngine.WriteLog.Invoke("Duress Alarm - Code entered at keypad group " + GroupNumber);
                            return "Duress Alarm - Code entered at keypad group " + GroupNumber;
                        } 
                        #endregion
                    case "122"://Silent Holdup
                        #region
                        // Parses the zone field, so a frame with a zone (three, five or six
                        // characters after the event code) is needed. The printed number loses its
                        // leading zeros, e.g. "012" becomes 12.
                        int holdupII = int.Parse(ZoneOrUserOrSensor);
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Holdup zone " + holdupII);
                            return "Holdup zone " + holdupII;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Holdup restore zone " + holdupII);
                            return "Holdup restore zone " + holdupII;
                        }
                        #endregion
                        break;
                    case "129"://Holdup verified
                        #region
                        // No field is read, so any layout works. Only the two named qualifiers
                        // produce text; any other goes to the fallback.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Holdup verified");
                            return "Holdup verified";
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Holdup verified restore");
                            return "Holdup verified restore";
                        }
                        #endregion
                        break;
                    case "12A"://Panic
                        #region
                        // Works like "11A" and needs both fields. Group "02" with zone "000" gives
                        // "[P] Key alarm group 2". Zone "007" gives "24-Hr. Panic zone 7", and the
                        // group is not shown.
                        int groupId2 = int.Parse(GroupNumber);
                        int zoneId12 = int.Parse(ZoneOrUserOrSensor);
                        if (zoneId12 == 0)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("[P] Key alarm group " + groupId2);
                                return "[P] Key alarm group " + groupId2;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("[P] Key alarm restore group " + groupId2);
                                return "[P] Key alarm restore group " + groupId2;
                            }
                        }
                        else
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("24-Hr. Panic zone " + zoneId12);
                                return "24-Hr. Panic zone " + zoneId12;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("24-Hr. Panic restore zone " + zoneId12);
                                return "24-Hr. Panic restore zone " + zoneId12;
                            }
                        }

                        #endregion
                        break;
                    // This case returns without looking at the qualifier and appends the raw
                    // GroupNumber text. When GroupNumber is null, string concatenation treats it
                    // as empty, so the text ends right after the word "group".
                    case "139"://BURGLARY VERIFIED
                        //Burglary Verified - a second cross zone alarm occurs within the cross zoning time group 02
                        DisplayEngine.WriteLog.Invoke("Burglary Verified - a second cross zone alarm occurs within the cross zoning time group " + GroupNumber);
                        return "Burglary Verified - a second cross zone alarm occurs within the cross zoning time group " + GroupNumber;
                    case "13A": //INTRUSION
                        // Both fields are concatenated as stored, so leading zeros stay. Frame
                        // "[123418113AA1005]" yields group "01" and zone "005", so a
                        // NewEventOrOpening qualifier returns "Alarm group 01 linia: 005".
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Alarm group " + GroupNumber + " linia: " + ZoneOrUserOrSensor);
                            return "Alarm group " + GroupNumber + " linia: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Restore Alarm group " + GroupNumber + " linia: " + ZoneOrUserOrSensor);
                            return "Restore Alarm group " + GroupNumber + " linia: " + ZoneOrUserOrSensor;
                        }
                        break;
                    case "143":
                        #region
                        // No field is read, so this works for any layout. An unmatched qualifier
                        // breaks to the fallback.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("HSM2108 Zone Expander Supervisory Alarm");
                            return "HSM2108 Zone Expander Supervisory Alarm";
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("HSM2108 Zone Expander Supervisory Alarm restore");
                            return "HSM2108 Zone Expander Supervisory Alarm restore";
                        }
                        #endregion
                        break;
                    case "146"://PGM2 Silent 24 Hour
                        #region
                        // No field is read here. The two qualifier values pick the alarm text or
                        // its restore text.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("PGM2 (Silent 24 Hour Input) -Aux Input Alarm");
                            return "PGM2 (Silent 24 Hour Input) -Aux Input Alarm";
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("PGM2 (Silent 24 Hour Input) -Aux Input Alarm restore");
                            return "PGM2 (Silent 24 Hour Input) -Aux Input Alarm restore";
                        } 
                        #endregion
                        break;
                    case "14A"://PGM2 Audible 24 Hour 
                        #region
                        // Same shape as "146" with a different input description. No field is
                        // read.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("PGM2 (Audible 24 Hour Input) -Aux Input Alarm");
                            return "PGM2 (Audible 24 Hour Input) -Aux Input Alarm";
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("PGM2 (Audible 24 Hour Input) -Aux Input Alarm restore");
                            return "PGM2 (Audible 24 Hour Input) -Aux Input Alarm restore";

                        }
                        #endregion
                        break;
                    case "151":
                        #region
                        // The zone text is appended as received, so "003" prints with its zeros. A
                        // null zone appends nothing, leaving the text ending after "zone: ".
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Gas zone: " + ZoneOrUserOrSensor);
                            return "Gas zone: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Gas restore zone: " + ZoneOrUserOrSensor);
                            return "Gas restore zone: " + ZoneOrUserOrSensor;

                        }
                        #endregion
                        break;
                    case "154"://GAS DETECTED (Flood)
                        #region
                        // Same shape as "151": the zone text is appended as received, with leading
                        // zeros kept.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Flood zone: " + ZoneOrUserOrSensor);
                            return "Flood zone: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Flood restore zone: " + ZoneOrUserOrSensor);
                            return "Flood restore zone: " + ZoneOrUserOrSensor;

                        }
                        #endregion
                        break;
                    case "158": //HIGH TEMP.
                        #region
                        // The zone text is appended without parsing, so no exception can come from
                        // this case even when the zone is null.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("High Temperature zone: " + ZoneOrUserOrSensor);
                            return "High Temperature zone: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("24-Hr. Low Temperature restore zone: " + ZoneOrUserOrSensor);
                            return "24-Hr. Low Temperature restore zone: " + ZoneOrUserOrSensor;
                        }
                        #endregion
                        break;
                    case "159":
                        #region
                        // Appends the zone text unparsed; the returned string is the one built on
                        // the return line, not the logged one.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("24-Hr. Low Temperature zone: " + ZoneOrUserOrSensor);
                            return "24 - Hr.Low Temperature zone: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("24-Hr. Low Temperature restore zone: " + ZoneOrUserOrSensor);
                            return "24-Hr. Low Temperature restore zone: " + ZoneOrUserOrSensor;

                        }
                        #endregion
                        break;
                    case "15A":
                        #region
                        // Both qualifier branches return the same text, so the result does not
                        // show whether this was an opening or a restore. Any other qualifier still
                        // goes to the fallback.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("24-Hr. Supervisory zone: " + ZoneOrUserOrSensor);
                            return "24-Hr. Supervisory zone: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("24-Hr. Supervisory zone: " + ZoneOrUserOrSensor);
                            return "24-Hr. Supervisory zone: " + ZoneOrUserOrSensor;

                        }
                        #endregion
                        break;
                    case "162":
                        #region
                        // As in "15A", both qualifier branches give the same text, with the raw
                        // zone appended.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("CO Alarm zone: " + ZoneOrUserOrSensor);
                            return "CO Alarm zone: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("CO Alarm zone: " + ZoneOrUserOrSensor);
                            return "CO Alarm zone: " + ZoneOrUserOrSensor;

                        }
                        #endregion
                        break;
                    case "1A1"://Emergency
                        #region
                        // The zone text is appended as received, and both qualifier branches
                        // return the same wording.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Emergency zone: " + ZoneOrUserOrSensor);
                            return "Emergency zone: " + ZoneOrUserOrSensor;
                        }
                        else
                        if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Emergency zone: " + ZoneOrUserOrSensor);
                            return "Emergency zone: " + ZoneOrUserOrSensor;

                        }
                        #endregion
                        break;
                    case "1AA"://Medical alarm
                        #region
                        // Both fields are parsed here, so this case needs the 5- or 6-character layout.
                        // A zone of 0 is reported as the keypad medical key for the group.
                        int groupId11 = int.Parse(GroupNumber);
                        int zoneId11 = int.Parse(ZoneOrUserOrSensor);
                        // Needs both fields, like "11A". Group "01" with zone "000" gives "[M] Key
                        // alarm group 1". Zone "014" gives "24-Hr. Medical zone 14".
                        if (zoneId11 == 0)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("[M] Key alarm group " + groupId11);
                                return "[M] Key alarm group " + groupId11;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("[M] Key alarm restore group " + groupId11);
                                return "[M] Key alarm restore group " + groupId11;
                            }
                        }
                        else
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("24-Hr. Medical zone " + zoneId11);
                                return "24-Hr. Medical zone " + zoneId11;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("24-Hr. Medical restore zone " + zoneId11);
                                return "24-Hr. Medical restore zone " + zoneId11;
                            }
                        }
                        // Reached when the qualifier matches neither tested value in whichever
                        // zone branch ran.
                        break;
                    #endregion
                    case "2AA":
                        #region
                        // Parses the zone field, so a frame with a zone is required. The number is
                        // printed without leading zeros, e.g. "AA9" is stored as "009" and printed
                        // as 9.
                        int fire = int.Parse(ZoneOrUserOrSensor);
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Fire supervisory zone " + fire);
                            return "Fire supervisory zone " + fire;
                        }
                        else
                            if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Fire supervisory restore zone " + fire);
                            return "Fire supervisory restore zone " + fire;
                        }
                        #endregion
                        break;
                    case "311"://Battery absent trouble
                        #region
                        // No field is read. The two qualifier values give the trouble text or its
                        // restore.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Battery absent trouble");
                            return "Battery absent trouble";
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Battery absent trouble / restore");
                            return "Battery absent trouble / restore";
                        }
                        #endregion
                        break;
                    case "312":
                        #region
                        // Zone 0 means panel auxiliary power, 601–604 means HSM2204 and 621–624
                        // means HSM2300. Any other number, such as 610, breaks to the fallback.
                        // The module's own index is not included in these texts.
                        int param = int.Parse(ZoneOrUserOrSensor);
                        if (param == 0)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("Auxiliary Power trouble");
                                return "Auxiliary Power trouble";
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("Auxiliary Power trouble restore");
                                return "Auxiliary Power trouble restore";
                            }
                        }
                        else if (param>=601 && param <=604)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2204 Aux Supply trouble");
                                return "HSM2204 Aux Supply trouble";
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2204 Aux Supply trouble restore");
                                return "HSM2204 Aux Supply trouble restore";
                            }
                        }
                        else if (param >= 621 && param <= 624)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2300 Aux Supply trouble");
                                return "HSM2300 Aux Supply trouble";
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2300 Aux Supply trouble restore");
                                return "HSM2300 Aux Supply trouble restore";
                            }
                        }
                        #endregion
                        break;
                    case "321":
                        #region
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Bell Circuit trouble");
                            return "Bell Circuit trouble";
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Bell Circuit trouble restore");
                            return "Bell Circuit trouble restore";
                        }
                        #endregion
                        break;
                    case "33A":
                        #region
                        // The zone text is appended unparsed as the module identifier, keeping
                        // leading zeros.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Hardwired Module Supervisiory trouble module "+ZoneOrUserOrSensor);
                            return "Hardwired Module Supervisiory trouble module "+ZoneOrUserOrSensor;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Hardwired Module Supervisiory trouble restore module "+ZoneOrUserOrSensor);
                            return "Hardwired Module Supervisiory trouble restore module "+ZoneOrUserOrSensor;
                        }
                        #endregion
                        break;
                    case "341":
                        #region
                        // Zone numbers map to device types: 101–115 HSM2108, 201–216 HSM2208, 553
                        // HSM2955, 601–604 HSM2204 and 950 the alternate communicator. Any number
                        // outside these, such as 300, breaks to the fallback.
                        int module = int.Parse(ZoneOrUserOrSensor);
                        if (module >= 101 && module <= 115)
                        {
                            // Taking the value modulo 100 leaves the module index, so "108"
                            // becomes module 8.
                            int hSM2108m = module % 100;
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2108: 8-Zone Expander module " + hSM2108m);
                                return "HSM2108: 8-Zone Expander module " + hSM2108m;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2108: 8-Zone Expander module restore " + hSM2108m);
                                return "HSM2108: 8-Zone Expander module restore " + hSM2108m;
                            }
                        }
                        else if (module >= 201 && module <= 216)
                        {
                            // Taking the value modulo 200 leaves 1–16, so "212" becomes module 12.
                            int hSM2208m = module % 200;
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2208: 8-Output Expander module " + hSM2208m);
                                return "HSM2208: 8-Output Expander module " + hSM2208m;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2208: 8-Output Expander module restore " + hSM2208m);
                                return "HSM2208: 8-Output Expander module restore " + hSM2208m;
                            }
                        }
                        else if (module == 553)
                        {//HSM2955: Stand Alone Audio "Connection System" module  HSM2955
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2955: Audio module tamper");
                                return "HSM2955: Audio module tamper";
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2955: Audio module tamper restore");
                                return "HSM2955: Audio module tamper restore";
                            }
                        }
                        else if (module >= 601 && module <= 604)
                        {
                            // Taking the value modulo 600 leaves 1–4, so "602" becomes 2. Both
                            // qualifier branches return the same text.
                            int hSM2204m = module % 600;
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2204: Power Supply-1A " + hSM2204m);
                                return "HSM2204: Power Supply-1A " + hSM2204m;
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("HSM2204: Power Supply-1A " + hSM2204m);
                                return "HSM2204: Power Supply-1A " + hSM2204m;
                            }
                        }
                        else if (module == 950)
                        {
                            // 950 is an exact match. The text carries no number, and only an
                            // unmatched qualifier goes to the fallback from here.
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("Alternate Communicator Tamper");
                                return "Alternate Communicator Tamper";
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("Alternate Communicator Tamper restore");
                                return "Alternate Communicator Tamper restore";
                            }
                        }
                        #endregion
                        break;
                    // Returns whatever the qualifier is, so fail and restore share one text. No
                    // field is read.
                    case "351":
                        DisplayEngine.WriteLog.Invoke("TLM(telephone line) fail / restore");
                        return "TLM (telephone line) fail/restore";
                    // Fixed text whatever the qualifier, with no field read.
                    case "355":
                        DisplayEngine.WriteLog.Invoke("Loss of Radio Supervision");
                        return "Loss of Radio Supervision";
                    case "35A":
                        // Qualifier-dependent text with no field read. Other qualifiers fall
                        // through to the fallback.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Alternate Communicator Receiver trouble");
                            return "Alternate Communicator Receiver trouble";
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Alternate Communicator Receiver trouble restore");
                            return "Alternate Communicator Receiver trouble restore";
                        }
                        break;
                    case "373":
                        #region
                        // Zone 0 gives the general fire trouble text and 992 gives the PGM 2 smoke
                        // text. Any other number breaks to the fallback. Because 'A' is stored as
                        // '0', a zone sent as "AAA" parses to 0.
                        int fire373 = int.Parse(ZoneOrUserOrSensor);
                        if (fire373 == 0)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("Fire trouble");
                                return "Fire trouble";
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("Fire trouble restore");
                                return "Fire trouble restore";
                            }
                        }
                        else if (fire373 == 992)
                        {
                            if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                            {
                                DisplayEngine.WriteLog.Invoke("PGM 2, 2-Wire Smoke trouble");
                                return "PGM 2, 2-Wire Smoke trouble";
                            }
                            else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                            {
                                DisplayEngine.WriteLog.Invoke("PGM 2, 2-Wire Smoke trouble restore");
                                return "PGM 2, 2-Wire Smoke trouble restore";
                            }
                        }
                        #endregion
                        break;
                    case "374":
                        DisplayEngine.WriteLog.Invoke("Exit Fault");
                        return "Exit Fault";
                    case "378":
                        DisplayEngine.WriteLog.Invoke("Burglary Not Verified");
                        return "Burglary Not Verified";
                    case "383":
                        #region
                        {
                            // Zone numbers map to sources: 1–128 a zone, 601–616 a keypad, 801–816
                            // a siren and 901–908 a repeater. Zero and any number between or
                            // beyond these ranges break to the fallback.
                            int zoneII383 = int.Parse(ZoneOrUserOrSensor);
                            if (zoneII383 >= 1 && zoneII383 <= 128)
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("zone tamper " + zoneII383);
                                    return "zone tamper " + zoneII383;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("zone tamper restore " + zoneII383);
                                    return "zone tamper restore" + zoneII383;
                                }
                            }
                            else if (zoneII383 >= 601 && zoneII383 <= 616)
                            {
                                // Modulo 600 leaves the keypad index, so 605 becomes 5.
                                int kEYPAD383m = zoneII383 % 600;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("keypad tamper " + kEYPAD383m);
                                    return "keypad tamper" + kEYPAD383m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("keypad tamper restore " + kEYPAD383m);
                                    return "keypad tamper restore" + kEYPAD383m;
                                }
                            }
                            else if (zoneII383 >= 801 && zoneII383 <= 816)
                            {
                                // Modulo 800 leaves the siren index, so 815 becomes 15.
                                int sIREN383m = zoneII383 % 800;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Siren tamper " + sIREN383m);
                                    return "Siren tamper" + sIREN383m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Siren tamper restore " + sIREN383m);
                                    return "Siren tamper restore" + sIREN383m;
                                }
                            }
                            else if (zoneII383 >= 901 && zoneII383 <= 908)
                            {
                                // Modulo 900 leaves the repeater index, so 903 becomes 3.
                                int rPT383m = zoneII383 % 900;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Repeater tamper " + rPT383m);
                                    return "Repeater tamper" + rPT383m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Repeater tamper restore " + rPT383m);
                                    return "Repeater tamper restore" + rPT383m;
                                }
                            }
                        }
                        #endregion
                        break;
                    case "384":
                        #region
                        {
                            // Numbers 1–128 name the wireless zone. Every other number, including
                            // 0, takes the generic device text with no number. So only an
                            // unmatched qualifier reaches the fallback here.
                            int zoneII384 = int.Parse(ZoneOrUserOrSensor);
                            if (zoneII384 >= 1 && zoneII384 <= 128)
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Wireless Zone Low Battery trouble " + zoneII384);
                                    return "Wireless Zone Low Battery trouble " + zoneII384;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Wireless Zone Low Battery trouble restore " + zoneII384);
                                    return "Wireless Zone Low Battery trouble restore " + zoneII384;
                                }
                            }
                            else
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Wireless Device Low Battery trouble");
                                    return "Wireless Device Low Battery trouble";
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Wireless Device Low Battery trouble restore");
                                    return "Wireless Device Low Battery trouble restore";
                                }
                            }
                        }
                        #endregion
                        break;
                    case "389":
                        // The zone text is appended as received; a null zone leaves only the fixed
                        // words.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Self Test Trouble" + ZoneOrUserOrSensor);
                            return "Self Test Trouble" + ZoneOrUserOrSensor;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Self Test Trouble restore" + ZoneOrUserOrSensor);
                            return "Self Test Trouble restore" + ZoneOrUserOrSensor;
                        }
                        break;
                    case "38A":
                        // Group and zone texts are concatenated raw, e.g. group "02" and zone
                        // "017" stay as written.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Zone fault group " + GroupNumber + " zone " + ZoneOrUserOrSensor);
                            return "Zone fault group " + GroupNumber + " zone " + ZoneOrUserOrSensor;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Zone fault restore group " + GroupNumber + " zone " + ZoneOrUserOrSensor);
                            return "Zone fault restore group " + GroupNumber + " zone " + ZoneOrUserOrSensor;
                        }
                        break;
                    case "3A1":
                        #region
                        {
                            // The number is parsed from ZoneOrUserOrSensor. Zero means the main
                            // panel and 901–908 a repeater (modulo 900, so 902 becomes 2). Any
                            // other number gives the wireless zone text. With this catch-all, only
                            // an unmatched qualifier reaches the fallback.
                            int gROUP3A1 = int.Parse(ZoneOrUserOrSensor);
                            if (gROUP3A1 == 0)
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Panel AC trouble/restore - Main panel");
                                    return "Panel AC trouble/restore - Main panel";
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Panel AC trouble / restore - Main panel restore");
                                    return "Panel AC trouble / restore - Main panel restore";
                                }
                            }
                            else if (gROUP3A1 >= 901 && gROUP3A1 <= 908)
                            {
                                int rPT3A1m = gROUP3A1 % 900;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Repeater AC fail " + rPT3A1m);
                                    return "Repeater AC fail " + rPT3A1m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Repeater AC fail restore " + rPT3A1m);
                                    return "Repeater AC fail restore " + rPT3A1m;
                                }
                            }
                            else
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Wireless Zone AC trouble");
                                    return "Wireless Zone AC trouble";
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Wireless Zone AC trouble restore");
                                    return "Wireless Zone AC trouble restore";
                                }
                            }
                        }
                        #endregion
                        break;
                    case "3A2":
                        // No field is read. The two qualifier values pick the trouble text or its
                        // restore.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Battery trouble - Main panel");
                            return "Battery trouble - Main panel";
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Battery trouble restore - Main panel");
                            return "Battery trouble restore - Main panel";
                        }
                        break;
                    // Fixed text returned without looking at the qualifier or any field.
                    case "3A5":
                        DisplayEngine.WriteLog.Invoke("Cold Start - System has restarted after total power loss");
                        return "Cold Start - System has restarted after total power loss";

                    case "3AA":
                        #region
                        {
                            // Zone numbers map to sources: 0 is RF jam; 1–16 a keypad, printed as
                            // is; 101–116 HSM2108 and 201–216 HSM2208 (module index by modulo);
                            // 551 and 553 fixed modules; 601–604 HSM2204; 621–624 HSM2300. Other
                            // numbers, such as 17 or 300, break to the fallback.
                            int oTHERS3AA = int.Parse(ZoneOrUserOrSensor);
                            if (oTHERS3AA == 0)
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("General System trouble/restore - An RF jam trouble occurred");
                                    return "General System trouble/restore - An RF jam trouble occurred";

                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("General System trouble/restore - An RF jam trouble occurred was restored");
                                    return "General System trouble/restore - An RF jam trouble occurred was restored";
                                }
                            }
                            else if (oTHERS3AA >=1 && oTHERS3AA <=16)
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble - Keypad " + oTHERS3AA);
                                    return "Hardwired Module Low Voltage trouble - Keypad " + oTHERS3AA;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble restore - Keypad " + oTHERS3AA);
                                    return "Hardwired Module Low Voltage trouble restore - Keypad " + oTHERS3AA;
                                }
                            }
                            else if (oTHERS3AA >= 101 && oTHERS3AA <= 116)
                            {
                                // Modulo 100 gives the expander index, so 116 becomes 16.
                                int hSM2108m = oTHERS3AA % 100;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble - HSM2108 " + hSM2108m);
                                    return "Hardwired Module Low Voltage trouble - HSM2108 " + hSM2108m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble restore - HSM2108 " + hSM2108m);
                                    return "Hardwired Module Low Voltage trouble restore - HSM2108 " + hSM2108m;
                                }
                            }
                            else if (oTHERS3AA >= 201 && oTHERS3AA <= 216)
                            {
                                // Modulo 200 gives the output module index, so 203 becomes 3.
                                int hSM2208m = oTHERS3AA % 200;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble - HSM2208 " + hSM2208m);
                                    return "Hardwired Module Low Voltage trouble - HSM2208 " + hSM2208m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble restore - HSM2208 " + hSM2208m);
                                    return "Hardwired Module Low Voltage trouble restore - HSM2208 " + hSM2208m;
                                }
                            }
                            else if (oTHERS3AA == 551)
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble - HSM2HOST");
                                    return "Hardwired Module Low Voltage trouble - HSM2HOST";
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble restore - HSM2HOST");
                                    return "Hardwired Module Low Voltage trouble restore - HSM2HOST";
                                }
                            }
                            else if (oTHERS3AA == 553)
                            {
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble - HSM2955");
                                    return "Hardwired Module Low Voltage trouble - HSM2955";
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble restore - HSM2955");
                                    return "Hardwired Module Low Voltage trouble restore - HSM2955";
                                }
                            }
                            else if (oTHERS3AA >= 601 && oTHERS3AA <= 604)
                            {
                                // Modulo 600 gives the supply index, so 604 becomes 4.
                                int hSM2204m = oTHERS3AA % 600;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble - HSM2204 " + hSM2204m);
                                    return "Hardwired Module Low Voltage trouble - HSM2204 " + hSM2204m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble restore - HSM2204 " + hSM2204m);
                                    return "Hardwired Module Low Voltage trouble restore - HSM2204 " + hSM2204m;
                                }
                            }
                            else if (oTHERS3AA >= 621 && oTHERS3AA <= 624)
                            {
                                // Modulo 620 gives the index, so 621 becomes 1 and 624 becomes 4.
                                int hSM2300m = oTHERS3AA % 620;
                                if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble - HSM2300 " + hSM2300m);
                                    return "Hardwired Module Low Voltage trouble - HSM2300 " + hSM2300m;
                                }
                                else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                                {
                                    DisplayEngine.WriteLog.Invoke("Hardwired Module Low Voltage trouble restore - HSM2300 " + hSM2300m);
                                    return "Hardwired Module Low Voltage trouble restore - HSM2300 " + hSM2300m;
                                }
                            }
                        }
                        #endregion
                        break;
                    // This and the following fixed cases return without checking the qualifier or
                    // reading any field.
                    case "411":
                        DisplayEngine.WriteLog.Invoke("Download session start");
                        return "Download session start";
                    case "412":
                        DisplayEngine.WriteLog.Invoke("Download session stop");
                        return "Download session stop";
                    // No field is read, and the qualifier is ignored.
                    case "453":
                        DisplayEngine.WriteLog.Invoke("Late to Open - System not disarmed before late to open time expired");
                        return "Late to Open - System not disarmed before late to open time expired";
                    // Group and user come from GroupNumber and ZoneOrUserOrSensor as raw text. A
                    // null field appends nothing.
                    case "454":
                        DisplayEngine.WriteLog.Invoke("Late to Close - Auto-arm prealert sounded group " + GroupNumber + " user " + ZoneOrUserOrSensor);
                        return "Late to Close - Auto-arm prealert sounded group " + GroupNumber + " user " + ZoneOrUserOrSensor;
                    // Same raw concatenation of group and user as "454", with the qualifier
                    // ignored.
                    case "455":
                        DisplayEngine.WriteLog.Invoke("Automatic Arming Canceled group " + GroupNumber + " user " + ZoneOrUserOrSensor);
                        return "Automatic Arming Canceled group " + GroupNumber + " user " + ZoneOrUserOrSensor;
                    // Only the raw GroupNumber is appended. For a frame without a group it is null
                    // and adds nothing.
                    case "456":
                        DisplayEngine.WriteLog.Invoke("Partial Closing - 1 or more zones bypassed when armed Group " + GroupNumber);
                        return "Partial Closing - 1 or more zones bypassed when armed Group " + GroupNumber;
                    // Raw GroupNumber is appended, keeping leading zeros such as "01".
                    case "458":
                        DisplayEngine.WriteLog.Invoke("Opening After Alarm - Disarmed with alarm in memory Group " + GroupNumber);
                        return "Opening After Alarm - Disarmed with alarm in memory Group " + GroupNumber;
                    // Raw GroupNumber is appended, with the qualifier ignored.
                    case "459":
                        DisplayEngine.WriteLog.Invoke("Recent Closing - Alarm occurs within two minutes of system arming Group " + GroupNumber);
                        return "Recent Closing - Alarm occurs within two minutes of system arming Group " + GroupNumber;
                    case "461":
                        // No field is read. The qualifier picks lockout or its end.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Keypad Lockout - Incorrect access code entry");
                            return "Keypad Lockout - Incorrect access code entry";
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Keypad unLockout");
                            return "Keypad unLockout";
                        }
                        break;
                    case "4A1":
                        // A NewEventOrOpening qualifier reports a disarm and NewRestoreOrClosing
                        // an arm. The user number is the raw zone field, e.g. "040", followed by
                        // the raw group.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("User Openings - Disarmed by user " + ZoneOrUserOrSensor + " Group: " + GroupNumber);
                            return "User Openings - Disarmed by user " + ZoneOrUserOrSensor + " Group: " + GroupNumber;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("User Closings - System armed by user " + ZoneOrUserOrSensor + " Group: " + GroupNumber);
                            return "User Closings - System armed by user " + ZoneOrUserOrSensor + " Group: " + GroupNumber;
                        }
                        break;
                    case "4A3":
                        // The qualifier chooses opening or closing, and the raw group is appended.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Automatic (Schedule) Opening Group: " + GroupNumber);
                            return "Automatic (Schedule) Opening Group: " + GroupNumber;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Automatic (Schedule) Closing Group: " + GroupNumber);
                            return "Automatic (Schedule) Closing Group: " + GroupNumber;
                        }
                        break;
                    case "4A6":
                        DisplayEngine.WriteLog.Invoke("Alarm Canceled before expiry of alarm cancellation timer");
                        return "Alarm Canceled before expiry of alarm cancellation timer";
                    case "4A9":
                        // The qualifier chooses open or close, and the raw group and zone texts
                        // are appended.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Keyswitch Open group " + GroupNumber + " Zone " + ZoneOrUserOrSensor);
                            return "Keyswitch Open group " + GroupNumber + " Zone " + ZoneOrUserOrSensor;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Keyswitch Close group " + GroupNumber + " Zone " + ZoneOrUserOrSensor);
                            return "Keyswitch Close group " + GroupNumber + " Zone " + ZoneOrUserOrSensor;
                        }
                        break;
                    case "4AA":
                        // The qualifier chooses opening or closing, and the raw group is appended
                        // with no label.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Special Opening " + GroupNumber);
                            return "Special Opening " + GroupNumber;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Special Closing " + GroupNumber);
                            return "Special Closing " + GroupNumber;
                        }
                        break;
                    case "57A":
                        // The qualifier chooses bypass or unbypass, and the raw group and zone
                        // texts are appended.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Zone Bypass at time of arming group: " + GroupNumber + " zone " + ZoneOrUserOrSensor);
                            return "Zone Bypass at time of arming group: " + GroupNumber + " zone " + ZoneOrUserOrSensor;
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Zone Unbypass at time of disarming group: " + GroupNumber + " zone " + ZoneOrUserOrSensor);
                            return "Zone Unbypass at time of disarming group: " + GroupNumber + " zone " + ZoneOrUserOrSensor;
                        }
                        break;
                    // This and the cases down to "902" return fixed text, except that "6A1"
                    // appends the raw group and "6A7" chooses by qualifier.
                    case "627":
                        DisplayEngine.WriteLog.Invoke("Installer Lead In - Installer Programming has been entered");
                        return "Installer Lead In - Installer Programming has been entered";
                    case "628":
                        DisplayEngine.WriteLog.Invoke("Installer Lead Out - Installer Programming has been exited");
                        return "Installer Lead Out - Installer Programming has been exited";
                    case "6A1":
                        // The raw GroupNumber is appended, and the qualifier is ignored.
                        DisplayEngine.WriteLog.Invoke("System Test - [*][6] bell / communications test group " + GroupNumber);
                        return "System Test - [*][6] bell / communications test group " + GroupNumber;
                    case "6A2":
                        DisplayEngine.WriteLog.Invoke("Periodic Test");
                        return "Periodic Test";
                    case "6A7":
                        // Only the two named qualifiers give begin or end text. Others go to the
                        // fallback.
                        if (EventQualifier == Protocol.EventQualifier.NewEventOrOpening)
                        {
                            DisplayEngine.WriteLog.Invoke("Walk Test Begin");
                            return "Walk Test Begin";
                        }
                        else if (EventQualifier == Protocol.EventQualifier.NewRestoreOrClosing)
                        {
                            DisplayEngine.WriteLog.Invoke("Walk Test end");
                            return "Walk Test end";
                        }
                        break;
                    case "6A8":
                        DisplayEngine.WriteLog.Invoke("Periodic Test with Trouble");
                        return "Periodic Test with Trouble";
                    case "901":
                        DisplayEngine.WriteLog.Invoke("Panel firmware update begin/ successful");
                        return "Panel firmware update begin/ successful";
                    case "902":
                        DisplayEngine.WriteLog.Invoke("Panel firmware update fail");
                        return "Panel firmware update fail";
                }
                // Reached by every case that breaks and by any three-character code without a case
                // label. It logs and returns a fixed message followed by EventCode, so an
                // unhandled "570" gives that message ending in "570". The raw frame is logged
                // again right after it.
                DisplayEngine.WriteLog.Invoke("MUSISZ KURCZE DOPISAć " + EventCode);
                DisplayEngine.WriteLog.Invoke("Orginal data " + DisplayTool.getStingValueFromArray(OrginalData));
                return "MUSISZ KURCZE DOPISAć " + EventCode;
            }
            // Returned only when EventCode is null or not three characters long. Apart from the
            // raw-frame line at the start, nothing is logged on this path.
            return "Unknown";
        }


        /// <summary>
        /// Builds a record from one frame, or returns null when the "18" marker is missing or the
        /// tail length matches no layout. A frame too short for a fixed offset throws from
        /// Substring. A non-digit qualifier throws FormatException from int.Parse, so callers see
        /// both null and exceptions.
        /// </summary>
        public static CIDFormat createCiDFormat(byte[] data)
        {
            // Running cursor into messageText. Each field read moves it forward by that field's
            // width, so the next Substring starts right after the previous field.
            int index = 0;
            // ASCII decoding gives one character per byte, with bytes above 127 becoming '?', so
            // character offsets line up with byte offsets in the frame.
            string messageText = Encoding.ASCII.GetString(data);
            // Start with [
            index += 1;

            // Account code 4 digits
            string subscriberID = messageText.Substring(index, 4);
            // The cursor is now 5. The first character was skipped without checking that it is
            // '['.
            index += 4;

            // 1 -> DSC panel, 8 -> ContactID
            if (messageText.Substring(index, 1) == "1" && messageText.Substring(index + 1, 1) == "8")
            {
                // The cursor is now 7. Only a '1' followed by an '8' gets this far; anything else
                // skips straight to the null return.
                index += 2;

                // New Evet or Opening
                int eventQualifierInt = int.Parse(messageText.Substring(index, 1));
                // The cursor is now 8. int.Parse throws FormatException when this character is not
                // a digit.
                index += 1;
                // The cast does not check that the number names an enum member; see EventQualifier
                // above.
                EventQualifier eventQualifier = (EventQualifier)eventQualifierInt;

                // Characters 8 to 10 are the event code, kept with any 'A' intact.
                string eventCode = messageText.Substring(index, 3);
                // The cursor is now 11, so restOfMesage is the frame length minus 11. A
                // 17-character frame such as "[123418113AA1005]" leaves 6.
                index += 3;

                // Rest of message depends on EventCode
                int restOfMesage = messageText.Length - index;

                // The number of characters left after the event code picks the layout. 0 means no
                // fields, 2 means group only, 3 means zone only, 5 means group then zone, and 6
                // means group then zone then the closing bracket. Any other length logs a message
                // and returns null.
                if (restOfMesage == 0)
                {
                    // An 11-character frame ends right after the event code, so both fields are
                    // null. Cases that int.Parse a field then throw ArgumentNullException in
                    // getDescription.
                    return new CIDFormat(data, subscriberID, eventQualifier, eventCode, null, null);
                }
                else if (restOfMesage == 2)
                {
                    // Group Number
                    string groupNumber = messageText.Substring(index, 2);
                    // Each 'A' becomes '0', so "A2" is stored as "02".
                    groupNumber = groupNumber.Replace('A', '0');
                    // Group only; ZoneOrUserOrSensor stays null.
                    return new CIDFormat(data, subscriberID, eventQualifier, eventCode, groupNumber, null);
                }
                else if (restOfMesage == 3)
                {
                    //Zone or User or Sesnor
                    string zoneOrUserOrSensor = messageText.Substring(index, 3);
                    // Each 'A' becomes '0', so "AA7" is stored as "007".
                    zoneOrUserOrSensor = zoneOrUserOrSensor.Replace('A', '0');
                    // Zone only; GroupNumber stays null, so cases that parse or print the group
                    // get nothing usable.
                    return new CIDFormat(data, subscriberID, eventQualifier, eventCode, null, zoneOrUserOrSensor);
                }
                else if (restOfMesage == 5 || restOfMesage == 6)
                {
                    // Group Number; a sixth character is the closing bracket.
                    string groupNumber = messageText.Substring(index, 2);
                    // For "[123418113AA1005]", this turns "A1" into "01".
                    groupNumber = groupNumber.Replace('A', '0');
                    // The cursor moves past the group to 13, where the three zone characters
                    // start.
                    index += 2;
                    //Zone or User or Sesnor
                    string zoneOrUserOrSensor = messageText.Substring(index, 3);
                    // When this branch runs, both GroupNumber and ZoneOrUserOrSensor are set.
                    // Cases that parse both fields, such as "11A", "12A" and "1AA", need this
                    // layout or the 6-character one.
                    zoneOrUserOrSensor = zoneOrUserOrSensor.Replace('A', '0');
                    // When there are six characters, the sixth is never read or checked.
                    return new CIDFormat(data, subscriberID, eventQualifier, eventCode, groupNumber, zoneOrUserOrSensor);
                }
                else
                {
                    // Lengths such as 1, 4 or 7 and above land here. This line is logged, and then
                    // the line below is logged as well before null is returned.
                    DisplayEngine.WriteLog.Invoke("jednak to nie jest sztywna wartość!!!");
                }
            }
            // Shared end for a missing "18" marker and an unmatched tail length. Both return null
            // instead of throwing.
            DisplayEngine.WriteLog.Invoke("kurcze poszło coś nie tak!!!");
            return null;
        }

        /// <summary>
        /// The only constructor is private, so records come only from createCiDFormat. Each
        /// therefore carries a three-character EventCode and fields matching one of its layouts.
        /// </summary>
        private CIDFormat(byte[] data, string subscriberID, EventQualifier eventQualifier, string eventCode, string groupNumber, string zoneOrUserOrSensor)
        {
            SubscriberID = subscriberID;
            EventQualifier = eventQualifier;
            EventCode = eventCode;
            GroupNumber = groupNumber;
            ZoneOrUserOrSensor = zoneOrUserOrSensor;
            // The array reference is stored as given, so it stays tied to the caller's buffer.
            OrginalData = data;
        }

    }

}
