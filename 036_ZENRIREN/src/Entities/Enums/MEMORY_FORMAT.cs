/*
 * Memory areas numbered 1 to 4; no member is 0.
 */
namespace ZENRIREN.Entities.Enums
{
    public enum MEMORY_FORMAT
    {
        ACCESS_GROUP = 1,
        WEEK_SCHEDULE = 2,
        HOLIDAY_SCHEDULE = 3,
        CARDS = 4
    }
}
