/*
 * A user button that, after the base click handling, asks SanctionsModel to dispatch a complaint
 * about its user.
 */
using SelviVio.Runtime.Core.Components.Items;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Components
{
    public class ComplaintButtonItem : BaseUserButtonItem
    {
        protected override void HandleClick()
        {
            base.HandleClick();

            SanctionsModel.DispatchWantComplaint(UserId);
        }

        private void Start()
        {
            // Start runs once, so siblings added later can still end up after this button.
            transform.SetAsLastSibling();
        }
    }
}
