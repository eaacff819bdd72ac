/*
 * Adds nothing of its own; all behaviour comes from BaseActivitiesModule.
 */
namespace SelviVio.Runtime.Activities.Modules
{
  public class DefaultActivitiesModule : BaseActivitiesModule<DefaultActivitiesModule>
  {
  }
}
