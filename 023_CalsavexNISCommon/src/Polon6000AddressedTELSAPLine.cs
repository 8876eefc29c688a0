/*
 * Gives addressed lines of the TELSAP kind their own serialisable type; it adds no members, and
 * both constructors defer to Polon6000AddressedLine, which sets LineType to AddressedLine.
 */
using System;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Res = Translation.dictionary;
using Torlaren.Integrations.Polon.P6000;
using Torlaren.Integrations.Polon.Common;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class Polon6000AddressedTELSAPLine : Polon6000AddressedLine
    {
        public Polon6000AddressedTELSAPLine()
        {

        }

        public Polon6000AddressedTELSAPLine(Polon6000CentralModule module, Config6000ElemModbus ce6000modbus, BasePolonParameters param)
            : base(module, ce6000modbus, param)
        {

        }
    }
}
