/*
 * Base for conditions that are checked again each time the presentations module raises
 * OnStateChanged. The subscription exists only between the add-handlers and remove-handlers calls.
 */
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Components.Conditions {
    public abstract class BasePresentationCondition : BaseCondition {
        protected override void AddHandlersImpl() {
            PresentationsModule.OnStateChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl() {
            PresentationsModule.OnStateChanged -= UpdateStateImpl;
        }
    }
}
