/*
 * Parses one plate-recognition event into public fields: plate, country, confidence, timestamp,
 * direction, zone, channel and access. The event arrives as key=value fields separated by the
 * character with code 5. Both constructors split the text, pick the frame state, then walk the
 * fields once through an ordered else-if chain. Most recognized fields are copied into mes, so mes
 * is a filtered copy of the input. The public constructor ignores events for other channels, while
 * Create parses any event and reads the channel from the event itself. ToString turns the parsed
 * values into a quoted SQL value fragment, and Accessor and PlateConfidenceInPercent are
 * recomputed from passMode and PlateConfidence on every read.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Static;
using System;
using System.Linq;

namespace Quasaren.Pos.PosDevice
{
    public class ANPR_message
    {
        /// <summary>
        /// Starts as the deny text and changes to the allow text only when an EtalonId field comes
        /// with a PassMode field containing 1 or 2.
        /// </summary>
        public string access = StaticTexts.text_Deny;
        public string PlateConfidence = "";
        /// <summary>
        /// Treats PlateConfidence as a fraction and scales it to a whole percent each time it is
        /// read.
        /// </summary>
        public int PlateConfidenceInPercent
        {
            get
            {
                try
                {
                    // The dot is swapped for the current culture's decimal separator so
                    // double.Parse works in cultures that use a comma; "0.87" becomes 0.87, times
                    // 100 is 87, and Convert.ToInt16 rounds to the nearest whole number, with ties
                    // going to the even one.
                    return Convert.ToInt16(double.Parse(PlateConfidence.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) * 100);
                }
                catch (Exception)
                {
                    // An empty string, text that is not a number, or a fraction above 327.67
                    // (which overflows a short) all end up here as 0.
                    return 0;
                }
            }
        }
        public string CarDirection = "";
        public string EtalonDescription = "";
        public string ZoneIndex = "";
        public string ChannelIndex = "";
        /// <summary>
        /// Stays None unless a State field matched in a constructor; the private setter is never
        /// the path used, since the constructors write the backing field.
        /// </summary>
        public NumberOkFrameType FrameType
        {
            get
            {
                return frameType;
            }
            private set
            {
                frameType = value;
            }
        }
        /// <summary>
        /// passMode "1" and "2" give White; "0" and any other text give Black.
        /// </summary>
        public NumberOkAccessor Accessor
        {
            get
            {
                NumberOkAccessor ac = NumberOkAccessor.Black;
                if (passMode == "0")
                    ac = NumberOkAccessor.Black;
                else if (passMode == "1")
                    ac = NumberOkAccessor.White;
                else if (passMode == "2")
                    ac = NumberOkAccessor.White;
                return ac;
            }
        }
        public string country = "";
        public string plate = "";
        public string TimeStampInMilisecId = "";
        /// <summary>
        /// Holds the EtalonId value only when access was granted, otherwise "0"; ToString writes it
        /// without quotes, so it must stay numeric text.
        /// </summary>
        public string database = "0";
        public string passMode = "0";
        NumberOkFrameType frameType = NumberOkFrameType.None;
        public NumberOkDirection nod = NumberOkDirection.None;
        /// <summary>
        /// Each recognized field is appended with a leading separator, so a non-empty mes always
        /// begins with the separator character.
        /// </summary>
        public string mes = "";

        public ANPR_message(string message, int channel)
        {
            try
            {
                string[] mess = message.Split(Convert.ToChar(5));
                // Writes the raw fields to file before the channel check, so events for other
                // channels are saved too.
                DeveloperMenager.SaveFile(mess, "ANPR ", true,".txt");
                // Enumerable.Contains compares whole elements, so "ChannelIndex=1" does not match
                // "ChannelIndex=10". A channel of -1 accepts any event but stores "-1", which
                // ToString prints as 0. When the channel does not match, the object keeps its
                // defaults.
                if (mess.Contains("ChannelIndex=" + channel.ToString()) || channel == -1)
                {
                    ChannelIndex = channel.ToString();
                    // State fields must match exactly; if several are present, Detected wins over
                    // Updated, which wins over Lost.
                    if (mess.Contains("State=Detected"))
                    {
                        frameType = NumberOkFrameType.Detected;
                        mes += Convert.ToChar(5) + "State=Detected";
                    }
                    else if (mess.Contains("State=Updated"))
                    {
                        frameType = NumberOkFrameType.Updated;
                        // IsTextUpdated=1 is appended before State=Updated, so it comes first in
                        // mes.
                        if(mess.Contains("IsTextUpdated=1"))
                            mes += Convert.ToChar(5) + "IsTextUpdated=1";
                        mes += Convert.ToChar(5) + "State=Updated";
                    }
                    else if (mess.Contains("State=Lost"))
                    {
                        frameType = NumberOkFrameType.Lost;
                        mes += Convert.ToChar(5) + "State=Lost";
                    }


                    // Only the first matching branch runs for each field. When a key repeats, the
                    // later field overwrites the earlier one, and both copies are appended to mes.
                    foreach (var item in mess)
                    {
                        // Must stay ahead of the Country= test, because "PlateCountry=" also
                        // contains "Country=".
                        if (item.Contains("PlateCountry="))
                        {
                            country = item.Replace("PlateCountry=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("Country="))
                        {
                            // Takes everything after the first '=', so any key ending in Country,
                            // such as "XCountry=PL", gives "PL".
                            country = item.Substring(item.IndexOf("=")+1);
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("Plate="))
                        {
                            // Replace removes every occurrence of "Plate=", not just the prefix.
                            plate = item.Replace("Plate=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("Text=") && item[0] == 'T')
                        {
                            // Only fields that start with 'T' and contain "Text=" reach here; the
                            // plate read from them replaces any earlier plate.
                            plate = item.Replace("Text=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("DetectedTimestampMS="))
                        {
                            // Accepted for every frame type. If both this and
                            // EventOriginationTimeStampMs are present, whichever field comes later
                            // in the message sets the timestamp.
                            TimeStampInMilisecId = item.Replace("DetectedTimestampMS=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (frameType == NumberOkFrameType.Detected && item.Contains("EventOriginationTimeStampMs="))
                        {
                            // EventOriginationTimeStampMs counts only for Detected and Updated
                            // frames; for Lost or None frames the field falls through every branch
                            // and is dropped.
                            TimeStampInMilisecId = item.Replace("EventOriginationTimeStampMs=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (frameType == NumberOkFrameType.Updated && item.Contains("EventOriginationTimeStampMs="))
                        {
                            TimeStampInMilisecId = item.Replace("EventOriginationTimeStampMs=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("EtalonId="))
                        {
                            // Scans the whole message again for a PassMode field, using a
                            // substring test, so PassMode may appear before or after EtalonId.
                            foreach (string it in mess)
                            {

                                if (it.Contains("PassMode=1")|| it.Contains("PassMode=2"))
                                {
                                    passMode = it.Replace("PassMode=", "");
                                    mes += Convert.ToChar(5) + it;
                                    // Access is granted only here, and only together with setting
                                    // passMode and database.
                                    access = StaticTexts.text_Allow;
                                    // The EtalonId item is appended to mes again for every
                                    // PassMode field that matches.
                                    database = item.Replace("EtalonId=", "");
                                    mes += Convert.ToChar(5) + item;
                                }
                            }
                        }
                        else if (item.Contains("PlateConfidence="))
                        {
                            // Kept as raw text; PlateConfidenceInPercent converts it when read.
                            PlateConfidence = item.Replace("PlateConfidence=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("Owner=")) 
                        {
                            EtalonDescription = item.Replace("Owner=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("uMovementType="))
                        {
                            // Must stay ahead of the MovementType= test, because "uMovementType="
                            // also contains "MovementType=". Unlike most branches, this one adds
                            // nothing to mes.
                            string mt = item.Replace("uMovementType=", "");
                            int mtt = -1;
                            // TryParse sets mtt to 0 on failure, so a non-numeric value maps to
                            // Undefined. A number outside 0, 1, 2, 4 and 8, such as 3, leaves the
                            // direction unchanged.
                            int.TryParse(mt, out mtt);
                            switch (mtt)
                            {
                                case 0://Undetermined                   = 0,
                                    nod = NumberOkDirection.Undefined;
                                    CarDirection = StaticTexts.text_directionUndefined;
                                    break;
                                case 1://TrackingIn                     = 1,
                                    nod = NumberOkDirection.TryIn;
                                    CarDirection = StaticTexts.text_TryIn;
                                    break;
                                case 2://In                             = 2,
                                    nod = NumberOkDirection.In;
                                    CarDirection = StaticTexts.text_directionIn;
                                    break;
                                case 4://TrackingOut                    = 4,
                                    nod = NumberOkDirection.TryOut;
                                    CarDirection = StaticTexts.text_TryOut;
                                    break;
                                case 8://Out                            = 8,
                                    nod = NumberOkDirection.Out;
                                    CarDirection = StaticTexts.text_directionOut;
                                    break;
                                default:
                                    break;
                            }


                        }
                        else if (item.Contains("MovementType="))
                        {
                            // Only the exact spellings listed change the direction; any other text
                            // keeps the previous direction but is still appended to mes.
                            string ashem = item.Replace("MovementType=", "");
                            if (ashem == "In" || ashem == "IN")
                            {
                                nod = NumberOkDirection.In;
                                CarDirection = StaticTexts.text_directionIn;
                            }
                            else if (ashem == "Out" || ashem == "OUT")
                            {
                                nod = NumberOkDirection.Out;
                                CarDirection = StaticTexts.text_directionOut;
                            }
                            else if (ashem == "Undefined" || ashem == "Undetermined")
                            {
                                nod = NumberOkDirection.Undefined;
                                CarDirection = StaticTexts.text_directionUndefined;
                            }
                            mes += Convert.ToChar(5) + item;
                        }
                        else if (item.Contains("ZoneIndex="))
                        {
                            // ToString parses this as an integer, so an empty or non-numeric zone
                            // makes ToString throw.
                            ZoneIndex = item.Replace("ZoneIndex=", "");
                            mes += Convert.ToChar(5) + item;
                        }
                    }

                    // With no usable timestamp field, the current UTC time in whole milliseconds
                    // since 1970-01-01 is used, formatted as digits with no decimals.
                    if (TimeStampInMilisecId == "")
                    {
                        TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
                        TimeStampInMilisecId = t.TotalMilliseconds.ToString("0");
                    }
                }
            }
            catch (Exception)
            {
                // Any exception is logged, for example a null message causing a
                // NullReferenceException. Fields set before the failure stay set and the object is
                // still returned.
                DeveloperMenager.Log("ANPR_message - Error");
            }
        }

        //first Constructor from string
        ANPR_message(string message)
        {
            // Works like the public constructor, with three differences: no channel filter, no
            // file save, and no Plate= branch. The channel is read from the event's own
            // ChannelIndex field.
            try
            {
                string[] mess = message.Split(Convert.ToChar(5));
                if (mess.Contains("State=Detected"))
                {
                    frameType = NumberOkFrameType.Detected;
                    mes += Convert.ToChar(5) + "State=Detected";
                }
                else if (mess.Contains("State=Updated"))
                {
                    frameType = NumberOkFrameType.Updated;
                    if (mess.Contains("IsTextUpdated=1"))
                        mes += Convert.ToChar(5) + "IsTextUpdated=1";
                    mes += Convert.ToChar(5) + "State=Updated";
                }
                else if (mess.Contains("State=Lost"))
                {
                    frameType = NumberOkFrameType.Lost;
                    mes += Convert.ToChar(5) + "State=Lost";
                }

                foreach (var item in mess)
                {
                    // Stored but not appended to mes; if the event has no ChannelIndex, the value
                    // stays "" and ToString throws on int.Parse.
                    if (item.Contains("ChannelIndex="))
                    {
                        ChannelIndex = item.Replace("ChannelIndex=", "");
                    }
                    else if (item.Contains("PlateCountry="))
                    {
                        country = item.Replace("PlateCountry=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (item.Contains("Country="))
                    {
                        country = item.Substring(item.IndexOf("=")+1);
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (item.Contains("Text=") && item[0] == 'T')
                    {
                        // Text= is the only plate source on this path, because fields named Plate=
                        // match no branch here.
                        plate = item.Replace("Text=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (item.Contains("DetectedTimestampMS="))
                    {
                        TimeStampInMilisecId = item.Replace("DetectedTimestampMS=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (frameType == NumberOkFrameType.Detected && item.Contains("EventOriginationTimeStampMs="))
                    {
                        TimeStampInMilisecId = item.Replace("EventOriginationTimeStampMs=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (frameType == NumberOkFrameType.Updated && item.Contains("EventOriginationTimeStampMs="))
                    {
                        TimeStampInMilisecId = item.Replace("EventOriginationTimeStampMs=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (item.Contains("EtalonId="))
                    {
                        foreach (string it in mess)
                        {
                            if (it.Contains("PassMode=1") || it.Contains("PassMode=2"))
                            {
                                passMode = it.Replace("PassMode=", "");
                                mes += Convert.ToChar(5) + it;
                                access = StaticTexts.text_Allow;
                                database = item.Replace("EtalonId=", "");
                                mes += Convert.ToChar(5) + item;
                            }
                        }
                    }
                    else if (item.Contains("PlateConfidence="))
                    {
                        PlateConfidence = item.Replace("PlateConfidence=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (item.Contains("Owner="))
                    {
                        EtalonDescription = item.Replace("Owner=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (item.Contains("uMovementType="))
                    {
                        string mt = item.Replace("uMovementType=", "");
                        int mtt = -1;
                        int.TryParse(mt, out mtt);
                        switch (mtt)
                        {
                            case 0:
                                nod = NumberOkDirection.Undefined;
                                CarDirection = StaticTexts.text_directionUndefined;
                                break;
                            case 1:
                                nod = NumberOkDirection.TryIn;
                                CarDirection = StaticTexts.text_TryIn;
                                break;
                            case 2:
                                nod = NumberOkDirection.In;
                                CarDirection = StaticTexts.text_directionIn;
                                break;
                            case 4:
                                nod = NumberOkDirection.TryOut;
                                CarDirection = StaticTexts.text_TryOut;
                                break;
                            case 8:
                                nod = NumberOkDirection.Out;
                                CarDirection = StaticTexts.text_directionOut;
                                break;
                            default:
                                break;
                        }


                    }

                    else if (item.Contains("MovementType="))
                    {
                        string ashem = item.Replace("MovementType=", "");
                        if (ashem == "In" || ashem == "IN")
                        {
                            nod = NumberOkDirection.In;
                            CarDirection = StaticTexts.text_directionIn;
                        }
                        else if (ashem == "Out" || ashem == "OUT")
                        {
                            nod = NumberOkDirection.Out;
                            CarDirection = StaticTexts.text_directionOut;
                        }
                        else if (ashem == "Undefined" || ashem == "Undetermined")
                        {
                            nod = NumberOkDirection.Undefined;
                            CarDirection = StaticTexts.text_directionUndefined;
                        }
                        mes += Convert.ToChar(5) + item;
                    }
                    else if (item.Contains("ZoneIndex="))
                    {
                        ZoneIndex = item.Replace("ZoneIndex=", "");
                        mes += Convert.ToChar(5) + item;
                    }
                }

                if (TimeStampInMilisecId == "")
                {
                    TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
                    TimeStampInMilisecId = t.TotalMilliseconds.ToString("0");
                }
            }
            catch (Exception)
            {
                DeveloperMenager.Log("ANPR_message - Error");
            }
        }

        //Second Constructor(Packager) from string
        public static ANPR_message Create(string message)
        {
            // Gives callers outside the class access to the private parser that has no channel
            // filter.
            return new ANPR_message(message);
        }

        public override string ToString()
        {
            // Builds eleven values with no opening quote before the plate and no closing quote
            // after the direction, so the result has to sit between a leading and a trailing
            // quote. Zone and channel are shifted by one: ZoneIndex "0" is written as '1'.
            // database and passMode go in unquoted.
            return SqlText(plate) + "','" + SqlText(country) + "','" + TimeStampInMilisecId + "'," + database + "," + passMode + ",'" + SqlText(access) + "'," + PlateConfidenceInPercent.ToString().Replace(",", ".") + ",'" + (int.Parse(ZoneIndex) + 1).ToString() + "','" + SqlText(EtalonDescription) + "','" + (int.Parse(ChannelIndex) + 1).ToString() + "','" + SqlText(CarDirection);
        }

        private static string SqlText(string value)
        {
            // Doubling each single quote keeps text inside its SQL literal; null stays null.
            return value?.Replace("'", "''");
        }

    }

}
