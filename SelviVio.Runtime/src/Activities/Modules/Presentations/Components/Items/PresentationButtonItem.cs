/*
 * Button item that asks the presentations module to start presentation control when clicked.
 */
using PrinoNo.UILib.Runtime.Components.Items;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Components.Items {
    public class PresentationButtonItem : BaseButtonItem {
        protected override void HandleClick() {
            PresentationsModule.StartPresentationControl();
        }
    }
}
