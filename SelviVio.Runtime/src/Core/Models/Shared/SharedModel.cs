/*
 * Keeps server-scoped and session-scoped shared data in two separate stored data containers and
 * announces accepted changes on one event bus. Handle forwards incoming data to the matching
 * container, and only when that container reports an update does it dispatch the data to
 * subscribers of DataEvents. PrepareEventWith records the current event from a start payload, and
 * ResetData clears both containers.
 */
#region Using Directives

using PrinoNo.CoreLib.Runtime.Patterns.EventBus;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Shared;

#endregion

namespace SelviVio.Runtime.Core.Models.Shared
{
  public static class SharedModel
  {
    /// <summary>
    /// Exposes the bus only through its handling interface.
    /// </summary>
    public static IEventBusHandling<SharedStoredData> DataEvents => EventBus;

    public static int EventId { get; private set; }

    /// <summary>
    /// Calls the server container on each access with DataIds.EventSettings.
    /// </summary>
    public static EventSettingsData EventSettings => GetOrInitServer<EventSettingsData>(DataIds.EventSettings);

    public static StartEventData StartEventData { get; private set; }

    public static TData GetOrInitServer<TData>(int dataId) where TData : ServerSharedData, new() =>
      DataContainerServer.GetOrInit<TData>(dataId);

    public static TData GetOrInitSession<TData>(int dataId) where TData : SessionSharedData, new() =>
      DataContainerSession.GetOrInit<TData>(dataId);

    public static void Handle(ServerSharedData data)
    {
      // When the container returns false, nothing is dispatched, so subscribers hear only about
      // data the container accepted.
      if (!DataContainerServer.UpdateIfNeed(data, true))
        return;

      EventBus.Dispatching.Dispatch(data);
    }

    public static void Handle(SessionSharedData data)
    {
      if (!DataContainerSession.UpdateIfNeed(data, true))
        return;

      EventBus.Dispatching.Dispatch(data);
    }

    public static bool HasServerData(int dataId) => DataContainerServer.HasData(dataId);

    public static bool HasSessionData(int dataId) => DataContainerSession.HasData(dataId);

    /// <summary>
    /// Reads data._eventId first, so a null payload throws NullReferenceException before any state
    /// changes.
    /// </summary>
    public static void PrepareEventWith(StartEventData data)
    {
      EventId = data._eventId;
      // Stores the id as a string once, so callers do not format it on each use.
      EventIdAsString = EventId.ToString();

      StartEventData = data;
    }

    /// <summary>
    /// Clears only the two containers; EventId, EventIdAsString and StartEventData keep their
    /// values.
    /// </summary>
    public static void ResetData()
    {
      DataContainerServer.ResetData();
      DataContainerSession.ResetData();
    }

    private static readonly EventBus<SharedStoredData> EventBus = new();

    private static readonly StoredDataContainer<ServerSharedData> DataContainerServer = new();
    private static readonly StoredDataContainer<SessionSharedData> DataContainerSession = new();

    /// <summary>
    /// Empty until PrepareEventWith runs.
    /// </summary>
    public static string EventIdAsString { get; private set; } = string.Empty;
  }
}
