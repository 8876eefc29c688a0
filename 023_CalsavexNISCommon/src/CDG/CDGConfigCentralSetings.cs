/*
 * Groups the central-wide settings: the Modbus serial settings, the on/off flags for the buzzer
 * and event saving, the line type and the MKA byte. For the mini variant it also holds the single
 * input and output configs. The constructor creates ModbusConfig so parsing can set its fields
 * directly.
 */
namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigCentralSetings
    {
        public CDGModbusConfig ModbusConfig { get; set; }
        public ExtraOnOff_TypeDef Buzzer { get; set; }
        public ExtraOnOff_TypeDef AlarmSave { get; set; }
        public ExtraOnOff_TypeDef DamageSave { get; set; }
        public LineType_TypeDef LineType { get; set; }
        public byte MKAEnable { get; set; }
        public CDGConfigInput LK_Config { get; set; }
        public CDGConfigOutput PK_Config { get; set; }
        /// <summary>
        /// The creator sets this when the payload's detector count is below 16.
        /// </summary>
        public bool mCDG { get; set; }

        public CDGConfigCentralSetings()
        {
            if (ModbusConfig == null)
                ModbusConfig = new CDGModbusConfig();
        }
    }
}
