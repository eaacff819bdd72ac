/*
 * Switches scene objects on and off from server and local state: special objects follow lists of
 * active ids, and world parts follow groups whose conditions hold. Init clears the static state,
 * fills the lists from the serialized holders, subscribes to local id changes, shared
 * SpecialObjectsData updates and group condition changes, gathers NavMesh obstacles, starts the
 * shared-data requests, and then applies both visibility passes once. All of these lists are
 * static, so every method called after Init works on what the last Init collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.App.Modules.World.Model.DataHolders;
using SelviVio.Runtime.App.Modules.World.Model.Data;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Core.Systems.Communication.Model.Enumerations;
using UnityEngine;
using UnityEngine.AI;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.World
{
    public class WorldModule : BaseMonoModule<WorldModule>
    {
        /// <summary>
        /// An empty holder list is not an error: for that type, InitFromHolders falls back to
        /// DataHolderUtil.GetAll.
        /// </summary>
        [SerializeField]
        private List<SpecialObjectHolder> _specialObjectHolders = new();
        [SerializeField]
        private List<WorldPartHolder> _worldPartHolders = new();
        [SerializeField]
        private List<WorldPartsGroupHolder> _worldPartsGroupHolders = new();
        /// <summary>
        /// Static lists survive scene reloads, so Init clears them and detaches earlier handlers
        /// before filling them again.
        /// </summary>
        private static readonly List<int> ActiveWorldPartsIds = new();
        private static readonly List<SpecialObjectData> SpecialObjects = new();
        private static readonly List<WorldPartData> WorldParts = new();
        private static readonly List<WorldPartsGroupData> WorldPartsGroups = new();
        private static readonly List<NavMeshObstacle> NavMeshObstacles = new();
        private static readonly Func<WorldPartsGroupData, bool> GroupRespected = g => g._conditions.AreRespected;
        private static readonly Func<WorldPartsGroupData, IEnumerable<int>> GroupWorldParts = g => g._worldParts;
        /// <summary>
        /// EnsureState reads this on every call, so each object sees the SpecialObjectsData
        /// currently stored in SharedModel under id 4.
        /// </summary>
        private static int[] SpecialObjectServerIds => SharedModel.GetOrInitServer<SpecialObjectsData>(SpecialObjectsData.Id).ActiveIds;
        private static int[] SpecialObjectLocalIds => LocalModel.SpecialObjectLocalIds;

        /// <summary>
        /// Order matters: InitHandlers subscribes to the groups that InitFromHolders has just
        /// added, and the two update passes at the end make objects match current data before any
        /// event arrives.
        /// </summary>
        public static void Init()
        {
            ResetState();
            InitFromHolders(Instance._specialObjectHolders, SpecialObjects);
            InitFromHolders(Instance._worldPartHolders, WorldParts);
            InitFromHolders(Instance._worldPartsGroupHolders, WorldPartsGroups);
            InitHandlers();
            InitNavMeshObstacles();
            RequestWorldData();
            UpdateSpecialObjectsStates();
            UpdateWorldPartsStates();
        }
        /// <summary>
        /// The filter is lazy and runs when the result is enumerated, so it reflects WorldParts at
        /// that moment; several entries can share one id, and an unknown id yields an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<WorldPartData> GetWorldParts(int worldPartId)
        {
            return WorldParts.Where(part => part._worldPartId == worldPartId);
        }
        /// <summary>
        /// Applies to every obstacle the last Init gathered, including those on objects that were
        /// inactive.
        /// </summary>
        public static void UpdateObstaclesStates(bool enabled)
        {
            ComponentUtil.SetState(NavMeshObstacles, enabled);
        }
        /// <summary>
        /// Appends to a list that ResetState has emptied; a List of a concrete holder type is
        /// accepted here through IReadOnlyCollection covariance, and zero holders switch to
        /// DataHolderUtil.GetAll&lt;T&gt;(true).
        /// </summary>
        private static void InitFromHolders<T>(IReadOnlyCollection<DataHolder<T>> holders, List<T> data) where T : new()
        {
            data.AddRange(holders.Count > 0 ? DataHolderUtil.GetAllFrom(holders) : DataHolderUtil.GetAll<T>(true));
        }
        private static void ResetState()
        {
            // Detaching before InitHandlers attaches again keeps a repeated Init from running each
            // handler twice per event.
            LocalModel.OnSpecialObjectLocalIdsChanged -= UpdateSpecialObjectsStates;
            SharedModel.DataEvents.RemoveHandler<SpecialObjectsData>(SpecialObjectsHandler);
            // This must run before WorldPartsGroups is cleared, because that list is the only
            // record of which containers received the handler.
            foreach (WorldPartsGroupData data in WorldPartsGroups)
            {
                data._conditions.OnStateChanged -= UpdateWorldPartsStates;
            }
            SpecialObjects.Clear();
            WorldParts.Clear();
            WorldPartsGroups.Clear();
            NavMeshObstacles.Clear();
            ActiveWorldPartsIds.Clear();
        }
        private static void InitHandlers()
        {
            LocalModel.OnSpecialObjectLocalIdsChanged += UpdateSpecialObjectsStates;
            SharedModel.DataEvents.AddHandler<SpecialObjectsData>(SpecialObjectsHandler);
            foreach (WorldPartsGroupData data in WorldPartsGroups)
            {
                data._conditions.OnStateChanged += UpdateWorldPartsStates;
            }
        }
        private static void InitNavMeshObstacles()
        {
            // includeInactive: true also finds obstacles on inactive objects, so
            // UpdateObstaclesStates can switch those too.
            NavMeshObstacle[] obstacles = FindObjectsOfType<NavMeshObstacle>(includeInactive: true);
            CollectionsUtil.ReplaceWith(NavMeshObstacles, obstacles);
        }
        private static void RequestWorldData()
        {
            // Each shared record gets one request that repeats until it succeeds, plus a permanent
            // periodic request: Every5Th for special objects and Every11Th for weather.
            CommunicationSystem.RequestSharedUntilSuccess<SpecialObjectsData>(SpecialObjectsData.Id, 5f);
            CommunicationSystem.RequestSharedUntilSuccess<WeatherData>(WeatherData.Id, 5f);
            CommunicationSystem.RequestSharedPermanently<SpecialObjectsData>(SpecialObjectsData.Id, RequestInterval.Every5Th);
            CommunicationSystem.RequestSharedPermanently<WeatherData>(WeatherData.Id, RequestInterval.Every11Th);
        }
        private static void UpdateSpecialObjectsStates()
        {
            foreach (SpecialObjectData data in SpecialObjects)
            {
                EnsureState(data);
            }
        }
        /// <summary>
        /// Presence is tested with Array.IndexOf, where -1 means absent. Example: with ActiveIds
        /// [2, 7] and local ids [1], an object with server id 2 and local id 3 is shown under
        /// Server and Any and hidden under Local and Both; a mode outside the four named values
        /// always hides it.
        /// </summary>
        private static void EnsureState(SpecialObjectData data)
        {
            bool serverIdActive = Array.IndexOf(SpecialObjectServerIds, data._specialObjectServerId) >= 0;
            bool localIdActive = Array.IndexOf(SpecialObjectLocalIds, data._specialObjectLocalId) >= 0;
            bool state = data._activationMode switch
            {
                SpecialObjectData.ActivationMode.Server => serverIdActive,
                SpecialObjectData.ActivationMode.Local => localIdActive,
                SpecialObjectData.ActivationMode.Any => serverIdActive || localIdActive,
                SpecialObjectData.ActivationMode.Both => serverIdActive && localIdActive,
                _ => false
            };
            GameObjectUtil.EnsureState(data._gameObject, state);
        }
        /// <summary>
        /// The active id list is rebuilt first, so every part is judged against one snapshot; a
        /// part whose id is in no respected group is hidden.
        /// </summary>
        private static void UpdateWorldPartsStates()
        {
            UpdateActiveWorldPartsIds();
            foreach (WorldPartData data in WorldParts)
            {
                bool state = ActiveWorldPartsIds.Contains(data._worldPartId);
                GameObjectUtil.EnsureState(data._gameObject, state);
            }
        }
        /// <summary>
        /// Example: a respected group with ids [1, 2] and an unrespected group with [3] give [1,
        /// 2]; an id listed by two respected groups appears twice, which Contains handles the same
        /// way.
        /// </summary>
        private static void UpdateActiveWorldPartsIds()
        {
            ActiveWorldPartsIds.Clear();
            ActiveWorldPartsIds.AddRange(WorldPartsGroups.Where(GroupRespected).SelectMany(GroupWorldParts));
        }
        /// <summary>
        /// The delivered record is ignored; EnsureState reads the current one from SharedModel
        /// instead.
        /// </summary>
        private static void SpecialObjectsHandler(SpecialObjectsData _)
        {
            UpdateSpecialObjectsStates();
        }
    }
}
