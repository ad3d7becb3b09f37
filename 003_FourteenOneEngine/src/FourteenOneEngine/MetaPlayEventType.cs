/*
 * Kinds of match element; Lag, BreakshotDecision, Conclusion and Rack each report one.
 */
namespace FourteenOneEngine
{
    public enum MetaPlayEventType
    {
        MATCH_STARTS,
        WINS_LAG,
        TAKE_BREAKSHOT,
        GIVE_BREAKSHOT,
        FORFEITS,
        IS_DISQUALIFIED,
        WINS,
        ADJUSTMENT,
        RACK
    }
}
