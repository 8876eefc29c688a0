/*
 * Turns a configuration payload received from a central into a CDGConfigCentralElement.
 * GetConfiguration first checks the command and the payload's detector count against the central's
 * sensor count. It then writes the mini or full layout sizes into static fields, which every call
 * shares. After that it parses four parts in order: the element records, the fixed config block,
 * the zone table and the extended settings. Each part is handed to its parser as a copied
 * sub-list, and the parser consumes its copy from the front. The class also holds the
 * frame-protocol constants and error codes used by CDGFrameArrayBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    internal class CDGConfigurationCreator
    {
        /// <summary>
        /// Returns null and sets error to a translated message when the payload is rejected. For
        /// CONF_CDG and CONF_mCDG the caller's Data loses its first byte.
        /// </summary>
        public static CDGConfigCentralElement GetConfiguration(List<byte> Data, COMMAND cmd, int AvailableSensors, ref string error)
        {
            int cfgCount = 0;
            CDGConfigCentralElement cent = new CDGConfigCentralElement();

            if (cmd == COMMAND.CONF_CDG || cmd == COMMAND.CONF_mCDG)
            {
                // For CONF_CDG and CONF_mCDG the first byte is the detector count and is dropped,
                // so the later offsets start at the element block. For CONF the panel's sensor
                // count is used.
                cfgCount = Data.ElementAt(0);
                Data.RemoveRange(0, 1);
            }
            else if (cmd == COMMAND.CONF)
            {
                cfgCount = AvailableSensors;
            }
            else if (cmd != COMMAND.CONF)
            {
                // The preceding branches cover CONF_CDG, CONF_mCDG and CONF, so every other
                // command ends here.
                error = Translation.dictionary.Instance["Error"];
                return null;
            }
            

            // An mCDG payload is rejected for a central with more than 8 sensors.
            if(cmd == COMMAND.CONF_mCDG && AvailableSensors > 8)
            {
                error = Translation.dictionary.Instance["Wrong central type"] + ". " + Translation.dictionary.Instance["Configuration is dedicated for other central"] + ": mCDG";
                return null;

            }
            if(cmd == COMMAND.CONF_CDG || cmd == COMMAND.CONF)
            {
                
                // A CDG or plain CONF payload needs a central with at least 16 sensors.
                if (AvailableSensors < 16)
                {
                    error = Translation.dictionary.Instance["Wrong central type"] + ". " + Translation.dictionary.Instance["Configuration is dedicated for other central"] + ": CDG";
                    return null;

                }
            }
            // For CONF, cfgCount was taken from AvailableSensors, so this check only rejects CDG
            // and mCDG payloads whose count byte differs, e.g. a count of 8 for a 16-sensor
            // central.
            if(cfgCount != AvailableSensors)
            {
                error = Translation.dictionary.Instance["Invalid detectors count"];
                return null;
            }
            // These settings select the mini or full layout in the shared static layout values.
            if(AvailableSensors < 16)
            {
                Q_PK = 3;
                Q_LK = 1;
                Q_LP = 1;
                Q_Zone = Q_Zone_mCDG;
                Q_Criterions = 4;
                CONFIG_LEN = CONFIG_LEN_mCDG;
            }
            else
            {
                Q_PK = 4;
                Q_LK = 4;
                Q_LP = 0;
                Q_Zone = Q_Zone_CDG;
                Q_Criterions = 5;
                // The full layout keeps CONFIG_LEN if it is already 158 or 157 and only switches
                // back from the mini value 108.
                if (CONFIG_LEN == CONFIG_LEN_mCDG)
                    CONFIG_LEN = CONFIG_LEN_W_MODBUS;
            }

            // The element block is a count byte followed by 9 bytes per element, so 16 elements
            // take 16 * 9 + 1 = 145 bytes.
            int count = Data.ElementAt(0);
            int config_element_count = count * 9 + 1;
            int zone_count = 0;
            // Offset of the zone table: the element block plus the fixed config block, e.g. 145 +
            // 158 = 303 for a full central with 16 elements.
            int config_count = config_element_count + CONFIG_LEN;
            int newcount;
            // When the payload claims more elements than there are detectors, only cfgCount
            // records are handed to the element parser. The config block offset still uses the
            // claimed count. A plain CONF payload is rejected in this case.
            if (count > cfgCount)
            {
                count = cfgCount;
                newcount = cfgCount * 9 + 1;
                if(cmd == COMMAND.CONF)
                {
                    error = Translation.dictionary.Instance["Invalid detectors count"];
                    return null;
                }
            }
            else
            {
                
                newcount = config_element_count;
            }
            if (zone_count > count)
            {
                zone_count = count;
            }
            //Dodajemy elementy 
            cent = new CDGConfigCentralElement();
            
            // Take(...).ToList() hands over a copy, so the RemoveRange calls during element
            // parsing leave Data untouched.
            ElementsFromByteArrayFile(ref cent, Data.Take(newcount).ToList());
            
            //Dodajemy konfigurację CDG
            ConfigFromByteArray(ref cent, Data.GetRange(config_element_count,CONFIG_LEN));
            //Strefy
            if (cfgCount >= AvailableSensors)
            {
                // GetRange copies the Q_Zone zone bytes that start right after the config block;
                // it throws if Data is too short.
                ZoneFromByteArray(ref cent, Data.GetRange(config_count, Q_Zone), zone_count);
            }
            else
            {
                ZoneClear(ref cent);
            }
            
            // Moves the offset past the zone table to the extended settings.
            config_count += Q_Zone;
            // Runs only after both elements and zones exist, since it matches one against the
            // other.
            AssignElementToZones(ref cent);
            //Rozszerzona konfiguracja centrali
            ExtraConfigFromByteArray(ref cent, Data.GetRange(config_count, Math.Min(5, Data.Count - config_count)));
            // The mini flag comes from the payload's detector count, below 16 meaning mCDG.
            cent.CentralSettings.mCDG = cfgCount < 16;
            if (cent.CentralSettings.mCDG)
            {
                // The mini central has one input and one output (Q_LK = 1), which are also exposed
                // through the settings.
                if (cent.Inputs.Any())
                    cent.CentralSettings.LK_Config = cent.Inputs.First();
                if (cent.Outputs.Any())
                    cent.CentralSettings.PK_Config = cent.Outputs.First();
            }
            return cent;
        }

        /// <summary>
        /// Each element takes the number of the first zone whose element list contains its
        /// ModbusRegisterAddress. Elements found in no zone keep Zone 0.
        /// </summary>
        private static void AssignElementToZones(ref CDGConfigCentralElement cent)
        {
            foreach (var el in cent.Elements)
            {
                if (cent.Zones != null)
                {
                    var zone = cent.Zones.Where(x => x.ElementNumbers.Contains(el.ModbusRegisterAddress)).FirstOrDefault();
                    if (zone != null)
                        el.Zone = zone.ZoneNb;
                }
            }
        }

        /// <summary>
        /// Reads the baud rate, the parity and the buzzer flag. If bytes remain after these three,
        /// it also reads the alarm and damage save flags. When exactly three bytes are present,
        /// both save flags default to _ON.
        /// </summary>
        private static void ExtraConfigFromByteArray(ref CDGConfigCentralElement c, List<byte> list)
        {
            if (c != null)
            {
                int count = 0;
                c.CentralSettings.ModbusConfig.ModbusBaudRate = (BaudRate_TypeDef)(list.ElementAt(count++));
                c.CentralSettings.ModbusConfig.ModbusParity = (Parity_TypeDef)(list.ElementAt(count++));
                c.CentralSettings.Buzzer = (ExtraOnOff_TypeDef)(list.ElementAt(count++));
                if (list.Count != count)
                {
                    c.CentralSettings.AlarmSave = (ExtraOnOff_TypeDef)(list.ElementAt(count++));
                    c.CentralSettings.DamageSave = (ExtraOnOff_TypeDef)(list.ElementAt(count++));
                }
                else
                {
                    c.CentralSettings.AlarmSave = ExtraOnOff_TypeDef._ON;
                    c.CentralSettings.DamageSave = ExtraOnOff_TypeDef._ON;
                }
                // Removes the consumed bytes from the copy made by GetRange; Data itself is
                // unchanged.
                list.RemoveRange(0, count);
            }
        }

        public static byte MAX_FRAME_NR = 3;
        public static int FRAME_TIMEOUT_VALUE = 4000;
        /// <summary>
        /// (3 + 1) * 4000 = 16000, and the session timeout below adds one more frame, giving 20000.
        /// </summary>
        public static int PACKET_TIMEOUT_VALUE = (MAX_FRAME_NR + 1) * FRAME_TIMEOUT_VALUE;
        public static int SESSION_TIMEOUT_VALUE = PACKET_TIMEOUT_VALUE + FRAME_TIMEOUT_VALUE;
        public static byte STX = 0x02;
        /// <summary>
        /// Returned by GetFrameFromRawDataWithoutCMD when the input or its size field is out of
        /// range.
        /// </summary>
        public static byte ERR_ROZMIAR = 2;
        /// <summary>
        /// Its value 3 equals the literal returned by GetFrameFromRawDataWithoutCMD when the
        /// sequence byte does not match the request.
        /// </summary>
        public static byte ERR_NR_RAMKI = 3;

        public static int MaxFrameSize = 2048;
        /// <summary>
        /// Length of the zone table, one byte per element; GetConfiguration overwrites it with the
        /// mini or full value on each call.
        /// </summary>
        public static int Q_Zone = 99;
        /// <summary>
        /// Full block size with the Modbus byte: 1 + 4*9 + 4*6 + 5 + 5*17 + 5 + 1 + 1 = 158; the
        /// value without Modbus drops the last byte, giving 157.
        /// </summary>
        public static int CONFIG_LEN_W_MODBUS = 158;
        public static int CONFIG_LEN_WO_MODBUS = 157;
        public static int EXTRA_CONFIG_LEN = 1;
        
        public static int Q_Zone_mCDG = 8;
        public static int Q_Zone_CDG = 99;
        /// <summary>
        /// Mini block size: 1 + 1*9 + 3*6 + 5 + 4*17 + 5 + 1 + 1 = 108; this includes the Modbus
        /// byte, since 108 differs from 157.
        /// </summary>
        public static int CONFIG_LEN_mCDG = 108;
        /// <summary>
        /// Shared by all calls and rewritten by GetConfiguration; ConfigFromByteArray reads it to
        /// decide whether a Modbus byte follows.
        /// </summary>
        public static int CONFIG_LEN = CONFIG_LEN_W_MODBUS;
        public static int Q_PK = 4;
        public static int Q_LK = 4;
        public static int Q_LP = 0;
        public static int Q_Criterions = 5;

        private static void ZoneFromByteArray(ref CDGConfigCentralElement c, List<byte> list, int count)
        {
            // Byte i gives the zone of element i+1, and 0 means no zone. Each non-zero byte sets
            // count to its own value, which is the zone used.
            for (int i = 0; i < Q_Zone; i++)
            {
                // GetRange gave exactly Q_Zone bytes, so index i is always present.
                byte data = list.ElementAt(i);
                if (data != 0)
                {
                    if (data != count)
                    {
                        count = data;
                    }
                    // The first element seen for a zone creates it; later elements are added to it
                    // once each.
                    if (!c.Zones.Any(x => x.ZoneNb == count))
                    {
                        CDGConfigZone cgZone = new CDGConfigZone();
                        cgZone.ZoneNb = count;
                        cgZone.ElementNumbers.Add(i + 1);
                        c.Zones.Add(cgZone);
                    }
                    else
                    {
                        foreach (var cz in c.Zones.Where(x => x.ZoneNb == count))
                        {
                            if (!cz.ElementNumbers.Contains(i + 1))
                                cz.ElementNumbers.Add(i + 1);
                        }
                    }
                }
            }
            // Consumes the copied table; the caller advances its own offset separately.
            list.RemoveRange(0, Q_Zone);
        }

        private static void ZoneClear(ref CDGConfigCentralElement c)
        {
            c.Zones.Clear();
        }

        /// <summary>
        /// Consumes the config block front to back: after each RemoveRange the next field sits at
        /// index 0. The block holds the line type, then Q_LK inputs of 9 bytes and Q_PK outputs of
        /// 6 bytes. These are followed by one 5-byte magnet output, Q_Criterions criteria of 17
        /// bytes, 5 log bytes, the MKA byte and the optional Modbus byte.
        /// </summary>
        private static void ConfigFromByteArray(ref CDGConfigCentralElement c, List<byte> list)
        {
            c.CentralSettings.LineType = (LineType_TypeDef)list.ElementAt(0);
            list.RemoveRange(0, 1);

            for (int i = 0; i < Q_LK; i++)
            {
                CDGConfigInput conf = new CDGConfigInput();
                // Each input's register address is its index, so its Nb starts at 1.
                conf.ModbusRegisterAddress = i;
                conf.FromArrayConfig(list.GetRange(0, 9));
                c.Inputs.Add(conf);
                list.RemoveRange(0, 9);
            }
            int lastAdd = 0;
            for (int i = 0; i < Q_PK; i++)
            {
                CDGConfigOutput conf = new CDGConfigOutput();
                conf.ModbusRegisterAddress = i;
                conf.FromArrayConfig(list.GetRange(0, 6));
                c.Outputs.Add(conf);
                lastAdd = i;
                list.RemoveRange(0, 6);
            }
            {
                CDGConfigMagOutput conf = new CDGConfigMagOutput();
                // The magnet output takes the address after the last output: with 4 outputs that
                // is address 4, Nb 5.
                conf.ModbusRegisterAddress = lastAdd+1;
                conf.FromArrayConfig(list.GetRange(0, 5));
                c.MagOutput = conf;
                list.RemoveRange(0, 5);
            }
            for (int i = 0; i < Q_Criterions; i++)
            {
                CDGConfigCriterion conf = new CDGConfigCriterion();
                conf.FromArrayConfig(list.GetRange(0, 17));
                c.Criterions.Add(conf);
                list.RemoveRange(0, 17);
            }
            // These five bytes are read into a local array and then removed, so the MKA byte comes
            // to the front.
            byte[] logs = new byte[5];
            for (int i = 0; i < 5; i++)
                logs[i] = list.ElementAt(i);
            list.RemoveRange(0, 5);
            c.CentralSettings.MKAEnable = list.ElementAt(0);
            list.RemoveRange(0, 1);
            //Dodanie konfiguracji modbus
            if (CONFIG_LEN != CONFIG_LEN_WO_MODBUS)
            {
                // The Modbus byte is read whenever CONFIG_LEN is not the 157-byte value, which
                // includes the mini layout.
                c.CentralSettings.ModbusConfig.SetVal(list.ElementAt(0));
                list.RemoveRange(0, 1);
            }
        }

        private static void SetModbus(ref CDGConfigCentralElement c)
        {
        }

        /// <summary>
        /// Konwersja pliku odebranego z centrali do klasy ConfigFile
        /// </summary>
        /// <param name="enumerable">Lista ramek odebranych z centrali posegregowana</param>
        private static void ElementsFromByteArrayFile(ref CDGConfigCentralElement c, List<byte> enumerable)
        {
            // Loops up to the count byte's value while more than 8 bytes remain. Each record is
            // parsed from indices 1 to 9, and RemoveRange(1, 9) then drops it, keeping the count
            // byte at index 0 for the next record. For two elements, 19 bytes shrink to 10 and
            // then to 1. An element whose address is already present is not added again, so the
            // first one is kept.
            for (int size = enumerable.ElementAt(0); enumerable.Count() > 8 && size > 0; size--)
            {
                CDGConfigLineElement header = new CDGConfigLineElement();
                if (header.FromArrayConfig(enumerable))
                {
                    enumerable.RemoveRange(1, 9);
                    if (!c.Elements.Any(x => x.ModbusRegisterAddress == header.ModbusRegisterAddress))
                        c.Elements.Add(header);
                }
            }
        }
    }
}
