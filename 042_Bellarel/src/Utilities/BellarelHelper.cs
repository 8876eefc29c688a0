/*
 * Holds static helpers for checking received frame headers, testing timestamps for timeout against
 * a reference time, and flattening exception chains into one string, plus a table of fixed fault
 * description texts. The helpers are independent: none keeps state or calls another. The texts are
 * plain public static fields that callers read directly.
 */
using System;

namespace Bellarel.Utilities
{
    public static class BellarelHelper
    {
        /// <summary>
        /// Required values of the first two bytes of every frame accepted by IsTcpMessageOk.
        /// </summary>
        public const int MessageByteFirst = 224;
        public const int MessageByteSecond = 49;

        /// <summary>
        /// Checks only the length and the two leading bytes, not the payload or any length field. A
        /// 4-byte frame with a zero payload length, as readUntilEndFrame can return, fails the
        /// length test here, so at least one byte beyond the header is needed.
        /// </summary>
        public static bool IsTcpMessageOk(byte[] arr)
        {
            if (arr == null)
            {
                return false;
            }

            if (arr.Length < 5)
            {
                return false;
            }

            if (arr[0] != MessageByteFirst || arr[1] != MessageByteSecond)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Treats the timestamp as timed out when the window has passed or when it lies after
        /// relativeTo. With date 10:00:00.000 and 500 ms, relativeTo 10:00:00.400 gives false and
        /// 10:00:00.600 gives true. Exactly 10:00:00.500 gives false because the comparison is
        /// strict, and a date of 10:00:01 lies in the future and gives true.
        /// </summary>
        public static bool IsTimeout(this DateTime date, int miliseconds, DateTime relativeTo)
        {
            var now = relativeTo;

            if (date.AddMilliseconds(miliseconds) < now || date > now)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks from the outer exception down the InnerException chain and joins each Message with
        /// no separator, so an outer "A" wrapping an inner "B" yields "AB". A null exception yields
        /// an empty string.
        /// </summary>
        public static string GetErrorMessage(this Exception ex)
        {
            string message = "";
            Exception exception = ex;
            while (exception != null)
            {
                message += exception.Message;
                exception = exception.InnerException;
            }
            return message;
        }

        /// <summary>
        /// Fault description texts follow. They are static fields, not constants, so an assignment
        /// at run time changes the text for every later reader.
        /// </summary>
        public static string EnclosureTamper = "Enclosue Tamper";
        public static string FlashError = "Program flash error";
        public static string RAMError = "RAM Error";
        public static string ProcesorBootFail = "Procesor boot fail";
        public static string OptionCardFail = "Option card fail";
        /// <summary>
        /// The rail texts from here through FaultRail3V9 end with a trailing space, which stays
        /// part of the string when it is concatenated or compared.
        /// </summary>
        public static string FaultRailV8 = "8V Rail fault ";
        public static string FaultRail3V3 = "3V3 Rail fault ";
        public static string FaultRail3V9 = "3V9 Rail fault ";
        public static string FaultRailV5 = "+5V/-5V Rail fault";
        public static string FaultRail5V5 = "5V5 Rail fault";
        public static string FaultRail5V0 = "5V0 Rail fault";
        public static string FaultRail2V5_1V2 = "2V 5/ 1V2 rail fault";
        public static string FaultRail2V5 = "2V 5 rail fault";
        public static string Trouble = "Trouble";
        public static string DeviceError = "Device error";
        public static string BateryFault = "Batery fault";
        public static string InputPowerFail = "Input power fail";
        /// <summary>
        /// Site texts from here through SiteBServiceRequired, apart from Jam, come in A and B pairs
        /// that differ only in the site letter.
        /// </summary>
        public static string SiteACableSupervision = "Site A Cable supervision";
        public static string SiteBCableSupervision = "Site B Cable supervision";
        public static string SiteACableInterference = "Site A Cable interference (jam)";
        public static string SiteBCableInterference = "Site B Cable interference (jam)";
        public static string SiteASpoof = "Site A Spoof";
        public static string SiteBSpoof = "Site B Spoof";
        public static string Jam = "Jam";
        public static string SiteAServiceRequired = "Site A service required";
        public static string SiteBServiceRequired = "Site B service required";
        public static string TransmitterLinkFault = "Transmitter link fault";
        public static string TransmitterLinkMismatch = "Transmitter mismatch";
        public static string RailFault1V8 = "1V8 Rail fault";
        public static string RailFault1V2 = "1V2 Rail fault";
        public static string ProcessorOffline = "Processor offline";
        /// <summary>
        /// Gate module texts share the prefix "Gate module". Some contain double spaces, which are
        /// part of the value.
        /// </summary>
        public static string GateModuleRCVRFault = "Gate module Rcvr fault";
        public static string GateModuleRCVRInterference = "Gate module Rcvr interference";
        public static string GateModuleComm1Fail = "Gate module Comm  fail";
        public static string GateModuleEnclosueTamper = "Gate module enclosue tamper";
        public static string GateModuleProgramFlashError = "Gate module  Program flash error";
        public static string GateModuleI2CBusFault = "Gate module  I2C Bus Fault";
        public static string GateModule2V7RailFault = "Gate module  2V7 Rail fault";
        public static string GateModuleLowPower = "Gate module Low power";
        public static string SiteAFault = "Site A Fault";
        public static string SiteBFault = "Site B Fault";
        public static string CardFail = "Card fail";
        public static string CardMismatch = "Card mismatch";
        public static string HeadNetFail = "Head net fail";
        public static string CriticalHeadDiagnostic = "Critical head diagnostic";
        public static string WarningHeadDiagnostic = "Warning head diagnostic";
        public static string LaserFault = "Laser fault";
        public static string RailVault6V5 = "6V5 Rail Fault";
        public static string PowerFault = "Power fault";
        public static string ProcessorFault = "Processor fault";
        public static string COMFault = "COM fault";
        public static string TransmitterFault = "Transmitter fault";
        public static string ReceiverFault = "Receiver fault";
        public static string ADCFault = "ADC Fault";
        public static string EnvironmentalFault = "Environmental fault";
        public static string Sensor1Fault = "Sensor 1 fault chanel 1";
        public static string Sensor2Fault = "Sensor 2 fault chanel 2";
        public static string OpticalPowerFault = "Optical power fault";
        public static string FiberCut = "Fiber cut";
        public static string DetectorCurrentFault = "Detector current fault";
        public static string DetectorAmplifierAlarm = "Detector amplifier alarm";
        public static string LowPowerFail = "Low power fail";
        /// <summary>
        /// The RX and TX cable texts below come in fault, short and open variants that differ only
        /// in the prefix and the last word.
        /// </summary>
        public static string ROMError = "ROM Error";
        public static string ACPowerFail = "AC power fail";
        public static string EEPROMError = "EEPROM Error";
        public static string RXCableFault = "RX cable fault";
        public static string TXCableFault = "TX cable fault";
        public static string VoltageError = "Voltage error";
        public static string TemperatureError = "Temperature error";
        public static string LocalMode = "Local mode";
        public static string TMPowerOFF = "TM power off";
        public static string CMOffline = "CM offline";
        public static string RXCableShort = "RX cable short";
        public static string TXCableShort = "TX cable short";
        public static string RXCableOpen = "RX cable open";
        public static string TXCableOpen = "TX cable open";
        public static string FiberFault = "Fiber fault";
        public static string DataError = "Data error";
        public static string CommFailOrMismatch = "Comm fail/mismatch";
        public static string CommFault = "Comm fault";
        public static string CommFail = "Comm fail";
        public static string CriticalDiagnostic = "Critical diagnostic";
        public static string WarningDiagnostic = "Warning diagnostic";
        public static string DeviceTypeMismatch = "Device type mismatch";
        /// <summary>
        /// ModuleAC and ModuleDC are composite format strings whose {0} placeholder must be filled
        /// through string.Format or a similar call. Written out unformatted, the braces appear
        /// literally.
        /// </summary>
        public static string ModuleAC = "Module {0} AC";
        public static string ModuleDC = "Module {0} DC";
        public static string SynthLockFail = "Synth Lock Fail";
        public static string I2CBussFault = "I2C Buss Fault";
        public static string RailVault3V6 = "3V6 Rail Fault";
        public static string RegulatorFault3V3 = "3v3 Regulator Fault";
        public static string EthernetRegulatorFault = "Ethernet Regulator Fault";
        public static string RFRegulatorFault = "RF Regulator Fault";
        public static string RS422ARegulatorFault = "RS422 A Regulator Fault";
        public static string RS422BRegulatorFault = "RS422 B Regulator Fault";
        public static string SynthesierLockFail = "Synthesier lock fail";
        public static string Noise = "Noise";
        public static string PPDProcessingDisabled = "PPD Processing disabled";
        public static string ModeSwitchError = "Mode switch error";
    }
}
