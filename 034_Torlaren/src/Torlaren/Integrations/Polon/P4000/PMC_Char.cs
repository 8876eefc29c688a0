/*
 * Control codes stored as ints, each holding one character's code; AcceptData, for example, is 6.
 */
namespace Torlaren.Integrations.Polon.P4000
{
    public enum PMC_Char
    {
        StartTransmission = (char)2,
        EndTransmission = (char)3,
        ConnectionTestEnd = (char)4,
        PoolConnection = (char)5,
        AcceptData = (char)6,
        IncorrectData = (char)21,
        Bussy = (char)19,
        Ready = (char)22
    }
}
