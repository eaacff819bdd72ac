/*
 * Lets an admin edit the shader property overrides of one material. Show loads the material's
 * serialized data and builds lookup tables of property names and types from the used material's
 * shader. It then spawns one pooled PropertyItem for each overridden index. The header pairs a
 * type dropdown with a property dropdown that lists only free indices of that type, and shows the
 * original material's value for the chosen property, with a file saver when that value is a
 * texture. Adding, changing or removing an item runs ProcessChanges, which rebuilds the header,
 * rewrites the data's arrays from the items through static buffers, and refreshes the override
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Modules.TextureRecording;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.NativeLib.Runtime.Components;
using PrinoNo.RenderingLib.Runtime.Model.Utils;
using PrinoNo.UILib.Runtime.Model.Utils;
using CollectionsUtil = PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased.CollectionsUtil;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public sealed class SelectedOverrideSubview : BasePopupSubview
    {
        /// <summary>
        /// Returns -1 when the property dropdown's value has no entry in
        /// _propertyIndicesInDropdown, for example when no free property of the chosen type exists.
        /// </summary>
        private int AddedPropertyIndex => GetAddedPropertyIndex();

        /// <summary>
        /// The dropdown's option position is cast straight to the enum, so this relies on each
        /// option's position matching its ShaderPropertyType value.
        /// </summary>
        private ShaderPropertyType AddedPropertyType => (ShaderPropertyType)_dropdownType.value;

        [SerializeField]
        private Button _buttonAdd;

        [SerializeField]
        private Transform _container;

        [SerializeField]
        private TMP_Dropdown _dropdownProperty;

        [SerializeField]
        private TMP_Dropdown _dropdownType;

        [SerializeField]
        private NativeFileSaver _fileSaver;

        [SerializeField]
        private PropertyItem _itemPrefab;

        [SerializeField]
        private PreviewMaterialItem _previewOriginal;

        [SerializeField]
        private PreviewMaterialItem _previewOverride;

        [SerializeField]
        private RawImage _rawImageValue;

        [SerializeField]
        private TMP_Text _text;

        [SerializeField]
        private TMP_Text _textValue;

        /// <summary>
        /// Static scratch buffers shared by every instance. UpdateData clears and refills them on
        /// each call and then copies them into arrays, so nothing in them is used between calls.
        /// </summary>
        private static readonly List<int> IndicesColor = new List<int>();

        private static readonly List<int> IndicesFloat = new List<int>();

        private static readonly List<int> IndicesInt = new List<int>();

        private static readonly List<int> IndicesTexture = new List<int>();

        private static readonly List<int> IndicesVector = new List<int>();

        /// <summary>
        /// Holds four bytes per color (r, g, b, a), in the same order as IndicesColor.
        /// </summary>
        private static readonly List<byte> ValuesColor = new List<byte>();

        private static readonly List<float> ValuesFloat = new List<float>();

        private static readonly List<int> ValuesInt = new List<int>();

        /// <summary>
        /// Holds one short per texture property; the offset and scale lists below hold two floats
        /// (x, y) per texture, all in IndicesTexture order.
        /// </summary>
        private static readonly List<short> ValuesTextureIndices = new List<short>();

        private static readonly List<float> ValuesTextureOffset = new List<float>();

        private static readonly List<float> ValuesTextureScale = new List<float>();

        /// <summary>
        /// Holds four floats per vector (x, y, z, w), in IndicesVector order.
        /// </summary>
        private static readonly List<float> ValuesVector = new List<float>();

        /// <summary>
        /// Shader property indices that have no item yet. UpdateValues resets it to every index,
        /// and AddItem removes from it, so each property gets at most one item.
        /// </summary>
        private readonly List<int> _freePropertyIndices = new List<int>();

        private readonly List<PropertyItem> _items = new List<PropertyItem>();

        /// <summary>
        /// Indexed by shader property index, so entry i is the option for property i.
        /// _typesAllProperties is laid out the same way.
        /// </summary>
        private readonly List<TMP_Dropdown.OptionData> _optionsAllProperties = new List<TMP_Dropdown.OptionData>();

        private readonly List<TMP_Dropdown.OptionData> _optionsProperty = new List<TMP_Dropdown.OptionData>();

        /// <summary>
        /// Maps each option position in the property dropdown to its shader property index. It is
        /// rebuilt together with _optionsProperty.
        /// </summary>
        private readonly List<int> _propertyIndicesInDropdown = new List<int>();

        private readonly List<ShaderPropertyType> _typesAllProperties = new List<ShaderPropertyType>();

        private MaterialSerializedData _data;

        private Material _materialOriginal;

        private Material _materialUsed;

        private Shader _shader;

        /// <summary>
        /// The order of these steps matters. _shader must be set before UpdateValues reads it,
        /// UpdateValues must refill the free list before UpdateItems claims indices from it, and
        /// UpdateHeader comes last because it filters those free indices.
        /// </summary>
        public void Show(MaterialSerializedData data)
        {
            Show();
            _data = data;
            // The original material is only read for the header's displayed values. The used
            // material's shader defines the property list and is what the items edit.
            _materialOriginal = MaterialOverridesModule.GetOriginalMaterial(_data.Id, false);
            _materialUsed = MaterialOverridesModule.GetUsedMaterial(_data.Id);
            _previewOriginal.Set(_data.Id);
            _previewOverride.Set(_data.Id);
            _shader = _materialUsed.shader;
            _text.text = StringUtil.SimplifyName(_materialOriginal.name, true);
            UpdateValues();
            UpdateItems();
            UpdateHeader();
        }

        protected override void Awake()
        {
            base.Awake();
            // The prefab is only the template for pooled copies, so it is kept inactive.
            _itemPrefab.gameObject.SetActive(false);
            DropdownsUtil.InitWith(_dropdownType, ShaderPropertyType.Texture);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
            // Drops the texture reference so the image holds no stale texture while the popup is
            // hidden.
            ResetRawImages();
        }

        private void UpdateValues()
        {
            // Example: a shader with 5 properties gives indices 0 to 4, all free, with 5 options
            // and 5 types stored at matching positions.
            var count = _shader.GetPropertyCount();
            var allIndices = Enumerable.Range(0, count).ToList();
            var allOptions = allIndices.Select(GetPropertyOption);
            var allTypes = allIndices.Select(_shader.GetPropertyType);
            _freePropertyIndices.Clear();
            _freePropertyIndices.AddRange(allIndices);
            _optionsAllProperties.Clear();
            _optionsAllProperties.AddRange(allOptions);
            _typesAllProperties.Clear();
            _typesAllProperties.AddRange(allTypes);
        }

        private TMP_Dropdown.OptionData GetPropertyOption(int propertyIndex)
        {
            var name = _shader.GetPropertyName(propertyIndex);
            return UIUtil.GetDropdownOption(name);
        }

        private void UpdateItems()
        {
            // Items are added in this order, so textures appear first and vectors last. An index
            // that is already taken or repeated in the data is skipped by AddItem.
            ReleaseItems();
            AddItems(_data.IndicesTexture);
            AddItems(_data.IndicesColor);
            AddItems(_data.IndicesFloat);
            AddItems(_data.IndicesInt);
            AddItems(_data.IndicesVector);
        }

        private void ReleaseItems()
        {
            PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _container);
        }

        private void AddItems(IEnumerable<int> indices)
        {
            foreach (var propertyIndex in indices)
            {
                AddItem(propertyIndex);
            }
        }

        private void AddItem(int propertyIndex)
        {
            // Indices that are already in use, or that are not in the shader's range, are ignored
            // silently.
            if (!_freePropertyIndices.Contains(propertyIndex)) return;
            var item = PoolPrefabs.Get(_itemPrefab, _container, true);
            item.Set(propertyIndex, _materialUsed, ChangedHandler, RemoveHandler);
            _freePropertyIndices.Remove(propertyIndex);
            _items.Add(item);
        }

        private void RemoveItem(PropertyItem item)
        {
            // The index goes back to the free list, so it shows up again in the property dropdown
            // on the next header update.
            _freePropertyIndices.Add(item.PropertyIndex);
            _items.Remove(item);
            PoolPrefabs.Release(item, _itemPrefab, _container);
        }

        private void UpdateHeader()
        {
            UpdatePropertyDropdown();
            UpdateHeaderOriginal();
        }

        private void UpdatePropertyDropdown()
        {
            // The old option position is reapplied without raising onValueChanged. After the
            // options are rebuilt, that position may point at a different property, or at none.
            var propertyIndex = _dropdownProperty.value;
            var propertyType = AddedPropertyType;
            // Example: free indices {0, 3, 4} where 3 and 4 are Float and Float is selected. The
            // dropdown then lists 3 and 4, and position 1 maps to 4. Range properties are listed
            // only when Range is the selected type.
            var freeIndicesWithSameType = _freePropertyIndices.Where(i => _typesAllProperties[i] == propertyType).ToList();
            var optionsWithSameType = freeIndicesWithSameType.Select(i => _optionsAllProperties[i]);
            _propertyIndicesInDropdown.Clear();
            _propertyIndicesInDropdown.AddRange(freeIndicesWithSameType);
            _optionsProperty.Clear();
            _optionsProperty.AddRange(optionsWithSameType);
            _dropdownProperty.ClearOptions();
            _dropdownProperty.AddOptions(_optionsProperty);
            _dropdownProperty.SetValueWithoutNotify(propertyIndex);
        }

        private void UpdateHeaderOriginal()
        {
            var propertyIndex = AddedPropertyIndex;
            var propertyType = AddedPropertyType;
            var isColor = propertyType == ShaderPropertyType.Color;
            var isTexture = propertyType == ShaderPropertyType.Texture;
            // Cleared first so nothing stale stays visible when no property is selected.
            _rawImageValue.enabled = false;
            _textValue.text = string.Empty;
            if (propertyIndex >= 0)
            {
                var id = _shader.GetId(propertyIndex);
                // The image is shown only for colors and textures. A texture gets a white tint so
                // it is not recolored, and a color gets no texture so it shows as a flat fill.
                _rawImageValue.enabled = isColor || isTexture;
                _rawImageValue.color = isColor ? _materialOriginal.GetColor(id) : Color.white;
                _rawImageValue.texture = isTexture ? _materialOriginal.GetTexture(id) : null;
                // Floats and ints use the invariant culture, so the decimal separator is always a
                // point. Vectors use the default ToString of Vector4.
                _textValue.text = propertyType switch
                {
                    ShaderPropertyType.Vector => _materialOriginal.GetVector(id).ToString(),
                    ShaderPropertyType.Float => _materialOriginal.GetFloat(id).ToString(NumberFormatInfo.InvariantInfo),
                    ShaderPropertyType.Range => _materialOriginal.GetFloat(id).ToString(NumberFormatInfo.InvariantInfo),
                    ShaderPropertyType.Int => _materialOriginal.GetInt(id).ToString(NumberFormatInfo.InvariantInfo),
                    _ => string.Empty,
                };
            }

            UpdateFileSaver();
        }

        private void UpdateFileSaver()
        {
            // The saver is shown only while the header displays a texture. That texture is
            // recorded and handed to the saver first.
            var saveable = _rawImageValue.texture != null;
            if (saveable)
            {
                TextureRecordingModule.Record(_rawImageValue.texture);
                MediaFileUtil.PrepareSaver(_fileSaver, TextureRecordingModule.Recorded);
            }

            _fileSaver.gameObject.SetActive(saveable);
        }

        private void ResetRawImages()
        {
            _rawImageValue.texture = null;
        }

        private void AddHandlers()
        {
            _buttonAdd.onClick.AddListener(AddHandler);
            _dropdownProperty.onValueChanged.AddListener(PropertyHandler);
            _dropdownType.onValueChanged.AddListener(TypeHandler);
            // Every subscription made here is undone in RemoveHandlers, which OnDisable calls.
            _fileSaver.OnResult += SaverResultHandler;
        }

        private void RemoveHandlers()
        {
            _buttonAdd.onClick.RemoveListener(AddHandler);
            _dropdownProperty.onValueChanged.RemoveListener(PropertyHandler);
            _dropdownType.onValueChanged.RemoveListener(TypeHandler);
            _fileSaver.OnResult -= SaverResultHandler;
        }

        private void AddHandler()
        {
            var propertyIndex = AddedPropertyIndex;
            // Nothing is added when there is no free property of the selected type.
            if (propertyIndex >= 0)
            {
                AddItem(propertyIndex);
                ProcessChanges();
            }
        }

        private void PropertyHandler(int _)
        {
            UpdateHeaderOriginal();
        }

        private void TypeHandler(int _)
        {
            // Changing the type rebuilds the property list first, then the displayed original
            // value.
            UpdateHeader();
        }

        private void ChangedHandler(PropertyItem _)
        {
            ProcessChanges();
        }

        private void RemoveHandler(PropertyItem item)
        {
            RemoveItem(item);
            ProcessChanges();
        }

        private void SaverResultHandler(bool result)
        {
            // Only a successful save shows a message. Hide is passed as the message's callback, so
            // this popup closes from there.
            if (result) Message.Show(LocalizationId.SlfPhotoSaved, "cmn.Cool", Hide);
        }

        private void ProcessChanges()
        {
            // The header is updated first so the dropdown reflects the free indices after adding
            // or removing an item. The data is then rewritten from all items, and only then
            // previewed.
            UpdateHeader();
            UpdateData(_items, _data);
            MaterialOverridesModule.PreviewMaterialOverride(_data);
            _previewOverride.UpdateView();
        }

        private int GetAddedPropertyIndex()
        {
            return CollectionsUtil.GetOrDefault(_propertyIndicesInDropdown, _dropdownProperty.value, -1);
        }

        /// <summary>
        /// The whole override set is rebuilt from the current items each time, not patched, so the
        /// data always matches the items.
        /// </summary>
        private static void UpdateData(List<PropertyItem> items, MaterialSerializedData data)
        {
            ResetBuffers();
            FillBuffers(items);
            CopyBuffersTo(data);
        }

        private static void ResetBuffers()
        {
            IndicesColor.Clear();
            IndicesFloat.Clear();
            IndicesInt.Clear();
            IndicesTexture.Clear();
            IndicesVector.Clear();
            ValuesColor.Clear();
            ValuesFloat.Clear();
            ValuesInt.Clear();
            ValuesTextureIndices.Clear();
            ValuesTextureOffset.Clear();
            ValuesTextureScale.Clear();
            ValuesVector.Clear();
        }

        private static void FillBuffers(List<PropertyItem> items)
        {
            items.ForEach(FillBuffers);
        }

        /// <summary>
        /// Each type appends its index to one list and its values at a fixed stride, so the nth
        /// index's values start at n times the stride. Example: two colors give IndicesColor length
        /// 2 and ValuesColor length 8, with the second color at positions 4 to 7.
        /// </summary>
        private static void FillBuffers(PropertyItem item)
        {
            switch (item.PropertyType)
            {
                case ShaderPropertyType.Color:
                    var color32 = item.GetColor();
                    IndicesColor.Add(item.PropertyIndex);
                    ValuesColor.Add(color32.r);
                    ValuesColor.Add(color32.g);
                    ValuesColor.Add(color32.b);
                    ValuesColor.Add(color32.a);
                    break;
                case ShaderPropertyType.Vector:
                    var vector4 = item.GetVector4();
                    IndicesVector.Add(item.PropertyIndex);
                    ValuesVector.Add(vector4.x);
                    ValuesVector.Add(vector4.y);
                    ValuesVector.Add(vector4.z);
                    ValuesVector.Add(vector4.w);
                    break;
                case ShaderPropertyType.Float:
                // Range properties are stored in the float buffers, next to Float.
                case ShaderPropertyType.Range:
                    IndicesFloat.Add(item.PropertyIndex);
                    ValuesFloat.Add(item.GetFloat());
                    break;
                case ShaderPropertyType.Texture:
                    var textureIndex = item.GetTextureIndex();
                    var textureOffset = item.GetTextureOffset();
                    var textureScale = item.GetTextureScale();
                    IndicesTexture.Add(item.PropertyIndex);
                    ValuesTextureIndices.Add(textureIndex);
                    ValuesTextureOffset.Add(textureOffset.x);
                    ValuesTextureOffset.Add(textureOffset.y);
                    ValuesTextureScale.Add(textureScale.x);
                    ValuesTextureScale.Add(textureScale.y);
                    break;
                // Int and any other type not handled above are stored as a single int.
                default:
                    IndicesInt.Add(item.PropertyIndex);
                    ValuesInt.Add(item.GetInt());
                    break;
            }
        }

        private static void CopyBuffersTo(MaterialSerializedData data)
        {
            data.IndicesColor = IndicesColor.ToArray();
            data.IndicesFloat = IndicesFloat.ToArray();
            data.IndicesInt = IndicesInt.ToArray();
            data.IndicesTexture = IndicesTexture.ToArray();
            data.IndicesVector = IndicesVector.ToArray();
            // An empty color list is replaced by SerializedData.DummyByteArray, while every other
            // empty list becomes an empty array.
            data.ValuesColor = ValuesColor.Count > 0 ? ValuesColor.ToArray() : SerializedData.DummyByteArray;
            data.ValuesFloat = ValuesFloat.ToArray();
            data.ValuesInt = ValuesInt.ToArray();
            data.ValuesTextureIndices = ValuesTextureIndices.ToArray();
            data.ValuesTextureOffset = ValuesTextureOffset.ToArray();
            data.ValuesTextureScale = ValuesTextureScale.ToArray();
            data.ValuesVector = ValuesVector.ToArray();
        }
    }
}
