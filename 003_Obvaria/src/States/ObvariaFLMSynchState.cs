/*
 * Lists five synchronization states, numbered implicitly from SYNCH_OFF at 0 to 4.
 */
namespace Obvaria.States
{
    public enum ObvariaFLMSynchState
    {
        SYNCH_OFF,
        SERVICE_MODE,
        SYNCHRONIZING,
        SYNCHRONIZED,
        NULL_ACC_STATS
    }
}
