namespace Calsavex.NIS.Common
{
    //Данный класс описывает 1 регистр (или регистры) внутри слейв устройства - область, где 
    //хранится определенная информация (напр. "продолжительность сработки", float value).
    //Свойство RegisterInputKind определяет какую информацию хранит регистр.
    public class RegisterInputData
    {
        /// <summary>
        /// Slave unit id, start register address and kind together say where a value is read on the
        /// Modbus bus and how it is meant.
        /// </summary>
        public byte SlaveUnitId { get; set; }
        public ushort RegisterAdress { get; set; }
        public ModbusOrderKinds RegisterInputKind { get; set; }
        string KindName = "";
        public RegisterInputData()
        {
        }
        //конструктор
        public RegisterInputData(byte slaveUnitId, ushort registerAdress, ModbusOrderKinds kind)
        {
            SlaveUnitId = slaveUnitId; RegisterAdress = registerAdress; RegisterInputKind = kind;
        }
        /// <summary>
        /// Only the kind, slave id and address appear in the text; KindName is not used.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PossibleInputRegisterData Name: {0}, SlaveUnitId: {1}, RegisterAdress: {2}",
                this.RegisterInputKind.ToString(), this.SlaveUnitId.ToString(), this.RegisterAdress.ToString());
        }
    }
}
