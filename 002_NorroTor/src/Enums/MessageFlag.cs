/*
 * Connection flags. Each response value is its request value plus 128, for example 1 + 128 = 129.
 */
namespace NorroTor.Enums
{
    public enum MessageFlag
    {
        FlagZero = 0,
        RequestConnection = 1,
        FinishConnection = 2,
        RequestAuthentication = 4,

        ResponseConnection = 129,
        FinishConnectionAck = 130,
        ResponseEstabilished = 132,
        other = 153,
    }
}
