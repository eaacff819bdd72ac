/*
 * Edits one shader property of an override material. Set reads the property's name id, name and
 * type from the material's shader, shows only the fields and widgets that type needs, loads the
 * current value from the material into the fields and refreshes the swatch. Editing a field or
 * choosing a texture refreshes the swatch and passes the item to onChanged, whose handler reads
 * values back through the typed getters; Remove passes the item to onRemove. Texture choices are
 * indices into the shared data's texture URL list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.UILib.Runtime.Model.Utils;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public class PropertyItem : MonoBehaviour
    {
        [SerializeField] private Button _buttonRemove;
        [SerializeField] private TMP_Dropdown _dropdownTexture;
        /// <summary>
        /// Color uses r, g, b, a; a vector uses x, y, z, w; a texture uses scale x, y then offset
        /// x, y; scalar types use only the first field.
        /// </summary>
        [SerializeField] private TMP_InputField[] _inputFields = new TMP_InputField[4];
        [SerializeField] private RawImage _rawImage;
        [SerializeField] private TMP_Text _text;
        private static readonly List<TMP_Dropdown.OptionData> Options = new();
        /// <summary>
        /// Entry k holds the URL index shown as dropdown option k; for URLs a, empty, c this is 0
        /// then 2.
        /// </summary>
        private static readonly List<int> ValuesInDropdown = new();
        private Material _materialOverride;
        /// <summary>
        /// True once the material's texture was found among the URLs or the user picked an option;
        /// while false, GetTextureIndex returns -1.
        /// </summary>
        private bool _textureSelected;
        private Action<PropertyItem> _onChanged;
        private Action<PropertyItem> _onRemove;
        private int _propertyId;
        private Shader _shader;
        public int PropertyIndex { get; private set; }
        public ShaderPropertyType PropertyType { get; private set; }
        private static MaterialOverridesData Data => SharedModel.GetOrInitServer<MaterialOverridesData>(DataIds.MaterialOverrides);
        private bool IsColor => PropertyType == ShaderPropertyType.Color;
        private bool IsTexture => PropertyType == ShaderPropertyType.Texture;

        public void Set(int propertyIndex, Material materialOverride, Action<PropertyItem> onChanged,
            Action<PropertyItem> onRemove)
        {
            _materialOverride = materialOverride;
            _onChanged = onChanged;
            _onRemove = onRemove;

            _shader = _materialOverride.shader;
            // Material getters take the name id, while the index is kept for name and type lookups
            // on the shader.
            _propertyId = _shader.GetPropertyNameId(propertyIndex);
            PropertyIndex = propertyIndex;
            PropertyType = _shader.GetPropertyType(propertyIndex);

            _text.text = _shader.GetPropertyName(propertyIndex);
            UpdateStates();
            UpdateDropdown();
            UpdateInputFields();
            UpdateRawImage();
        }

        public Color32 GetColor()
        {
            var value = new Color32();
            for (var i = 0; i < _inputFields.Length; i++)
                value[i] = byte.TryParse(_inputFields[i].text, out var temp) ? temp : (byte)255;
            return value;
        }

        public float GetFloat() => GetFloat(0);
        /// <summary>
        /// The cast truncates toward zero: "2.9" gives 2 and "-2.9" gives -2.
        /// </summary>
        public int GetInt() => (int)GetFloat(0);

        public short GetTextureIndex()
            => _textureSelected ? (short)ValuesInDropdown.GetOrDefault(_dropdownTexture.value) : (short)-1;

        /// <summary>
        /// Offset reads fields 2 and 3 and scale reads fields 0 and 1, matching the order
        /// UpdateInputFields writes.
        /// </summary>
        public Vector2 GetTextureOffset() => GetVector2(2);
        public Vector2 GetTextureScale() => GetVector2(0);

        public Vector4 GetVector4()
        {
            var value = new Vector4();
            for (var i = 0; i < _inputFields.Length; i++) value[i] = GetFloat(i);
            return value;
        }

        private void OnEnable()
        {
            _buttonRemove.onClick.AddListener(RemoveHandler);
            _dropdownTexture.onValueChanged.AddListener(DropdownHandler);
            foreach (var input in _inputFields) input.onValueChanged.AddListener(InputHandler);
        }

        private void OnDisable()
        {
            _buttonRemove.onClick.RemoveListener(RemoveHandler);
            _dropdownTexture.onValueChanged.RemoveListener(DropdownHandler);
            foreach (var input in _inputFields) input.onValueChanged.RemoveListener(InputHandler);
            _rawImage.texture = null;
        }

        /// <summary>
        /// Invariant culture matches how UpdateInputFields writes values, so "0.5" reads the same
        /// in every locale; text that does not parse gives 0.
        /// </summary>
        private float GetFloat(int inputFieldsIndex) =>
            float.TryParse(_inputFields[inputFieldsIndex].text, NumberStyles.Any, CultureInfo.InvariantCulture,
                out var value)
                ? value
                : 0f;

        private Vector2 GetVector2(int inputFieldsOffset)
        {
            var value = new Vector2();
            for (var i = 0; i < 2; i++) value[i] = GetFloat(inputFieldsOffset + i);
            return value;
        }

        private void UpdateStates()
        {
            _dropdownTexture.gameObject.SetActive(IsTexture);
            // Only colors and textures get a swatch.
            _rawImage.enabled = IsColor || IsTexture;

            // Color channels are whole bytes; other types accept decimals.
            var contentType = IsColor ? TMP_InputField.ContentType.IntegerNumber : TMP_InputField.ContentType.DecimalNumber;

            var maxCount = PropertyType switch
            {
                ShaderPropertyType.Color => 4,
                ShaderPropertyType.Texture => 4,
                ShaderPropertyType.Vector => 4,
                ShaderPropertyType.Float => 1,
                ShaderPropertyType.Range => 1,
                ShaderPropertyType.Int => 1,
                _ => 1
            };

            for (var i = 0; i < _inputFields.Length; i++)
            {
                // Fields past the count are hidden; for example, a Float property shows only field
                // 0.
                _inputFields[i].gameObject.SetActive(i < maxCount);
                _inputFields[i].contentType = contentType;
            }
        }

        private void UpdateDropdown()
        {
            // For other types the dropdown stays hidden and _textureSelected is left unchanged.
            if (!IsTexture) return;

            var texture = _materialOverride.GetTexture(_propertyId);
            var urls = Data.TextureUrls;
            var selectedIndexInDropdown = -1;

            Options.Clear();
            ValuesInDropdown.Clear();

            for (var i = 0; i < urls.Length; i++)
            {
                var url = urls[i];
                // Null or empty URLs get no option, and the remaining labels are built from their
                // original indices.
                if (!(url?.Length > 0)) continue;

                Options.Add(UIUtil.GetDropdownOption(StringUtil.GetText(i)));
                ValuesInDropdown.Add(i);

                // The first URL whose loaded texture is the material's current texture becomes the
                // selection; later matches are ignored.
                if (selectedIndexInDropdown >= 0 || texture != LoadingService.GetLoaded(url)) continue;
                selectedIndexInDropdown = Options.Count - 1;
            }

            _dropdownTexture.ClearOptions();
            _dropdownTexture.AddOptions(Options);
            // The value stays -1 when nothing matched, and _textureSelected then stays false.
            _dropdownTexture.SetValueWithoutNotify(selectedIndexInDropdown);
            _textureSelected = selectedIndexInDropdown >= 0;
        }

        private void UpdateInputFields()
        {
            switch (PropertyType)
            {
                case ShaderPropertyType.Color:
                    // The conversion maps channels from 0 to 1 onto 0 to 255; for example, 1.0
                    // gives 255.
                    var clr = (Color32)_materialOverride.GetColor(_propertyId);
                    _inputFields[0].SetTextWithoutNotify(clr.r.ToString());
                    _inputFields[1].SetTextWithoutNotify(clr.g.ToString());
                    _inputFields[2].SetTextWithoutNotify(clr.b.ToString());
                    _inputFields[3].SetTextWithoutNotify(clr.a.ToString());
                    break;

                case ShaderPropertyType.Vector:
                    var vec = _materialOverride.GetVector(_propertyId);
                    _inputFields[0]
                        .SetTextWithoutNotify(vec.x.ToString(CultureInfo.InvariantCulture));
                    _inputFields[1]
                        .SetTextWithoutNotify(vec.y.ToString(CultureInfo.InvariantCulture));
                    _inputFields[2]
                        .SetTextWithoutNotify(vec.z.ToString(CultureInfo.InvariantCulture));
                    _inputFields[3]
                        .SetTextWithoutNotify(vec.w.ToString(CultureInfo.InvariantCulture));
                    break;

                case ShaderPropertyType.Float:
                case ShaderPropertyType.Range:
                    var floatValue = _materialOverride.GetFloat(_propertyId);
                    _inputFields[0]
                        .SetTextWithoutNotify(floatValue.ToString(CultureInfo.InvariantCulture));
                    break;

                case ShaderPropertyType.Texture:
                    var offset = _materialOverride.GetTextureOffset(_propertyId);
                    var scale = _materialOverride.GetTextureScale(_propertyId);

                    _inputFields[0]
                        .SetTextWithoutNotify(scale.x.ToString(CultureInfo.InvariantCulture));
                    _inputFields[1]
                        .SetTextWithoutNotify(scale.y.ToString(CultureInfo.InvariantCulture));
                    _inputFields[2]
                        .SetTextWithoutNotify(offset.x.ToString(CultureInfo.InvariantCulture));
                    _inputFields[3]
                        .SetTextWithoutNotify(offset.y.ToString(CultureInfo.InvariantCulture));
                    break;

                // Int and any other type are read as an int into the first field.
                default:
                    var intValue = _materialOverride.GetInt(_propertyId);
                    _inputFields[0]
                        .SetTextWithoutNotify(intValue.ToString());
                    break;
            }
        }

        private void UpdateRawImage()
        {
            // White leaves a texture untinted; a color property tints the swatch with the entered
            // channels.
            _rawImage.color = IsColor ? GetColor() : Color.white;

            if (IsTexture)
            {
                var textureIndex = GetTextureIndex();
                var urls = Data.TextureUrls;
                // A -1 index, meaning no selection, fails HasElementAt and clears the image.
                _rawImage.texture = urls.HasElementAt(textureIndex)
                    ? LoadingService.GetLoaded(urls[textureIndex])
                    : null;
            }
        }

        private void DropdownHandler(int _)
        {
            // After any pick, GetTextureIndex returns the picked URL index instead of -1.
            _textureSelected = true;
            ProcessChanges();
        }
        private void InputHandler(string _) => ProcessChanges();

        private void ProcessChanges()
        {
            // The swatch is refreshed before the owner is told about the change.
            UpdateRawImage();
            DispatchChanged();
        }

        private void RemoveHandler() => _onRemove(this);
        private void DispatchChanged() => _onChanged(this);
    }
}
