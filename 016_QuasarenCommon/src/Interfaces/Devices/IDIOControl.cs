/*
 * Declares digital input and output access by channel number. Inputs can only be read, while
 * outputs can be read and set. A count is reported for each side. The DIO object is excluded from
 * XML serialization.
 */
using Quasaren.Common.Enums;
using System.Xml.Serialization;
using Quasaren.Common.Base.DIO;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface IDIOControl
    {
        // Metody
        bool GetInput(int ch);
        bool GetOutput(int ch);
        void SetOutput(int ch, bool state);

        // Properties
        int InputsCount { get; }
        int OutputsCount { get; }
        [XmlIgnore]
        DInOut DIO { get; set; }
    }
}
