/*
 * Declares an empty scoreboard service on the framework's generic base service class.
 */
using PrinoNo.AssFramework.Runtime.Core.Services;

namespace SelviVio.Runtime.Activities.Services.Scoreboard
{
    public class ScoreboardService : BaseService<Services.Scoreboard.ScoreboardService>
    {

    }
}
