/*
 * Supplies shared helpers for the POS module: matching a value against numeric or text condition
 * strings, choosing a line separator by index, mapping camera ids to POS ids, and copying POS
 * objects. The lookups read the global Pos_engine.Instance.PosList and the device registry. In
 * client mode, a local camera id is first translated to its remote id through an IDradeRa
 * channel's RemoteNMSid before it is compared with POS stream ids. CopyPosObject makes a
 * member-by-member copy of one Pos, and CopyPos uses it together with FindPosByPosId to bring a
 * target list into line with a source list by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Quasaren.Common.Root;

namespace Quasaren.Pos.PosDevice
{
    public static class StaticTools
    {
        /// <summary>
        /// format daty
        /// </summary>
        public static string FullDateAndTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>
        /// Condition syntax: "a|b" is an inclusive range, "a;b;c" is a list of exact values, and a
        /// single number is one exact value. A null source, null conditions or empty conditions all
        /// match. For example, source "5.5" with "5|10" is true because 5 &lt;= 5.5 &lt;= 10.
        /// </summary>
        public static bool IsSourceMatchToAnyNumericCondition(this string _source, string _conditions)
        {
            if ((_conditions == null) || (_source == null)) return true;
            // Dots become the current culture's decimal separator so both forms parse under a
            // culture that uses a comma as the decimal separator.
            _source = _source.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            _conditions = _conditions.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (_conditions == null) return true;
            try
            {
                if (_conditions.Length > 0)
                {
                    if (_conditions.Contains('|') && (!_conditions.Contains(';')))
                    {
                        string[] tab = _conditions.Split('|');
                        // A range must have exactly two non-empty bounds. Conditions such as "5|"
                        // or "1|2|3" are not checked and fall through to false.
                        if (tab.Count() == 2 && tab[0].Length > 0 && tab[1].Length > 0)
                            if (Convert.ToDouble(_source) >= Convert.ToDouble(tab[0])
                                && Convert.ToDouble(_source) <= Convert.ToDouble(tab[1])) return true;
                    }

                    if ((!_conditions.Contains('|')) && _conditions.Contains(';'))
                    {
                        string[] tab = _conditions.Split(';');
                        foreach (string str in tab)
                        {
                            // Empty entries from doubled or trailing semicolons are skipped, so
                            // "3;;7;" compares the source against 3 and 7 only.
                            if (str.Length > 0)
                                if (Convert.ToDouble(_source) == Convert.ToDouble(str)) return true;
                        }
                    }
                    if ((!_conditions.Contains('|')) && (!_conditions.Contains(';')))
                    {
                        if (_conditions.Length > 0)
                            if (Convert.ToDouble(_source) == Convert.ToDouble(_conditions)) return true;
                    }

                    // Mixing both separators counts as a syntax error: the message box is shown
                    // and the method returns false.
                    if (_conditions.Contains('|') && _conditions.Contains(';'))
                        Quasaren.Forms.NBase_GUI.Forms.NMessageBox.ShowF(Quasaren.Common.Static.StaticTexts.text_PosMessageBoxSyntaxError);
                }
                else return true;
            }
            catch (Exception ex)
            {
                // A source or condition value that does not parse as a number in the current
                // culture throws. The exception text is shown here and the result is false.
                System.Windows.MessageBox.Show(ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Tests, ignoring case, whether the source contains any ';'-separated term, and null
        /// conditions match everything. An empty term, as produced by an empty string or a trailing
        /// ';', is contained in any source, so "abc;" matches every value. The source must not be
        /// null when conditions are given.
        /// </summary>
        public static bool IsSourcMatchTextCondition(this string _source, string _conditions)
        {
            if (_conditions != null)
            {
                string[] tab = _conditions.Split(';');
                foreach (string conditionText in tab)
                    if (_source.ToUpper().Contains(conditionText.ToUpper())) return true; ;
            }
            else
                return true;
            return false;
        }

        /// <summary>
        /// Maps a settings index to a line separator: 0 gives CR, 1 gives CR LF, 2 gives LF, 3
        /// gives LF CR and 4 gives '#'. Any other index, such as -1 or 5, falls back to CR.
        /// </summary>
        public static string GetSeparatorByIndex(int index)
        {
            string Separator = ""; ;
            switch (index)
            {
                case 0: Separator = "\r"; break;
                case 1: Separator = "\r\n"; break;
                case 2: Separator = "\n"; break;
                case 3: Separator = "\n\r"; break;
                case 4: Separator = "#"; break;
                default: Separator = "\r"; break;
            }
            return Separator;
        }
        
        /// <summary>
        /// Translates a local camera's QuasarenId into the RemoteNMSid of the matching IDradeRa
        /// channel. An input of -1 gives -1, and so does finding no channel that is an
        /// IRemoteQuasarenObject with that id.
        /// </summary>
        public static int FindaRemoteCameraById(int Id)
        {
            if (Id != -1)
            {
                foreach (Common.Interfaces.Devices.IDevice IDeviceIP in Quasaren.Common.Root.BaseQuasarenRoot.Devices.Devices)
                    if (IDeviceIP is Common.Interfaces.Devices.IDradeRa)
                    {
                        // The foreach cast throws if a channel of an IDradeRa is not an
                        // ICamera.
                        foreach (Common.Interfaces.Devices.ICamera cam in IDeviceIP.Channels)
                            if (cam is Common.Interfaces.IRemoteQuasarenObject)
                                if (cam.QuasarenId == Id)
                                    return ((Common.Interfaces.IRemoteQuasarenObject)cam).RemoteNMSid;
                    }
            }
            return -1;
        }

        /// <summary>
        /// Returns the Id of the first POS whose StreamId contains the camera, or 0 when none does.
        /// On a server the local camera id is compared directly. In client mode it is first turned
        /// into a remote id by FindaRemoteCameraById, and that remote id is what gets matched
        /// against the stream ids; a camera with no remote id gives 0.
        /// </summary>
        public static int GetPosFromCamera(long camId)
        {
            if (!Quasaren.Common.Root.IsClientMode)
            {
                // In server mode, POS entries with a null StreamId are skipped.
                foreach (Pos pos in Pos_engine.Instance.PosList)
                {
                    if (pos.StreamId != null)
                    {
                        foreach (long streamid in pos.StreamId)
                        {
                            int InCamId = (int)streamid;
                            if (InCamId == camId) return (int)pos.Id;
                        }
                    }
                }
            }
            else
            {
                int remoteid = FindaRemoteCameraById((int)camId);
                if (remoteid != -1)
                {
                    camId = remoteid;
                    foreach (Pos pos in Pos_engine.Instance.PosList)
                    {
                        foreach (int streamid in pos.StreamId)
                        {
                            if (streamid == camId) return (int)pos.Id;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns the first POS in the engine's list whose StreamId contains the stream id, or
        /// null when none does.
        /// </summary>
        public static Pos FindPosByStreamId(long stream_id)
        {
            foreach (Pos pos in Pos_engine.Instance.PosList)
                foreach (long i in pos.StreamId)
                    if (i == stream_id) return pos;
            return null;
        }
        /// <summary>
        /// Linear search that returns the first POS with the given Id, so when Ids are duplicated
        /// the later entries are never found. Returns null when the Id is absent.
        /// </summary>
        public static Pos FindPosByPosId(List<Pos> pos_list, long posid)
        {
            foreach (Pos pos in pos_list)
            {
                if (pos.Id == posid) return pos;
            }
            return null;
        }
        /// <summary>
        /// Divides the value by 100 and formats the result in the current culture, so "1250" gives
        /// "12.5" where the decimal separator is a dot. A string that does not parse gives null,
        /// while a null string converts to 0 and gives "0".
        /// </summary>
        public static string ConvertToGrosz(string str)
        {
            try
            {
                return (Convert.ToDouble(str) / 100).ToString();
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Builds a new Pos through the Pos(true) constructor and copies members one at a time.
        /// StreamId is rebuilt as a new list, so later edits to either list do not affect the
        /// other. Every other member is assigned directly, so any reference-type values, such as
        /// IgnoredList, are shared with the source.
        /// </summary>
        public static Pos CopyPosObject(Pos obj)
        {
            Pos _Pos = new Pos(true);

            _Pos.ANPR2_Settings = obj.ANPR2_Settings;
            
            _Pos.QuasarenId = obj.QuasarenId;
            _Pos.Id = obj.Id;
            _Pos.Name = obj.Name;

            // When the source's ServerIp is null, the copy keeps whatever value the Pos(true)
            // constructor set.
            if (obj.ServerIp != null)
                _Pos.ServerIp = obj.ServerIp;

            // Lan and Com settings are copied field by field into the new object's own Lan and
            // Com, rather than replacing those objects.
            _Pos.Lan._IpAddress = obj.Lan._IpAddress;
            _Pos.Lan._Port = obj.Lan._Port;

            _Pos.Com._BaudRate = obj.Com._BaudRate;
            _Pos.Com._DataBits = obj.Com._DataBits;
            _Pos.Com._Parity = obj.Com._Parity;
            _Pos.Com._PortName = obj.Com._PortName;
            _Pos.Com._StopBits = obj.Com._StopBits;

            _Pos.SelectedSeparator = obj.SelectedSeparator;
            _Pos.NumberOkChannel = obj.NumberOkChannel;

            _Pos.Separator = obj.Separator;

            _Pos.StreamId = new List<long>();
            if (obj.StreamId != null)
            {
                foreach (long num in obj.StreamId)
                    _Pos.StreamId.Add(num);
            }

            _Pos.IgnoredList = new List<string>();
            _Pos.IgnoredList = obj.IgnoredList;
            _Pos.IsComDevice = obj.IsComDevice;
            _Pos.IsUDPDevice = obj.IsUDPDevice;
            _Pos.IsTCPDevice = obj.IsTCPDevice;
            _Pos.ICamera = obj.ICamera;
            _Pos.NewLineChar = obj.NewLineChar;
            _Pos.ReceiptsEndLine = obj.ReceiptsEndLine;
            _Pos.ReceiptsStartLine = obj.ReceiptsStartLine;
            _Pos.PosType = obj.PosType;
            _Pos.HighLihgt = obj.HighLihgt;
            _Pos.colorEventRule = obj.colorEventRule;
            _Pos.triggerEventRule = obj.triggerEventRule;
            _Pos.ColorsCena = obj.ColorsCena;
            _Pos.ColorsWartosc = obj.ColorsWartosc;
            _Pos.ColorsRabat = obj.ColorsRabat;
            _Pos.ColorsRabatTyp = obj.ColorsRabatTyp;
            _Pos.ColorsKasjer = obj.ColorsKasjer;
            _Pos.ColorsNazwaTowaru = obj.ColorsNazwaTowaru;
            _Pos.ColorsPLU = obj.ColorsPLU;
            _Pos.ColorsZakonczone = obj.ColorsZakonczone;
            _Pos.ColorsRozpoczecie = obj.ColorsRozpoczecie;
            _Pos.ColorsAnulowane = obj.ColorsAnulowane;
            _Pos.ColorsLogowanie = obj.ColorsLogowanie;
            _Pos.ColorsWylogowanie = obj.ColorsWylogowanie;
            _Pos.ColorsWplata = obj.ColorsWplata;
            _Pos.ColorsWyplata = obj.ColorsWyplata;
            _Pos.ColorsStornowanie = obj.ColorsStornowanie;
            _Pos.ColorsAnulowanieParagonu = obj.ColorsAnulowanieParagonu;
            _Pos.ColorsWithThisWord = obj.ColorsWithThisWord;

            _Pos.ColorsChoiceParserMethod = obj.ColorsChoiceParserMethod;

            _Pos.EventsCena = obj.EventsCena;
            _Pos.EventsWartosc = obj.EventsWartosc;
            _Pos.EventsRabat = obj.EventsRabat;
            _Pos.EventsRabatTyp = obj.EventsRabatTyp;
            _Pos.EventsKasjer = obj.EventsKasjer;
            _Pos.EventsNazwaTowaru = obj.EventsNazwaTowaru;
            _Pos.EventsPLU = obj.EventsPLU;
            _Pos.EventsZakonczone = obj.EventsZakonczone;
            _Pos.EventsRozpoczecie = obj.EventsRozpoczecie;
            _Pos.EventsAnulowane = obj.EventsAnulowane;
            _Pos.EventsLogowanie = obj.EventsLogowanie;
            _Pos.EventsWylogowanie = obj.EventsWylogowanie;
            _Pos.EventsWplata = obj.EventsWplata;
            _Pos.EventsWyplata = obj.EventsWyplata;
            _Pos.EventsStornowanie = obj.EventsStornowanie;
            _Pos.EventsAnulowanieSprzedazy = obj.EventsAnulowanieSprzedazy;
            _Pos.EventsWithThisWord = obj.EventsWithThisWord;
            _Pos.EventsChoiceParserMethod = obj.EventsChoiceParserMethod;

            _Pos.ThermalColorsName = obj.ThermalColorsName;
            _Pos.ThermalColorsPrice = obj.ThermalColorsPrice;
            _Pos.ThermalColorsCount = obj.ThermalColorsCount;
            _Pos.ThermalColorsValue = obj.ThermalColorsValue;
            _Pos.ThermalColorsCashier = obj.ThermalColorsCashier;
            _Pos.ThermalColorsCashMachine = obj.ThermalColorsCashMachine;
            _Pos.ThermalColorsStorno = obj.ThermalColorsStorno;
            _Pos.ThermalColorsOperationType = obj.ThermalColorsOperationType;

            _Pos.NumberOkColorsPlateValue = obj.NumberOkColorsPlateValue;
            _Pos.NumberOkColorsCountryValue = obj.NumberOkColorsCountryValue;
            _Pos.NumberOkColorsAllowedValue = obj.NumberOkColorsAllowedValue;
            _Pos.NumberOkColorsAccessValue = obj.NumberOkColorsAccessValue;
            _Pos.NumberOkColorsDirectionValue = obj.NumberOkColorsDirectionValue;
            _Pos.NumberOkColorsEnabledValue = obj.NumberOkColorsEnabledValue;

            _Pos.NumberOkPlateText = obj.NumberOkPlateText;
            _Pos.NumberOkCountryText = obj.NumberOkCountryText;
            _Pos.NumberOkAccessText = obj.NumberOkAccessText;
            _Pos.NumberOkDirectionText = obj.NumberOkDirectionText;
            _Pos.NumberOkZoneText = obj.NumberOkZoneText;
            _Pos.NumberOkDescriptionText = obj.NumberOkDescriptionText;
            _Pos.NumberOkStatusText = obj.NumberOkStatusText;
            _Pos.NumberOkConfidenceText = obj.NumberOkConfidenceText;
            _Pos.NumberOkDateAndTimeText = obj.NumberOkDateAndTimeText;

            _Pos.IsDefaultInServerMode = obj.IsDefaultInServerMode;

            _Pos.NumberOkPlateSelected = obj.NumberOkPlateSelected;
            _Pos.NumberOkCountrySelected = obj.NumberOkCountrySelected;
            _Pos.NumberOkAccessSelected = obj.NumberOkAccessSelected;
            _Pos.NumberOkDirectionSelected = obj.NumberOkDirectionSelected;
            _Pos.NumberOkZoneSelected = obj.NumberOkZoneSelected;
            _Pos.NumberOkDescriptionSelected = obj.NumberOkDescriptionSelected;
            _Pos.NumberOkStatusSelected = obj.NumberOkStatusSelected;
            _Pos.NumberOkConfidenceSelected = obj.NumberOkConfidenceSelected;
            _Pos.NumberOkDateAndTimeSelected = obj.NumberOkDateAndTimeSelected;

            return _Pos;
        }

        /// <summary>
        /// Brings 'to' into line with 'from' by Id. A match in 'to' is updated in place, an Id
        /// missing from 'to' is appended as a CopyPosObject copy, and entries whose Id is absent
        /// from 'from' are removed. With from Ids {1, 2} and to Ids {2, 3}, POS 2 is updated, a
        /// copy of 1 is appended and 3 is dropped, leaving {2, 1}.
        /// </summary>
        public static void CopyPos(List<Pos> from, List<Pos> to)
        {
            foreach (Pos _pos in from)
            {
                Pos pos = FindPosByPosId(to, _pos.Id);
                if (pos != null)
                {
                    // The in-place update covers fewer members than CopyPosObject. ServerIp, the
                    // separators, NumberOkChannel, ICamera, ANPR2_Settings, the thermal and
                    // NumberOk members and IsDefaultInServerMode keep their old values. StreamId
                    // and IgnoredList end up as the same list objects as the source's.
                    pos.Id = _pos.Id;
                    pos.QuasarenId = _pos.QuasarenId;
                    pos.Id = _pos.Id;
                    pos.Name = _pos.Name;

                    pos.Lan._IpAddress = _pos.Lan._IpAddress;
                    pos.Lan._Port = _pos.Lan._Port;

                    pos.Com._BaudRate = _pos.Com._BaudRate;
                    pos.Com._DataBits = _pos.Com._DataBits;
                    pos.Com._Parity = _pos.Com._Parity;
                    pos.Com._PortName = _pos.Com._PortName;
                    pos.Com._StopBits = _pos.Com._StopBits;

                    pos.StreamId = new List<long>();
                    pos.StreamId = _pos.StreamId;
                    pos.IgnoredList = new List<string>();
                    pos.IgnoredList = _pos.IgnoredList;
                    pos.IsComDevice = _pos.IsComDevice;
                    pos.IsUDPDevice = _pos.IsUDPDevice;
                    pos.IsTCPDevice = _pos.IsTCPDevice;
                    pos.NewLineChar = _pos.NewLineChar;
                    pos.ReceiptsEndLine = _pos.ReceiptsEndLine;
                    pos.ReceiptsStartLine = _pos.ReceiptsStartLine;
                    pos.PosType = _pos.PosType;
                    pos.HighLihgt = _pos.HighLihgt;
                    pos.colorEventRule = _pos.colorEventRule;
                    pos.triggerEventRule = _pos.triggerEventRule;
                    pos.ColorsCena = _pos.ColorsCena;
                    pos.ColorsWartosc = _pos.ColorsWartosc;
                    pos.ColorsRabat = _pos.ColorsRabat;
                    pos.ColorsRabatTyp = _pos.ColorsRabatTyp;
                    pos.ColorsKasjer = _pos.ColorsKasjer;
                    pos.ColorsNazwaTowaru = _pos.ColorsNazwaTowaru;
                    pos.ColorsPLU = _pos.ColorsPLU;
                    pos.ColorsZakonczone = _pos.ColorsZakonczone;
                    pos.ColorsRozpoczecie = _pos.ColorsRozpoczecie;
                    pos.ColorsAnulowane = _pos.ColorsAnulowane;
                    pos.ColorsLogowanie = _pos.ColorsLogowanie;
                    pos.ColorsWylogowanie = _pos.ColorsWylogowanie;
                    pos.ColorsWplata = _pos.ColorsWplata;
                    pos.ColorsWyplata = _pos.ColorsWyplata;
                    pos.ColorsStornowanie = _pos.ColorsStornowanie;
                    pos.ColorsAnulowanieParagonu = _pos.ColorsAnulowanieParagonu;
                    pos.ColorsWithThisWord = _pos.ColorsWithThisWord;

                    pos.ColorsChoiceParserMethod = _pos.ColorsChoiceParserMethod;

                    pos.EventsCena = _pos.EventsCena;
                    pos.EventsWartosc = _pos.EventsWartosc;
                    pos.EventsRabat = _pos.EventsRabat;
                    pos.EventsRabatTyp = _pos.EventsRabatTyp;
                    pos.EventsKasjer = _pos.EventsKasjer;
                    pos.EventsNazwaTowaru = _pos.EventsNazwaTowaru;
                    pos.EventsPLU = _pos.EventsPLU;
                    pos.EventsZakonczone = _pos.EventsZakonczone;
                    pos.EventsRozpoczecie = _pos.EventsRozpoczecie;
                    pos.EventsAnulowane = _pos.EventsAnulowane;
                    pos.EventsLogowanie = _pos.EventsLogowanie;
                    pos.EventsWylogowanie = _pos.EventsWylogowanie;
                    pos.EventsWplata = _pos.EventsWplata;
                    pos.EventsWyplata = _pos.EventsWyplata;
                    pos.EventsStornowanie = _pos.EventsStornowanie;
                    pos.EventsAnulowanieSprzedazy = _pos.EventsAnulowanieSprzedazy;
                    pos.EventsWithThisWord = _pos.EventsWithThisWord;
                    pos.EventsChoiceParserMethod = _pos.EventsChoiceParserMethod;
                }
                else
                    to.Add(CopyPosObject(_pos));
            }

            // Removals are collected first and applied afterwards, because removing from 'to'
            // while the foreach enumerates it would throw InvalidOperationException.
            List<Pos> toDelete = new List<Pos>();
            foreach (Pos _pos in to)
                if (FindPosByPosId(from, _pos.Id) == null)
                    toDelete.Add(_pos);

            foreach (Pos _pos in toDelete)
                to.Remove(_pos);

        }
    }
}
