/*
 * Kinds of scoreboard; each value carries its user-facing label, and each board class names its
 * kind through ScoreboardClassAttribute.
 */
namespace FourteenOneEngine
{
    public enum ScoreboardType
    {
        [ScoreboardType(DisplayLabel = "Live scoring")]
        LiveScoring,
        [ScoreboardType(DisplayLabel = "Rack by rack scoring")]
        RackByRackScoring,
        [ScoreboardType(DisplayLabel = "Full screen")]
        FullScreen,
        [ScoreboardType(DisplayLabel = "Stats")]
        Stats,
        [ScoreboardType(DisplayLabel = "Presentation")]
        Presentation
    }
}
