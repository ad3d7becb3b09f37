/*
 * Lists the ways the match controls can be set: full, by rack, by innings.
 */
namespace FourteenOneEngine
{
    public enum MatchControlsMode
    {
        Full,
        RackByRack,
        ByInnings
    }
}
