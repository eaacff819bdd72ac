/*
 * Keeps activity states in step with the shared ActivitiesData record. On enable it applies the
 * record already stored, then listens for data events and reapplies each update. Start requests
 * the record, retrying until one request succeeds, and also asks for it permanently.
 */
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Systems.Communication.Model.Enumerations;

namespace SelviVio.Runtime.Activities.Modules
{
  public class CoreActivitiesModule : BaseActivitiesModule<CoreActivitiesModule>
  {
    protected override void OnEnable()
    {
      base.OnEnable();

      HandleActivitiesStates();
      AddHandlers();
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      RemoveHandlers();
    }

    protected void Start()
    {
      CommunicationSystem.RequestSharedUntilSuccess<ActivitiesData>(dataId: 5, tryingInterval: 5f);
      CommunicationSystem.RequestSharedPermanently<ActivitiesData>(dataId: 5, interval: RequestInterval.Every);
    }

    private static void AddHandlers()
    {
      SharedModel.DataEvents.AddHandler<ActivitiesData>(ActivitiesHandler);
    }

    private static void RemoveHandlers()
    {
      SharedModel.DataEvents.RemoveHandler<ActivitiesData>(ActivitiesHandler);
    }

    private static void ActivitiesHandler(ActivitiesData data)
    {
      HandleActivitiesStates(data);
    }

    private static void HandleActivitiesStates(ActivitiesData data = null)
    {
      // A null argument, as from OnEnable, falls back to the stored record under the same data id
      // that the requests in Start use, so these ids must match.
      data ??= SharedModel.GetOrInitServer<ActivitiesData>(dataId: 5);
      ActivitiesModel.HandleActivitiesStates(data);
    }
  }
}
