/*
 * Kinds of event inside a rack; Rack looks up each one's points and pocketed balls, and RACK_ENDS
 * closes a rack.
 */
namespace FourteenOneEngine
{
    public enum PlayEventType
    {
        POCKET_1_BALL,
        POCKET_2_BALLS,
        POCKET_3_BALLS,
        POCKET_4_BALLS,
        POCKET_5_BALLS,
        LEGAL_NO_BALL,
        FOUL,
        THREE_FOUL_RERACK,
        OPPONENT_DIDNT_WARN,
        BREAK_FOUL,
        ACCEPT_ON_BREAK_FOUL,
        RERACK_ON_BREAK_FOUL,
        IN_RACK_ADJUSTMENT,
        RACK_ENDS
    }
}
