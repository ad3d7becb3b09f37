/*
 * What a player means a shot to do: make, safety, foul.
 */
namespace FourteenOneEngine
{
    public enum ShotIntent
    {
        Make,
        Safe,
        TakeFoul
    }
}
