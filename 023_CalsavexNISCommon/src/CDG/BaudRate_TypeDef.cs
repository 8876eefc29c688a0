/*
 * Baud rates stored as codes 0 to 2, not as rates: (int)_115200 is 2, not 115200.
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum BaudRate_TypeDef
    {
        _9600 = 0,
        _19200 = 1,
        _115200 = 2
    }
}
