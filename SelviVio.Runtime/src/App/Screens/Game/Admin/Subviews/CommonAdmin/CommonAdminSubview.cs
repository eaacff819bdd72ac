/*
 * Admin subview type with no members beyond what BaseAdminSubview provides.
 */
namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.CommonAdmin
{
    public class CommonAdminSubview : BaseAdminSubview
    {
    }
}
