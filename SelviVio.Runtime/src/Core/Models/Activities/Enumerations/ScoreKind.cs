/*
 * Score kinds; Time and RelativeToBest drive scoreboard row formatting and bars.
 */
namespace SelviVio.Runtime.Core.Models.Activities.Enumerations
{
    public enum ScoreKind
    {
        Default,
        Time,
        RelativeToBest
    }
}
