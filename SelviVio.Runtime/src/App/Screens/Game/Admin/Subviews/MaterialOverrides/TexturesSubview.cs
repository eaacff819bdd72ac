/*
 * Admin panel that manages the shared material override textures. MaterialOverridesData keeps
 * three parallel arrays indexed by texture id: URLs, feature bytes and wrap mode bytes, where an
 * empty URL marks a free slot. A picked file is loaded, sized to powers of two or cropped, and
 * uploaded to a free id. On success the arrays are updated, the pooled item list is rebuilt and
 * the texture is loaded through LoadingService.
 */
using SelviVio.Runtime.App.Modules.MaterialOverrides;
using SelviVio.Runtime.App.Modules.MaterialOverrides.Model.Data;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Loading;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using PrinoNo.NativeLib.Runtime.Components;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.MaterialOverrides
{
    public class TexturesSubview : BaseSubview
    {
        /// <summary>
        /// AddedKind casts the dropdown index straight to this enum, so index 2 means Normal.
        /// </summary>
        private enum TextureKind
        {
            Default,
            Transparent,
            Normal
        }

        private enum WrapMode
        {
            Repeat,
            Clamped,
            Mirror
        }

        /// <summary>
        /// Exponents passed to InitPowerOfTwo for the size dropdowns: 2^12 is 4096, 2^2 is 4 and
        /// 2^10 is 1024.
        /// </summary>
        private const int PowerBegin = 12;
        private const int PowerEnd = 2;
        private const int PowerValue = 10;
        private const TextureEncoding TextureEncodingValue = TextureEncoding.Png;
        private const TextureKind TextureKindValue = TextureKind.Default;
        private const WrapMode WrapModeValue = WrapMode.Repeat;

        [SerializeField] private Transform _container;

        [SerializeField] private TMP_Dropdown _dropdownEncoding;
        [SerializeField] private TMP_Dropdown _dropdownKind;
        [SerializeField] private TMP_Dropdown _dropdownWidth;
        [SerializeField] private TMP_Dropdown _dropdownHeight;
        [SerializeField] private TMP_Dropdown _dropdownWrapModeU;
        [SerializeField] private TMP_Dropdown _dropdownWrapModeV;

        [SerializeField] private NativeFileChooser _fileChooser;

        [SerializeField] private TextureItem _itemPrefab;
        [SerializeField] private Toggle _toggleToCrop;

        private static MaterialOverridesData Data =>
            SharedModel.GetOrInitServer<MaterialOverridesData>(DataIds.MaterialOverrides);

        private readonly System.Collections.Generic.List<TextureItem> _items =
            new System.Collections.Generic.List<TextureItem>();

        private TextureEncoding AddedEncoding => (TextureEncoding)_dropdownEncoding.value;
        private TextureKind AddedKind => (TextureKind)_dropdownKind.value;
        /// <summary>
        /// MathUtil.GetValue turns the dropdown index into an exponent over the
        /// PowerBegin..PowerEnd range, and the shift raises two to it; for example, exponent 9
        /// gives 512. This is the largest size an added texture may have.
        /// </summary>
        private int AddedWidth => 1 << MathUtil.GetValue(PowerBegin, PowerEnd, _dropdownWidth.value);
        private int AddedHeight => 1 << MathUtil.GetValue(PowerBegin, PowerEnd, _dropdownHeight.value);
        private TextureFeatures AddedFeatures => (TextureFeatures)Data.TextureFeatures[_idToAdd];
        private WrapModes AddedWrapModes => (WrapModes)Data.WrapModes[_idToAdd];
        private WrapMode AddedWrapModeU => (WrapMode)_dropdownWrapModeU.value;
        private WrapMode AddedWrapModeV => (WrapMode)_dropdownWrapModeV.value;

        private int _idToAdd;

        private void OnEnable()
        {
            UpdateView();
            AddHandlers();

            MaterialOverridesModule.LoadOverrideTextures();
        }

        private void OnDisable()
        {
            ReleaseItems();
            RemoveHandlers();
        }

        /// <summary>
        /// Start runs after the first OnEnable, so the template prefab is hidden and the dropdown
        /// defaults are set once, with cropping on by default.
        /// </summary>
        private void Start()
        {
            _itemPrefab.gameObject.SetActive(false);

            _toggleToCrop.isOn = true;

            _dropdownEncoding.InitWith(TextureEncodingValue);
            _dropdownKind.InitWith(TextureKindValue);
            _dropdownWrapModeU.InitWith(WrapModeValue);
            _dropdownWrapModeV.InitWith(WrapModeValue);

            _dropdownWidth.InitPowerOfTwo(PowerBegin, PowerEnd, PowerValue);
            _dropdownHeight.InitPowerOfTwo(PowerBegin, PowerEnd, PowerValue);
        }

        private void AddHandlers()
        {
            _fileChooser.OnChosen += FileChosenHandler;
        }

        private void RemoveHandlers()
        {
            _fileChooser.OnChosen -= FileChosenHandler;
        }

        private void UpdateView()
        {
            ReleaseItems();
            AddItems();
        }

        private void ReleaseItems()
        {
            _items.ReleaseAndClear(_itemPrefab, _container);
        }

        private void AddItems()
        {
            var textureUrls = Data.TextureUrls;
            // The loop index is the texture id, so null or empty slots leave gaps instead of
            // renumbering. For example, URLs [a, '', c] give items 0 and 2.
            for (int i = 0, count = textureUrls.Length; i < count; i++)
            {
                var url = textureUrls[i];
                if (url?.Length > 0)
                {
                    AddItem(i, url);
                }
            }
        }

        private void AddItem(int id, string textureUrl)
        {
            var item = _itemPrefab.Get(_container, true);
            item.Set(id, textureUrl, RemoveHandler);

            _items.Add(item);
        }

        /// <summary>
        /// The slot is emptied rather than removed, so other ids stay valid and UpdateIdToAdd can
        /// reuse it. The old URL is dropped from LoadingService before the list is rebuilt.
        /// </summary>
        private void RemoveHandler(TextureItem item)
        {
            Data.TextureUrls[item.Id] = string.Empty;
            LoadingService.RemoveLoaded(item.Url);

            UpdateView();
        }

        private void FileChosenHandler(string path)
        {
            MediaFileUtil.LoadTexture(path, LoadedHandler);
        }

        private void LoadedHandler(Texture2D texture)
        {
            // Each side is rounded to the closest power of two and capped by the chosen maximum;
            // for example, a 1500x700 image with both maxima at 1024 gives 1024x512. Transparent
            // kind keeps alpha with ARGB32, and the other kinds use RGB24.
            var format = AddedKind == TextureKind.Transparent ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            var potW = Mathf.ClosestPowerOfTwo(texture.width);
            var potH = Mathf.ClosestPowerOfTwo(texture.height);
            var w = Mathf.Min(potW, AddedWidth);
            var h = Mathf.Min(potH, AddedHeight);
            var size = new Vector2Int(w, h);

            // With cropping on, the crop view gets the target size and calls UploadToAdd itself.
            // Otherwise the texture is copied to that size and format directly.
            if (_toggleToCrop.isOn)
            {
                CropTexture.Show(texture, size, UploadToAdd, format);

                return;
            }

            var copiedTexture = texture.Copy(size, format);

            UploadToAdd(copiedTexture);
        }

        private void UploadToAdd(Texture2D texture)
        {
            UpdateIdToAdd();

            Loading.ShowMinimal(3f);
            FirebaseService.UploadShared(_idToAdd, texture, AddedEncoding, UploadHandler, PopupsUtil.ProcessFail);
        }

        /// <summary>
        /// Picks the first null or empty URL slot, or the array length to append. For example, [a,
        /// '', c] gives 1 and [a, b] gives 2.
        /// </summary>
        private void UpdateIdToAdd()
        {
            _idToAdd = System.Array.FindIndex(Data.TextureUrls, string.IsNullOrEmpty);
            _idToAdd = _idToAdd >= 0 ? _idToAdd : Data.TextureUrls.Length;
        }

        /// <summary>
        /// UpdateData must run before LoadingService.Load because AddedFeatures and AddedWrapModes
        /// read the arrays at _idToAdd, which may only exist after the resize.
        /// </summary>
        private void UploadHandler(string url)
        {
            UpdateData(url);
            UpdateView();

            Loading.Hide();

            LoadingService.Load(url, AddedFeatures, AddedWrapModes);
        }

        private void UpdateData(string url)
        {
            var textureFeatures = Data.TextureFeatures;
            var textureUrls = Data.TextureUrls;
            var wrapModes = Data.WrapModes;
            // All three arrays are sized to the same length so they stay parallel. They grow only
            // when the id equals the URL count; for example, length 2 and id 2 give 3.
            // Array.Resize allocates a new array when the length changes, so the locals are
            // assigned back to Data.
            var length = Mathf.Max(textureUrls.Length, _idToAdd + 1);
            System.Array.Resize(ref textureFeatures, length);
            System.Array.Resize(ref textureUrls, length);
            System.Array.Resize(ref wrapModes, length);

            textureFeatures[_idToAdd] = (byte)GetAddedFeatures();
            textureUrls[_idToAdd] = url;
            wrapModes[_idToAdd] = (byte)GetAddedWrapModes();

            Data.TextureFeatures = textureFeatures;
            Data.TextureUrls = textureUrls;
            Data.WrapModes = wrapModes;
        }

        private TextureFeatures GetAddedFeatures()
        {
            switch (AddedKind)
            {
                case TextureKind.Transparent: return TextureFeatures.Transparent;
                case TextureKind.Normal: return TextureFeatures.Normal;
                default: return TextureFeatures.None;
            }
        }

        private WrapModes GetAddedWrapModes()
        {
            var u = AddedWrapModeU;
            var v = AddedWrapModeV;

            // Repeat adds no flag, so each axis contributes at most one flag. For example, U
            // Clamped and V Mirror give ClampU | MirrorV.
            var wrapModes = WrapModes.Default;
            if (u == WrapMode.Clamped) wrapModes |= WrapModes.ClampU;
            if (u == WrapMode.Mirror) wrapModes |= WrapModes.MirrorU;
            if (v == WrapMode.Clamped) wrapModes |= WrapModes.ClampV;
            if (v == WrapMode.Mirror) wrapModes |= WrapModes.MirrorV;

            return wrapModes;
        }
    }
}
