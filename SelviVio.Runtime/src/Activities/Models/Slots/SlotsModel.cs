/*
 * Static registry keyed by slots id that holds two things: the prefabs to show in those slots and
 * a count of how many slot holders are registered. AddItems and RemoveItems change the prefab
 * lists and raise OnItemAdded or OnItemRemoved once for each prefab actually added or removed.
 * RegisterSlots and UnregisterSlots change the count, and AreSlotsAvailable reads it. All callers
 * share this state for the life of the app domain.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Models.Slots.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Models.Slots
{
    public static class SlotsModel
    {
        /// <summary>
        /// AddItems skips any prefab already listed for its id, so the add path never puts a second
        /// copy into a list.
        /// </summary>
        private static readonly Dictionary<int, List<GameObject>> PrefabsBySlotsId = new();
        /// <summary>
        /// An id that is absent reads through GetOrDefault and is stored only on its first Register
        /// or Unregister call.
        /// </summary>
        private static readonly Dictionary<int, int> NumSlotsById = new();

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when
        /// nothing is subscribed.
        /// </summary>
        public static event Action<int, GameObject> OnItemAdded = (_, _) => { };
        public static event Action<int, GameObject> OnItemRemoved = (_, _) => { };
        public static event Action OnAvailableSlotsChanged = () => { };

        /// <summary>
        /// Returns the list that AddOrRemoveItemIfNeed edits in place, so subscribers and callers
        /// see the same instance.
        /// </summary>
        public static List<GameObject> GetItemsPrefabs(int slotsId)
        {
            return CollectionsUtil.GetOrAddNew(slotsId, PrefabsBySlotsId);
        }

        public static void AddItems(List<SlotsData> items)
        {
            items.ForEach(AddItemIfNeed);
        }

        public static void RemoveItems(List<SlotsData> items)
        {
            items.ForEach(RemoveItemIfNeed);
        }

        public static void RegisterSlots(int slotsId)
        {
            var num = GetNumSlots(slotsId);
            ChangeNumSlotsAndDispatchIfNeed(slotsId, num + 1);
        }

        public static void UnregisterSlots(int slotsId)
        {
            var num = GetNumSlots(slotsId);
            // No lower bound is kept: unregistering at count 0 stores -1, and two registrations
            // are then needed before AreSlotsAvailable turns true.
            ChangeNumSlotsAndDispatchIfNeed(slotsId, num - 1);
        }

        public static bool AreSlotsAvailable(int slotsId)
        {
            return GetNumSlots(slotsId) > 0;
        }

        private static int GetNumSlots(int slotsId)
        {
            return CollectionsUtil.GetOrDefault(slotsId, (IReadOnlyDictionary<int, int>)NumSlotsById);
        }

        private static void ChangeNumSlotsAndDispatchIfNeed(int slotsId, int num)
        {
            NumSlotsById[slotsId] = num;

            // The event fires when the new count is 0 or 1. Going 0→1 fires, 1→2 does not, 2→1
            // fires even though slots stay available, and 1→0 fires.
            if (num is 0 or 1)
            {
                OnAvailableSlotsChanged();
            }
        }

        private static void AddItemIfNeed(SlotsData item)
        {
            AddOrRemoveItemIfNeed(item, false, OnItemAdded, (list, i) => { list.Add(i); });
        }

        private static void RemoveItemIfNeed(SlotsData item)
        {
            AddOrRemoveItemIfNeed(item, true, OnItemRemoved, (list, i) => { list.Remove(i); });
        }

        private static void AddOrRemoveItemIfNeed(SlotsData item,
                                                  bool toRemove,
                                                  Action<int, GameObject> dispatchAction,
                                                  Action<List<GameObject>, GameObject> listAction)
        {
            var slotsId = item._slotsId;
            var prefabs = item._prefabs;

            var slotsPrefabs = GetItemsPrefabs(item._slotsId);

            prefabs.ForEach(prefab =>
            {
                // toRemove flips the test: an add goes ahead only when the prefab is absent, a
                // remove only when it is present. For adds, the Remove on the next line does
                // nothing.
                if (slotsPrefabs.Contains(prefab) == toRemove)
                {
                    slotsPrefabs.Remove(prefab);
                    listAction(slotsPrefabs, prefab);
                    dispatchAction(slotsId, prefab);
                }
            });
        }
    }
}
