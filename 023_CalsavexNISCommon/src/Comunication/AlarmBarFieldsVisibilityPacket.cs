/*
 * Pairs a user login with the EnumLogField value for the alarm bar; there is no parameterless
 * constructor, so both values are passed at creation.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class AlarmBarFieldsVisibilityPacket
    {
        public string Login { get; set; }
        public EnumLogField Fields { get; set; }
        public AlarmBarFieldsVisibilityPacket(string login, EnumLogField fields)
        {
            this.Login = login;
            this.Fields = fields;
        }
    }
}
