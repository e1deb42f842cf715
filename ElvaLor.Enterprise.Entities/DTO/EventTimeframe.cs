/*
 * Timeframe choices are numbered implicitly from 0 (one day) to 4 (all).
 */
namespace ElvaLor.Enterprise.Entities.DTO
{
    public enum EventTimeframe
    {
        TIMEFRAME_ONE_DAY,

        TIMEFRAME_THREE_DAYS,

        TIMEFRAME_ONE_WEEK,

        TIMEFRAME_ONE_MONTH,

        TIMEFRAME_ALL
    }
}
