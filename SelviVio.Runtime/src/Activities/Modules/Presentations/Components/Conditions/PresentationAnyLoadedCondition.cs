/*
 * Condition that holds while the presentations module reports any presentation as loaded.
 */
namespace SelviVio.Runtime.Activities.Modules.Presentations.Components.Conditions {
    public class PresentationAnyLoadedCondition : BasePresentationCondition {
        protected override bool IsConditionRespected() {
            return PresentationsModule.IsAnyLoaded();
        }
    }
}
