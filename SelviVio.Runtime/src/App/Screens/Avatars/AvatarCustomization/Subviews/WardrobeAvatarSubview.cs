/*
 * Drives an avatar wardrobe screen with twelve pages, split into avatar, head and clothes groups,
 * each page and each group having its own toggle. `_currentPage` is the shared state, and
 * `ChangePage` is the only place it changes; it then refreshes the blend-shape item list, camera
 * mode, toggle states, page objects and items, in that order. The base-class overrides all switch
 * on `_currentPage`. Item pages draw their entries from `AvatarsModule` asset lists, while the
 * three shape pages reuse serialized `BlendShapeItem` objects filtered to the kinds in use. Toggle
 * handlers act only when a toggle turns on, and group toggles jump to the first page of their
 * group.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Components;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews
{
    // ReSharper disable once UnusedType.Global
    public class WardrobeAvatarSubview : BaseCustomizationSubview
    {
        /// <summary>
        /// Blend-shape value array from the module, passed whole to `RandomizeBlendShapes` together
        /// with the current page's blend-shape kinds.
        /// </summary>
        private static byte[] BlendShapes => AvatarsModule.BlendShapes;

        /// <summary>
        /// Each of these expression-bodied properties calls `AvatarsModule` again on every access,
        /// so counts and indexed items are read from the module at the moment they are used.
        /// </summary>
        private static IReadOnlyList<AvatarsAssetsData.ClothingData> Bottoms => AvatarsModule.GetAvailable(ClothingKind.Bottom);

        private static IReadOnlyList<AvatarsAssetsData.DraftAvatarData> DraftAvatars => AvatarsModule.AvailableDraftAvatars;

        private static IReadOnlyList<AvatarsAssetsData.EyesData> Eyes => AvatarsModule.AvailableEyes;

        private static IReadOnlyList<AvatarsAssetsData.HaircutData> Haircuts => AvatarsModule.AvailableHaircuts;

        private static IReadOnlyList<AvatarsAssetsData.HeadData> Heads => AvatarsModule.AvailableHeads;

        private static IReadOnlyList<AvatarsAssetsData.NailsData> Nails => AvatarsModule.AvailableNails;

        private static IReadOnlyList<AvatarsAssetsData.ClothingData> Shoes => AvatarsModule.GetAvailable(ClothingKind.Shoes);

        private static IReadOnlyList<AvatarsAssetsData.ClothingData> Suits => AvatarsModule.GetAvailable(ClothingKind.Suit);

        private static IReadOnlyList<AvatarsAssetsData.ClothingData> Tops => AvatarsModule.GetAvailable(ClothingKind.Top);

        /// <summary>
        /// Subset of `_blendShapeItems` shown on the current shape page, kept in the order of the
        /// serialized list; on item pages it is empty. `GetNumItems` and `GetNonPreview` index into
        /// it.
        /// </summary>
        private readonly List<BlendShapeItem> _usedBlendShapeItems = new List<BlendShapeItem>();

        /// <summary>
        /// Each page object below is active exactly when the toggle of the matching name is on;
        /// `SetPagesStates` maps one to the other.
        /// </summary>
        [SerializeField]
        private GameObject _pageAvatarBasis;

        [SerializeField]
        private GameObject _pageBodyShapes;

        [SerializeField]
        private GameObject _pageNails;

        [SerializeField]
        private GameObject _pageHead;

        [SerializeField]
        private GameObject _pageHeadShapes;

        [SerializeField]
        private GameObject _pageHaircut;

        [SerializeField]
        private GameObject _pageEyes;

        [SerializeField]
        private GameObject _pageNoseShapes;

        [SerializeField]
        private GameObject _pageTop;

        [SerializeField]
        private GameObject _pageBottom;

        [SerializeField]
        private GameObject _pageSuits;

        [SerializeField]
        private GameObject _pageShoes;

        /// <summary>
        /// Group containers are active while their group toggle is on, and that holds while any
        /// page of the group is current.
        /// </summary>
        [SerializeField]
        private GameObject _pagesAvatarGroup;

        [SerializeField]
        private GameObject _pagesHeadGroup;

        [SerializeField]
        private GameObject _pagesClothesGroup;

        /// <summary>
        /// Page toggles mirror `_currentPage`, and their handlers, attached only while enabled,
        /// turn user clicks into `ChangePage` calls.
        /// </summary>
        [SerializeField]
        private Toggle _toggleAvatarBasis;

        [SerializeField]
        private Toggle _toggleBodyShapes;

        [SerializeField]
        private Toggle _toggleNails;

        [SerializeField]
        private Toggle _toggleHead;

        [SerializeField]
        private Toggle _toggleHeadShapes;

        [SerializeField]
        private Toggle _toggleHaircut;

        [SerializeField]
        private Toggle _toggleEyes;

        [SerializeField]
        private Toggle _toggleNoseShapes;

        [SerializeField]
        private Toggle _toggleTop;

        [SerializeField]
        private Toggle _toggleBottom;

        [SerializeField]
        private Toggle _toggleSuits;

        [SerializeField]
        private Toggle _toggleShoes;

        /// <summary>
        /// Group toggles are derived in `SetTogglesStates` as the OR of their member page toggles.
        /// </summary>
        [SerializeField]
        private Toggle _toggleAvatarGroup;

        [SerializeField]
        private Toggle _toggleHeadGroup;

        [SerializeField]
        private Toggle _toggleClothesGroup;

        /// <summary>
        /// All blend-shape controls placed in the inspector; `UpdateUsedBlendShapeItems` picks the
        /// ones belonging to the current page.
        /// </summary>
        [SerializeField]
        private List<BlendShapeItem> _blendShapeItems = new List<BlendShapeItem>();

        /// <summary>
        /// Not serialized, so it has no saved value; `OnEnable` sets it to `AvatarBasis` each time
        /// the subview is enabled.
        /// </summary>
        [NonSerialized]
        private PageKind _currentPage;

        /// <summary>
        /// Chooses a camera framing for the current page. Eyes and NoseShapes use Face, while Head,
        /// Haircut and HeadShapes use Head; Nails and Shoes get their own modes. Every other page,
        /// including BodyShapes and all clothing except shoes, uses Default.
        /// </summary>
        private void ChangeAvatarsCameraMode()
        {
            AvatarsCameraMode mode;

            switch(_currentPage)
            {
                case PageKind.Eyes:

                    mode = AvatarsCameraMode.Face;

                    break;
                case PageKind.Haircut:

                    mode = AvatarsCameraMode.Head;

                    break;
                case PageKind.Head:

                    mode = AvatarsCameraMode.Head;

                    break;
                case PageKind.HeadShapes:

                    mode = AvatarsCameraMode.Head;

                    break;
                case PageKind.Nails:

                    mode = AvatarsCameraMode.Nails;

                    break;
                case PageKind.NoseShapes:

                    mode = AvatarsCameraMode.Face;

                    break;
                case PageKind.Shoes:

                    mode = AvatarsCameraMode.Shoes;

                    break;
                default:

                    mode = AvatarsCameraMode.Default;

                    break;
            }

            AvatarsModule.ChangeAvatarsCameraMode(mode);
        }

        /// <summary>
        /// Single entry point for switching pages; every step after the assignment reads
        /// `_currentPage`.
        /// </summary>
        private void ChangePage(PageKind page)
        {
            _currentPage = page;

            // The module's used-blend-shape recalculation is called before
            // `UpdateUsedBlendShapeItems`, which queries `AvatarsModule.IsUsed` for each item.
            AvatarsModule.RecalculateUsedBlendShapes();
            UpdateUsedBlendShapeItems();

            ChangeAvatarsCameraMode();

            // Toggles are set before pages because `SetPagesStates` reads each toggle's `isOn`
            // rather than `_currentPage`.
            SetTogglesStates();
            SetPagesStates();

            // Item recreation runs after the used list is rebuilt, since `GetNumItems` and
            // `GetNonPreview` read `_usedBlendShapeItems` on shape pages.
            RecreateItems();
            ResetAvatarRotation();
        }

        /// <summary>
        /// Toggle `onValueChanged` also fires with false when a toggle is switched off; ignoring
        /// false keeps a deselected toggle from reselecting its page.
        /// </summary>
        private void ChangePageIfNeed(PageKind page, bool state)
        {
            if(state)
                ChangePage(page);
        }

        /// <summary>
        /// Shows each page and group object by its toggle, so exactly the current page and its
        /// group container end up active once `SetTogglesStates` has run.
        /// </summary>
        private void SetPagesStates()
        {
            _pageAvatarBasis.SetActive(_toggleAvatarBasis.isOn);
            _pageBodyShapes.SetActive(_toggleBodyShapes.isOn);
            _pageNails.SetActive(_toggleNails.isOn);
            _pageHead.SetActive(_toggleHead.isOn);
            _pageHeadShapes.SetActive(_toggleHeadShapes.isOn);
            _pageHaircut.SetActive(_toggleHaircut.isOn);
            _pageEyes.SetActive(_toggleEyes.isOn);
            _pageNoseShapes.SetActive(_toggleNoseShapes.isOn);
            _pageTop.SetActive(_toggleTop.isOn);
            _pageBottom.SetActive(_toggleBottom.isOn);
            _pageSuits.SetActive(_toggleSuits.isOn);
            _pageShoes.SetActive(_toggleShoes.isOn);
            _pagesAvatarGroup.SetActive(_toggleAvatarGroup.isOn);
            _pagesHeadGroup.SetActive(_toggleHeadGroup.isOn);
            _pagesClothesGroup.SetActive(_toggleClothesGroup.isOn);
        }

        /// <summary>
        /// Turns on exactly one page toggle, the one matching `_currentPage`, then derives the
        /// three group toggles from their members. For example, with `_currentPage` equal to Eyes,
        /// only `_toggleEyes` and `_toggleHeadGroup` end up on.
        /// </summary>
        private void SetTogglesStates()
        {
            _toggleAvatarBasis.isOn = _currentPage == PageKind.AvatarBasis;
            _toggleBodyShapes.isOn = _currentPage == PageKind.BodyShapes;
            _toggleNails.isOn = _currentPage == PageKind.Nails;
            _toggleHead.isOn = _currentPage == PageKind.Head;
            _toggleHeadShapes.isOn = _currentPage == PageKind.HeadShapes;
            _toggleHaircut.isOn = _currentPage == PageKind.Haircut;
            _toggleEyes.isOn = _currentPage == PageKind.Eyes;
            _toggleNoseShapes.isOn = _currentPage == PageKind.NoseShapes;
            _toggleTop.isOn = _currentPage == PageKind.Top;
            _toggleBottom.isOn = _currentPage == PageKind.Bottom;
            _toggleSuits.isOn = _currentPage == PageKind.Suits;
            _toggleShoes.isOn = _currentPage == PageKind.Shoes;

            // Avatar group covers AvatarBasis, BodyShapes and Nails; the head group covers five
            // pages and the clothes group four, so exactly one group is on.
            _toggleAvatarGroup.isOn = _toggleAvatarBasis.isOn || _toggleBodyShapes.isOn || _toggleNails.isOn;

            _toggleHeadGroup.isOn = _toggleHead.isOn || _toggleHeadShapes.isOn || _toggleHaircut.isOn || _toggleEyes.isOn || _toggleNoseShapes.isOn;

            _toggleClothesGroup.isOn = _toggleTop.isOn || _toggleBottom.isOn || _toggleSuits.isOn || _toggleShoes.isOn;
        }

        /// <summary>
        /// Rebuilds `_usedBlendShapeItems` from scratch on each page change. An item is kept only
        /// if its kind belongs to the current page's kinds and the module reports that kind as
        /// used. On non-shape pages `PageBlendShapes` is empty, so the list ends up empty.
        /// </summary>
        private void UpdateUsedBlendShapeItems()
        {
            _usedBlendShapeItems.Clear();

            foreach(var item in _blendShapeItems)
            {
                var blendShapesKind = item.GetBlendShapesKind();

                // `Array.IndexOf` returns -1 when the kind is absent, so `>= 0` is a membership
                // test on the page's kind array.
                if(Array.IndexOf(PageBlendShapes, blendShapesKind) >= 0 && AvatarsModule.IsUsed(blendShapesKind))
                    _usedBlendShapeItems.Add(item);
            }
        }

        /// <summary>
        /// Blend-shape kinds belonging to the current page, taken from `AvatarsConstants`. Pages
        /// without shapes get an empty array, which both empties the used list and gives
        /// `RandomizeBlendShapes` no kinds.
        /// </summary>
        private BlendShapesKind[] PageBlendShapes
        {
            get
            {
                switch(_currentPage)
                {
                    case PageKind.BodyShapes:

                        return AvatarsConstants.BlendShapesBody;

                    case PageKind.HeadShapes:

                        return AvatarsConstants.BlendShapesHead;

                    case PageKind.NoseShapes:

                        return AvatarsConstants.BlendShapesNose;

                    default:

                        return Array.Empty<BlendShapesKind>();
                }
            }
        }

        #region handlers
        /// <summary>
        /// Paired with `RemoveHandlers`, which removes the same method groups. Delegates to the
        /// same instance method compare equal, so removal matches, and each enable/disable cycle
        /// adds one listener per toggle and removes it again.
        /// </summary>
        private void AddHandlers()
        {
            _toggleAvatarBasis.onValueChanged.AddListener(AvatarBasisHandler);
            _toggleBodyShapes.onValueChanged.AddListener(BodyShapesHandler);
            _toggleNails.onValueChanged.AddListener(NailsHandler);
            _toggleHead.onValueChanged.AddListener(HeadHandler);
            _toggleHeadShapes.onValueChanged.AddListener(HeadShapesHandler);
            _toggleHaircut.onValueChanged.AddListener(HaircutShapesHandler);
            _toggleEyes.onValueChanged.AddListener(EyesHandler);
            _toggleNoseShapes.onValueChanged.AddListener(NoseShapesHandler);
            _toggleTop.onValueChanged.AddListener(TopHandler);
            _toggleBottom.onValueChanged.AddListener(BottomHandler);
            _toggleSuits.onValueChanged.AddListener(SuitsHandler);
            _toggleShoes.onValueChanged.AddListener(ShoesHandler);
            _toggleAvatarGroup.onValueChanged.AddListener(AvatarGroupHandler);
            _toggleHeadGroup.onValueChanged.AddListener(HeadGroupHandler);
            _toggleClothesGroup.onValueChanged.AddListener(ClothesGroupHandler);
        }

        private void RemoveHandlers()
        {
            _toggleAvatarBasis.onValueChanged.RemoveListener(AvatarBasisHandler);
            _toggleBodyShapes.onValueChanged.RemoveListener(BodyShapesHandler);
            _toggleNails.onValueChanged.RemoveListener(NailsHandler);
            _toggleHead.onValueChanged.RemoveListener(HeadHandler);
            _toggleHeadShapes.onValueChanged.RemoveListener(HeadShapesHandler);
            _toggleHaircut.onValueChanged.RemoveListener(HaircutShapesHandler);
            _toggleEyes.onValueChanged.RemoveListener(EyesHandler);
            _toggleNoseShapes.onValueChanged.RemoveListener(NoseShapesHandler);
            _toggleTop.onValueChanged.RemoveListener(TopHandler);
            _toggleBottom.onValueChanged.RemoveListener(BottomHandler);
            _toggleSuits.onValueChanged.RemoveListener(SuitsHandler);
            _toggleShoes.onValueChanged.RemoveListener(ShoesHandler);
            _toggleAvatarGroup.onValueChanged.RemoveListener(AvatarGroupHandler);
            _toggleHeadGroup.onValueChanged.RemoveListener(HeadGroupHandler);
            _toggleClothesGroup.onValueChanged.RemoveListener(ClothesGroupHandler);
        }

        private void AvatarBasisHandler(bool state) => ChangePageIfNeed(PageKind.AvatarBasis, state);

        private void BodyShapesHandler(bool state) => ChangePageIfNeed(PageKind.BodyShapes, state);

        private void NailsHandler(bool state) => ChangePageIfNeed(PageKind.Nails, state);

        private void HeadHandler(bool state) => ChangePageIfNeed(PageKind.Head, state);

        private void HeadShapesHandler(bool state) => ChangePageIfNeed(PageKind.HeadShapes, state);

        private void HaircutShapesHandler(bool state) => ChangePageIfNeed(PageKind.Haircut, state);

        private void EyesHandler(bool state) => ChangePageIfNeed(PageKind.Eyes, state);

        private void NoseShapesHandler(bool state) => ChangePageIfNeed(PageKind.NoseShapes, state);

        private void TopHandler(bool state) => ChangePageIfNeed(PageKind.Top, state);

        private void BottomHandler(bool state) => ChangePageIfNeed(PageKind.Bottom, state);

        private void SuitsHandler(bool state) => ChangePageIfNeed(PageKind.Suits, state);

        private void ShoesHandler(bool state) => ChangePageIfNeed(PageKind.Shoes, state);

        /// <summary>
        /// Group toggles map to the first page of their group: AvatarBasis, Head and Top.
        /// </summary>
        private void AvatarGroupHandler(bool state) => ChangePageIfNeed(PageKind.AvatarBasis, state);

        private void HeadGroupHandler(bool state) => ChangePageIfNeed(PageKind.Head, state);

        private void ClothesGroupHandler(bool state) => ChangePageIfNeed(PageKind.Top, state);
        #endregion handlers

        /// <summary>
        /// Fixed false for every page of this subview.
        /// </summary>
        protected override bool UsePredefined => false;

        /// <summary>
        /// Shape pages return false because they show the existing `BlendShapeItem` objects from
        /// `GetNonPreview` instead of preview items; every other page uses previews.
        /// </summary>
        protected override bool UsePreviewItems
        {
            get
            {
                switch(_currentPage)
                {
                    case PageKind.BodyShapes:

                        return false;

                    case PageKind.HeadShapes:

                        return false;

                    case PageKind.NoseShapes:

                        return false;

                    default:

                        return true;
                }
            }
        }

        /// <summary>
        /// Preview framing per page. Haircut shares the Head settings; AvatarBasis and the shape
        /// pages fall to Default.
        /// </summary>
        protected override PreviewItem.Settings PreviewSettings
        {
            get
            {
                switch(_currentPage)
                {
                    case PageKind.Bottom:

                        return PreviewItem.Settings.Bottom;

                    case PageKind.Eyes:

                        return PreviewItem.Settings.Eyes;

                    case PageKind.Haircut:

                        return PreviewItem.Settings.Head;

                    case PageKind.Head:

                        return PreviewItem.Settings.Head;

                    case PageKind.Nails:

                        return PreviewItem.Settings.Nails;

                    case PageKind.Shoes:

                        return PreviewItem.Settings.Shoes;

                    case PageKind.Suits:

                        return PreviewItem.Settings.Suit;

                    case PageKind.Top:

                        return PreviewItem.Settings.Top;

                    default:

                        return PreviewItem.Settings.Default;
                }
            }
        }

        /// <summary>
        /// `ChangePage` runs before `AddHandlers`, so the `isOn` writes in `SetTogglesStates`
        /// during this first page setup reach no handler of this class.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            ChangePage(PageKind.AvatarBasis);

            PrepareCustomization();

            AddHandlers();
        }

        /// <summary>
        /// Handlers are removed here to match `OnEnable`, so a later enable does not register the
        /// same listeners twice.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            RemoveHandlers();
        }

        /// <summary>
        /// `index` must be below `GetNumItems()` for the same page, or the list indexer throws.
        /// AvatarBasis does not return the draft entry itself but the head the module derives from
        /// it with `GetHead`. Shape pages and any other value return null.
        /// </summary>
        protected override AvatarsAssetsData.BaseAvatarItemData GetAvatarItem(int index)
        {
            switch(_currentPage)
            {
                case PageKind.AvatarBasis:

                    return AvatarsModule.GetHead(DraftAvatars[index]);

                case PageKind.Nails:

                    return Nails[index];

                case PageKind.Head:

                    return Heads[index];

                case PageKind.Haircut:

                    return Haircuts[index];

                case PageKind.Eyes:

                    return Eyes[index];

                case PageKind.Top:

                    return Tops[index];

                case PageKind.Bottom:

                    return Bottoms[index];

                case PageKind.Suits:

                    return Suits[index];

                case PageKind.Shoes:

                    return Shoes[index];

                default:

                    return null;
            }
        }

        /// <summary>
        /// Supplies the item count for the current page: the asset list length on item pages, and
        /// the filtered used-item count on the three shape pages. The default of 0 covers any value
        /// outside the twelve listed pages.
        /// </summary>
        protected override int GetNumItems()
        {
            switch(_currentPage)
            {
                case PageKind.AvatarBasis:

                    return DraftAvatars.Count;

                case PageKind.Nails:

                    return Nails.Count;

                case PageKind.Head:

                    return Heads.Count;

                case PageKind.Haircut:

                    return Haircuts.Count;

                case PageKind.Eyes:

                    return Eyes.Count;

                case PageKind.Top:

                    return Tops.Count;

                case PageKind.Bottom:

                    return Bottoms.Count;

                case PageKind.Suits:

                    return Suits.Count;

                case PageKind.Shoes:

                    return Shoes.Count;

                case PageKind.BodyShapes:

                    return _usedBlendShapeItems.Count;

                case PageKind.HeadShapes:

                    return _usedBlendShapeItems.Count;

                case PageKind.NoseShapes:

                    return _usedBlendShapeItems.Count;

                default:

                    return 0;
            }
        }

        /// <summary>
        /// Only shape pages have non-preview items; they return the `GameObject` of the used
        /// `BlendShapeItem` at `index`, and item pages return null.
        /// </summary>
        protected override GameObject GetNonPreview(int index)
        {
            switch (_currentPage)
            {
                case PageKind.BodyShapes:

                    return _usedBlendShapeItems[index].gameObject;

                case PageKind.HeadShapes:

                    return _usedBlendShapeItems[index].gameObject;

                case PageKind.NoseShapes:

                    return _usedBlendShapeItems[index].gameObject;

                default:

                    return null;
            }
        }

        /// <summary>
        /// Each item page applies its chosen asset to the customization, then uses `goto case` to
        /// reach the shared step that applies the visualization with the Effect mode. Shape pages
        /// run only that step. For example, selecting index 2 on Top calls
        /// `ApplyToCustomization(Tops[2])` and then `ApplyToVisualization(Effect)`. A page value
        /// outside the listed ones throws `ArgumentOutOfRangeException`.
        /// </summary>
        protected override void HandlePreviewSelected(int index)
        {
            switch(_currentPage)
            {
                case PageKind.AvatarBasis:

                    AvatarsModule.ApplyToCustomization(DraftAvatars[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Nails:

                    AvatarsModule.ApplyToCustomization(Nails[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Head:

                    AvatarsModule.ApplyToCustomization(Heads[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Haircut:

                    AvatarsModule.ApplyToCustomization(Haircuts[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Eyes:

                    AvatarsModule.ApplyToCustomization(Eyes[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Top:

                    AvatarsModule.ApplyToCustomization(Tops[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Bottom:

                    AvatarsModule.ApplyToCustomization(Bottoms[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Suits:

                    AvatarsModule.ApplyToCustomization(Suits[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.Shoes:

                    AvatarsModule.ApplyToCustomization(Shoes[index]);

                    goto case PageKind.BodyShapes;

                case PageKind.BodyShapes:

                case PageKind.HeadShapes:

                case PageKind.NoseShapes:

                    // Shared tail for every page: applies the current customization to the
                    // visualization with the Effect mode.
                    AvatarsModule.ApplyToVisualization(VisualizationChangeMode.Effect);

                    break;

                default:

                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Fills the given preview visualization with the asset at `index` from the current page's
        /// list. Shape pages do nothing here, since `UsePreviewItems` is false for them, and
        /// unknown page values throw.
        /// </summary>
        protected override void InitPreviewVisualization(AvatarVisualizationData visualization, int index)
        {
            switch(_currentPage)
            {
                case PageKind.AvatarBasis:

                    AvatarsModule.SetVisualization(visualization, DraftAvatars[index]);

                    break;

                case PageKind.Nails:

                    AvatarsModule.SetVisualization(visualization, Nails[index]);

                    break;

                case PageKind.Head:

                    AvatarsModule.SetVisualization(visualization, Heads[index]);

                    break;

                case PageKind.Haircut:

                    AvatarsModule.SetVisualization(visualization, Haircuts[index]);

                    break;

                case PageKind.Eyes:

                    AvatarsModule.SetVisualization(visualization, Eyes[index]);

                    break;

                case PageKind.Top:

                    AvatarsModule.SetVisualization(visualization, Tops[index]);

                    break;

                case PageKind.Bottom:

                    AvatarsModule.SetVisualization(visualization, Bottoms[index]);

                    break;

                case PageKind.Suits:

                    AvatarsModule.SetVisualization(visualization, Suits[index]);

                    break;

                case PageKind.Shoes:

                    AvatarsModule.SetVisualization(visualization, Shoes[index]);

                    break;

                case PageKind.BodyShapes:

                case PageKind.HeadShapes:

                case PageKind.NoseShapes:

                    break;

                default:

                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Hands the module's value array and the current page's kinds to `RandomizeBlendShapes`,
        /// then applies with the Simple mode rather than the Effect mode used on selection. On
        /// non-shape pages the kinds array passed is empty.
        /// </summary>
        protected override void RandomizeNonPreview()
        {
            AvatarsModule.RandomizeBlendShapes(BlendShapes, PageBlendShapes);
            AvatarsModule.ApplyToVisualization(VisualizationChangeMode.Simple);
        }

        /// <summary>
        /// Pages in toggle order: the first three form the avatar group, the next five the head
        /// group and the last four the clothes group, matching `SetTogglesStates`.
        /// </summary>
        private enum PageKind
        {
            AvatarBasis,
            BodyShapes,
            Nails,
            Head,
            HeadShapes,
            Haircut,
            Eyes,
            NoseShapes,
            Top,
            Bottom,
            Suits,
            Shoes
        }
    }
}
