/*
 * Names the per-player statistics, plus a Separator member for special use.
 */
namespace Scoreboard.App
{
    public enum PlayerStatistic
    {
        /// <summary>
        /// Members take the implicit values 0 upward in declaration order, so inserting or
        /// reordering one shifts the numbers of all that follow.
        /// </summary>
        Score,
        ShotCount,
        TotalShotTime,
        AvgShotTime,
        AvgOffensiveShotTime,
        AvgDefensiveShotTime,
        Runs,
        MissesCount,
        LuckyOnMiss,
        SmoothEndOfRun,
        MakeIntentFoulCount,
        SafeIntentFoulCount,
        TakeFoulIntentFoulCountBreakdown,
        ReturnFoulCount,
        DefensiveFoulCount,
        TotatFoulCount,
        ThreeFoulsPenaltyCount,
        BreakingFoulCount,
        OffensivePlayIndex,
        Ppasi,
        SafetySuccess,

        // Special
        Separator
    }
}
