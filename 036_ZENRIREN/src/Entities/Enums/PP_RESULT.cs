/*
 * Operation result codes: zero means success, each negative value names a failure kind.
 */
namespace ZENRIREN.Entities.Enums
{
    public enum PP_RESULT
    {
        OK = 0,
        ERROR = -1,
        CONTROLLER_TYPE_MISMATCH = -2,
        TCP_CLIENT_CONNECT_ERROR = -3
    }
}
