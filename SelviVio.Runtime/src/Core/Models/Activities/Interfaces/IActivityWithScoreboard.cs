/*
 * An activity that also exposes its scoreboard settings.
 */
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Core.Models.Activities.Interfaces
{
    public interface IActivityWithScoreboard : IActivity
    {
        BaseScoreboardSettings ScoreboardSettings { get; }
    }
}
