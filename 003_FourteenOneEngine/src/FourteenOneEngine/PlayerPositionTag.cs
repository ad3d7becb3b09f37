/*
 * The two seats in a match; a score change puts ONE first, TWO second.
 */
namespace FourteenOneEngine
{
    public enum PlayerPositionTag
    {
        ONE,
        TWO
    }
}
