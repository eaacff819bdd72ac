namespace SelviVio.Runtime.Activities.Models.Scoreboard
{
    /// <summary>
    /// Score slots of a scoreboard row, named by how they count in the total; the value is the
    /// slot index. Slot 0 is the default slot, for example the time of a contest.
    /// </summary>
    public enum ScoreboardWeights
    {
        Equally = 1
    }
}
