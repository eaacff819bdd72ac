/*
 * Lets an admin pick the materials used by one mesh of a world part. Choosing a world part
 * rebuilds a map from simplified mesh names to scene material ids over every renderer of that
 * part, and loads the map's keys into the mesh dropdown. Choosing a mesh loads that name's ids
 * into the selection, lists their used-material names as pooled labels and shows Add only when the
 * selection is not empty. Add raises OnAdded with the selection. Disabling clears both the
 * selection and the map.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using SelviVio.Runtime.App.Modules.World;
using SelviVio.Runtime.App.Modules.World.Model.DataHolders;
using SelviVio.Runtime.App.Modules.World.Model.EnumAttributes;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public class PickMaterialsSubview : BaseSubview
    {
        [SerializeField] private Button _buttonAdd;
        [SerializeField] private Transform _containerNames;
        [SerializeField] private DropdownInputHelper _dropdownInputMesh;
        [SerializeField] private TMP_Dropdown _dropdownWorldPart;
        [SerializeField] private TMP_Text _textNamePrefab;
        private readonly List<string> _selectedIds = new();
        /// <summary>
        /// Keyed by simplified mesh name, or by GameObject name when there is no mesh; several
        /// renderers with the same simplified name share one entry.
        /// </summary>
        private readonly Dictionary<string, List<string>> _selectedMap = new();
        private readonly List<TMP_Text> _textNames = new();

        public event Action<IReadOnlyList<string>> OnAdded = _ => { };

        private void OnEnable()
        {
            // The world-part options, the map and the mesh selection are all rebuilt before the
            // handlers are attached.
            DropdownsUtil.InitWith<WorldPartEnumAttribute>(_dropdownWorldPart);
            ProcessWorldPart();
            ProcessMesh();
            AddHandlers();
        }

        private void OnDisable()
        {
            _selectedIds.Clear();
            _selectedMap.Clear();
            RemoveHandlers();
        }

        private void Start() => _textNamePrefab.gameObject.SetActive(false);

        private void AddHandlers()
        {
            _buttonAdd.onClick.AddListener(ButtonAddHandler);
            _dropdownWorldPart.onValueChanged.AddListener(DropdownLoaderHandler);
            _dropdownInputMesh.OnValueChanged += ProcessMesh;
        }

        private void RemoveHandlers()
        {
            _buttonAdd.onClick.RemoveListener(ButtonAddHandler);
            _dropdownWorldPart.onValueChanged.RemoveListener(DropdownLoaderHandler);
            _dropdownInputMesh.OnValueChanged -= ProcessMesh;
        }

        private void ProcessWorldPart()
        {
            var parts = WorldModule.GetWorldParts(_dropdownWorldPart.value);
            UpdateSelectedMap(_selectedMap, parts);
            _dropdownInputMesh.ChangeOptions(_selectedMap.Keys, true);
        }

        private static void UpdateSelectedMap(
            Dictionary<string, List<string>> map,
            IEnumerable<WorldPartData> parts
        )
        {
            // Cleared first so meshes from the previously chosen world part do not remain.
            map.Clear();

            foreach (var part in parts)
            {
                // true includes inactive children, so hidden renderers are mapped too.
                var renderers = part._gameObject.GetComponentsInChildren<Renderer>(true);

                foreach (var renderer in renderers)
                {
                    var meshFilter = renderer.GetComponent<MeshFilter>();
                    var sharedMesh = meshFilter != null ? meshFilter.sharedMesh : null;

                    // Renderers without a MeshFilter or mesh, such as a SkinnedMeshRenderer, fall
                    // back to the GameObject name.
                    var name = StringUtil.SimplifyName(sharedMesh != null
                        ? sharedMesh.name
                        : renderer.gameObject.name
                    );

                    var sharedMaterials = renderer.sharedMaterials;
                    // The entry is created before any material is checked, so a mesh whose
                    // materials have no scene id is still listed, with an empty id list; choosing
                    // it hides Add.
                    var ids = CollectionsUtil.GetOrAddNew(name, map);

                    foreach (var material in sharedMaterials)
                    {
                        // Skips empty material slots and destroyed materials.
                        if (!material) continue;
                        // Only materials that have a scene material id can be picked.
                        if (!MaterialOverridesModule.TryGetSceneMaterialId(material, out var id)) continue;
                        ids.EnsureAdded(id);
                    }
                }
            }
        }

        private void ProcessMesh()
        {
            var name = _dropdownInputMesh.ValueText;
            _selectedIds.Clear();
            // A name that is not in the map leaves the selection empty.
            if (_selectedMap.TryGetValue(name, out var ids)) _selectedIds.ReplaceWith(ids);
            _buttonAdd.gameObject.SetActive(_selectedIds.Count > 0);
            UpdateTextNames();
        }

        private void UpdateTextNames()
        {
            // Returns the previous labels to the pool before one label is created per selected id.
            PoolPrefabs.ReleaseAndClear(_textNames, _textNamePrefab, _containerNames);

            foreach (var id in _selectedIds)
            {
                var name = StringUtil.SimplifyName(MaterialOverridesModule.GetUsedMaterial(id).name);
                var text = PoolPrefabs.Get(_textNamePrefab, _containerNames, true);
                text.text = name;
                _textNames.Add(text);
            }
        }

        /// <summary>
        /// Raises OnAdded through ActionsUtil with the current selection.
        /// </summary>
        private void ButtonAddHandler() => ActionsUtil.SafeInvoke(OnAdded, _selectedIds);

        /// <summary>
        /// The index is ignored; ProcessWorldPart reads the dropdown value itself.
        /// </summary>
        private void DropdownLoaderHandler(int value) => ProcessWorldPart();
    }
}
