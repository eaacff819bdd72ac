/*
 * A middle-panel subview with no behavior beyond its base class.
 */
using SelviVio.Runtime.Core.Subviews;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Actions
{
  public class ActionsMiddleSubview : BaseMiddleSubview
  {
  }
}
