/*
 * HUD panel for the WhoAmI game, with behavior inherited from BaseHudSubview.
 */
using SelviVio.Runtime.Core.Subviews;

namespace SelviVio.Runtime.Activities.Modules.TalkingGames.Subviews.WhoAmI
{
public class WhoAmISubview : BaseHudSubview
{
}
}
