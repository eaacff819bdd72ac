/*
 * Base for activities with no settings; they start running as soon as base preparation finishes.
 */
namespace SelviVio.Runtime.Activities.Entities
{
    public abstract class ActivityWithoutSettings : BaseActivity
    {
        #region Private methods

        protected override void PrepareActivityRunning()
        {
            base.PrepareActivityRunning();
            StartActivityRunning();
        }

        #endregion
    }
}
