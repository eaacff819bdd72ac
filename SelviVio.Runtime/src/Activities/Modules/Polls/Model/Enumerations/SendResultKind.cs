/*
 * Four poll result sending kinds, valued 0 to 3.
 */
namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations
{
    public enum SendResultKind
    {
        Score,
        ScoreAndTime,
        UniversalServer,
        UniversalSession,
    }
}
