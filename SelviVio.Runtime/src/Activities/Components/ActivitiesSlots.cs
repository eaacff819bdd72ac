/*
 * Keeps one instantiated child per prefab that SlotsModel lists for the configured slot id. On
 * enable it registers the id, subscribes to the model's shared add and remove events and
 * reconciles existing instances with the model's current list. The handlers then add or remove
 * single prefabs, keeping _prefabs and _itemByPrefab in step. Disabling unregisters and
 * unsubscribes but leaves instances in place, so the next enable only reconciles the difference.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Models.Slots;
using SelviVio.Runtime.Activities.Models.Slots.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Components
{
    public class ActivitiesSlots : AutoSetOnValidateMonoBehaviour, IWithEnumAttributes
    {
        /// <summary>
        /// Prefabs that currently have an instance; AddPrefab and RemovePrefab keep it holding the
        /// same keys as _itemByPrefab.
        /// </summary>
        readonly List<GameObject> _prefabs = new();
        readonly Dictionary<GameObject, GameObject> _itemByPrefab = new();

        [SerializeField]
        bool _overrideSiblingIndex;

        [SerializeField]
        int _siblingIndex;

        [ActivitiesSlotsEnum]
        [SerializeField]
        int _slotsId;

        [SerializeField]
        [AutoSet]
        Transform _transformContainer;

        /// <summary>
        /// Falls back to this object's own transform when no container is assigned or it has been
        /// destroyed.
        /// </summary>
        Transform TransformContainer => _transformContainer
            ? _transformContainer
            : transform;

        void OnEnable()
        {
            SlotsModel.RegisterSlots(_slotsId);
            AddHandlers();
            RecreateItems();
        }

        void OnDisable()
        {
            SlotsModel.UnregisterSlots(_slotsId);
            RemoveHandlers();
        }

        void RecreateItems()
        {
            List<GameObject> newPrefabs = SlotsModel.GetItemsPrefabs(_slotsId);
            // Example: instances for {A, B} and model list {B, C} remove A, add C and keep B's
            // existing instance. ToList fixes each difference before RemovePrefab or AddPrefab
            // edit _prefabs, since Except is evaluated lazily.
            List<GameObject> toAdd = newPrefabs.Except(_prefabs).ToList();
            _prefabs.Except(newPrefabs).ToList().ForEach(RemovePrefab);
            toAdd.ForEach(AddPrefab);
        }

        void AddHandlers()
        {
            SlotsModel.OnItemAdded += ItemAddedHandler;
            SlotsModel.OnItemRemoved += ItemRemovedHandler;
        }

        void RemoveHandlers()
        {
            SlotsModel.OnItemAdded -= ItemAddedHandler;
            SlotsModel.OnItemRemoved -= ItemRemovedHandler;
        }

        /// <summary>
        /// The model's events are shared by all slot ids, so only the configured id is handled.
        /// </summary>
        void ItemAddedHandler(int slotsId, GameObject prefab)
        {
            if (_slotsId == slotsId)
                AddPrefab(prefab);
        }

        void ItemRemovedHandler(int slotsId, GameObject prefab)
        {
            if (_slotsId == slotsId)
                RemovePrefab(prefab);
        }

        void AddPrefab(GameObject prefab)
        {
            // A prefab already present is ignored, so a repeated event or duplicate entry does not
            // create a second instance.
            if (_itemByPrefab.ContainsKey(prefab))
                return;
            GameObject item = Instantiate(prefab, TransformContainer);
            _itemByPrefab[prefab] = item;
            _prefabs.Add(prefab);
            if (_overrideSiblingIndex)
                item.transform.SetSiblingIndex(_siblingIndex);
        }

        void RemovePrefab(GameObject prefab)
        {
            if (!_itemByPrefab.TryGetValue(prefab, out GameObject item))
                return;
            _itemByPrefab.Remove(prefab);
            _prefabs.Remove(prefab);
            Destroy(item);
        }
    }
}
