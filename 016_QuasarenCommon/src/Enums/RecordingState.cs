/*
 * Declares an empty internal RecordingState class with no members.
 */
namespace Quasaren.Common.Enums
{
    class RecordingState
    {
    }
}
