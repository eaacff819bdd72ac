/*
 * Builds a small avatar catalogue in code and checks the customization rules on it. The tests
 * cover correcting a look from a draft, putting on clothes that clash or need features, and
 * filtering available items by player roles and avatar prefab. They also cover predefined avatars,
 * saving a look to bytes and reading it back, and turning a look into materials, meshes and
 * colours for display. The constructor fills the catalogue and calls InitCustomizer, so each test
 * starts from the same empty _look and _customizer. Correct, PutOn and the serialization calls all
 * take that pair together.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Utils;
using UnityEngine;
using Xunit;
using static SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data.AvatarsAssetsData;
using static SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Utils.AvatarCustomizationUtil;
using static SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Utils.AvatarSerializationUtil;

namespace Game.Tests.Libs
{
    public class AvatarsTests : EngineTest
    {
        /// <summary>
        /// C0, C1 and C2 are the haircut's default colours. X differs from all of them, so it shows
        /// where a value was overridden.
        /// </summary>
        private static readonly Color C0 = new Color32(10, 20, 30, 255), C1 = new Color32(40, 50, 60, 255), C2 = new Color32(70, 80, 90, 255), X = new Color32(200, 0, 0, 255);

        private readonly AvatarHolder _prefab = new GameObject("avatar").AddComponent<AvatarHolder>();
        private readonly AvatarsAssetsData _assets;
        private readonly AvatarCustomizationData _look = new AvatarCustomizationData();
        private readonly AvatarCustomizerData _customizer = new AvatarCustomizerData();
        private readonly BodyGroupData _group;
        private readonly HaircutData _hair;
        private readonly EyesData _eyes;
        private readonly PredefinedAvatarData _predefined;

        // Clothes 30 trousers, 31 shirt, 32 suit (allows boots), 33 shoes, 34 boots, 35 shoes of another avatar.
        public AvatarsTests()
        {
            // A second avatar prefab, worn only by shoes 35, lets availability reject items that
            // belong to another prefab.
            var other = new GameObject("other").AddComponent<AvatarHolder>();
            _group = new BodyGroupData
            {
                _avatarPrefab = _prefab,
                _bodyPieces = new[] { Item<BodyPieceData>(10, BodyParts.AllLegs), Item<BodyPieceData>(11, BodyParts.AllTorso), Item<BodyPieceData>(12, BodyParts.BellyLower), Item<BodyPieceData>(13, BodyParts.AllArms) },
                _heads = new[] { Item<HeadData>(20), Item<HeadData>(21) },
            };
            _hair = Item<HaircutData>(40);
            _hair._materialDataIndices = new short[] { 5 };
            // The haircut's one colouring has slots Custom0, Skin and Eyes, defaulting to C0, C1
            // and C2. Only Custom0 and Eyes are set per item, defaulting to C0 and C2, so custom
            // colour index 1 feeds the Eyes slot.
            _hair._colorings = new[] { new MaterialData.ColoringData { _colorizeKinds = new[] { ColorizeKind.Custom0, ColorizeKind.Skin, ColorizeKind.Eyes }, _defaultColors = new[] { C0, C1, C2 } } };
            _hair._customColorizeKinds = new[] { ColorizeKind.Custom0, ColorizeKind.Eyes };
            _hair._customDefaultColors = new[] { C0, C2 };
            var roleHair = Item<HaircutData>(41);
            // Role mask 2 limits haircut 41 to players whose role mask has that bit.
            roleHair._playerRolesMask = 2;
            _eyes = Item<EyesData>(50);
            _eyes._materialDataIndices = new short[] { 9 };
            _predefined = Item<PredefinedAvatarData>(80);
            _predefined._meshesDataIndices = new short[] { 7 };
            var foreignShoes = Clothing(35, ClothingKind.Shoes, BodyParts.ShoesToesToFoot);
            foreignShoes._avatarPrefab = other;

            // _prefab sits at index 1 of _avatarPrefabs, which is the PrefabIndex a corrected look
            // expects. The draft names clothes 30, 31 and 33, haircut 40 and head 21 by catalogue
            // index.
            _assets = new AvatarsAssetsData
            {
                _avatarPrefabs = new[] { other, _prefab },
                _bodyGroups = new[] { _group },
                _clothes = new[]
                {
                    Clothing(30, ClothingKind.Bottom, BodyParts.BottomAnkleToHip), Clothing(31, ClothingKind.Top, BodyParts.TopBellyUpperToChest),
                    Clothing(32, ClothingKind.Suit, BodyParts.SuitKneeToChest, ClothesFeatures.LongBootsCompatible), Clothing(33, ClothingKind.Shoes, BodyParts.ShoesToesToFoot),
                    Clothing(34, ClothingKind.Shoes, BodyParts.ShoesToesToShin, 0, ClothesFeatures.LongBootsCompatible), foreignShoes,
                },
                _haircuts = new[] { _hair, roleHair },
                _eyes = new[] { _eyes },
                _nails = new[] { Item<NailsData>(60) },
                _draftAvatars = new[] { new DraftAvatarData { _clothesIndices = new short[] { 0, 1, 3 }, _haircutIndices = new short[] { 0 }, _headIndices = new short[] { 1 } } },
                _predefinedAvatars = new[] { _predefined },
            };
            InitCustomizer(_look, _customizer, _assets);
        }

        private T Item<T>(int id, BodyParts parts = 0) where T : BaseAvatarItemData, new() => new T { _id = id, _avatarPrefab = _prefab, _bodyParts = parts };

        /// <summary>
        /// gives lists the features the garment provides to others, and needs lists those it
        /// requires from the rest of the outfit. Suit 32 gives LongBootsCompatible and boots 34
        /// need it.
        /// </summary>
        private ClothingData Clothing(int id, ClothingKind kind, BodyParts parts, ClothesFeatures gives = 0, ClothesFeatures needs = 0)
        {
            var clothing = Item<ClothingData>(id, parts);
            clothing._clothingKind = kind;
            clothing._clothesFeatures = gives;
            clothing._requiresClothesFeatures = needs;
            return clothing;
        }

        private static int[] Ids(IEnumerable<BaseItemData> items) => items.Select(i => i._id).OrderBy(i => i).ToArray();

        private void Correct(bool usePredefined = false) => CorrectCustomization(_look, _customizer, usePredefined);

        private void PutOn(int id) => AvatarCustomizationUtil.PutOn(_look, _customizer, _assets._clothes.First(c => c._id == id));

        [Fact]
        public void EmptyWardrobe_TakesADraft_AndFitsBodyPiecesToWhatClothesLeaveBare()
        {
            // An empty look takes the draft outfit. Of the body pieces only 12 and 13 remain, the
            // lower belly and arms that those clothes leave bare.
            Correct();

            Assert.Same(_group, _look.BodyGroups.Single());
            Assert.Same(_group._heads[1], _look.Heads.Single());
            Assert.Equal(new[] { 40 }, Ids(_look.Haircuts));
            Assert.Equal(new[] { 30, 31, 33 }, Ids(_look.Clothes.AllElems));
            Assert.Equal(new[] { 12, 13 }, Ids(_look.BodyPieces));
            Assert.Equal(1, _look.PrefabIndex);
        }

        [Fact]
        public void PuttingOn_ReplacesClashingKinds_DropsClothesMissingFeatures_RefillsWhatFits()
        {
            Correct();

            // The suit replaces both trousers and shirt, while shoes 33 stay. The expected pieces
            // become 10 and 13, and the suit's feature makes boots 34 available.
            PutOn(32);
            Assert.Equal(new[] { 32, 33 }, Ids(_look.Clothes.AllElems));
            Assert.Equal(new[] { 10, 13 }, Ids(_look.BodyPieces));
            Assert.Equal(new[] { 33, 34 }, Ids(_customizer.AvailableClothes.GetElems(ClothingKind.Shoes)));

            // Boots replace shoes of the same kind, and piece 10 drops out.
            PutOn(34);
            Assert.Equal(new[] { 32, 34 }, Ids(_look.Clothes.AllElems));
            Assert.Equal(new[] { 13 }, Ids(_look.BodyPieces));

            // The shirt clashes with the suit and removes it. The boots then lack their needed
            // feature and go too, and correction refills trousers and shoes 33.
            PutOn(31);
            Assert.Equal(new[] { 30, 31, 33 }, Ids(_look.Clothes.AllElems));
            Assert.Equal(new[] { 12, 13 }, Ids(_look.BodyPieces));
        }

        [Theory]
        [InlineData(0L, new[] { 40 })]
        [InlineData(1L, new[] { 40 })]
        [InlineData(6L, new[] { 40, 41 })]
        public void Availability_NeedsEveryRoleBitOfTheItem_AndTheSameAvatarPrefab(long roles, int[] haircuts)
        {
            // Worked cases: roles 0 and 1 lack bit 2 of haircut 41, while roles 6 (binary 110) has
            // it. Shoes 34 stay unavailable without the suit's feature, and 35 belongs to the
            // other prefab.
            _customizer.PlayerRolesMask = roles;
            Correct();

            Assert.Equal(haircuts, Ids(_customizer.AvailableHaircuts));
            Assert.Equal(new[] { 33 }, Ids(_customizer.AvailableClothes.GetElems(ClothingKind.Shoes)));
        }

        [Fact]
        public void Predefined_EmptyTakesOne_OtherwiseWardrobeAndColoursAreCleared()
        {
            Correct(true);
            Assert.Same(_predefined, _look.PredefinedAvatars.Single());

            Change(_look, _hair);
            GetOrAddCustomColors(_look, _hair);
            _look.ColorBySpecialKind[ColorizeKind.Skin] = X;
            // Correcting again with a haircut and colours set keeps the predefined avatar but
            // clears the haircut and both colour tables.
            Correct(true);

            Assert.Same(_predefined, _look.PredefinedAvatars.Single());
            Assert.Empty(_look.Haircuts);
            Assert.Empty(_look.ColorBySpecialKind);
            Assert.Empty(_look.ColorsByItemId);
        }

        /// <summary>
        /// Adds eyes, nails, a custom Eyes colour X on haircut 40 and a Skin colour C2 to the draft
        /// outfit, so serialization carries both colour tables.
        /// </summary>
        private void DressWithColours()
        {
            Correct();
            Change(_look, _eyes);
            Change(_look, _assets._nails[0]);
            GetOrAddCustomColors(_look, _hair)[1] = X;
            _look.ColorBySpecialKind[ColorizeKind.Skin] = C2;
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void Look_RoundTripsThroughBytes(bool byIds, bool useBlendShapes)
        {
            DressWithColours();
            _look.UseBlendShapes = useBlendShapes;
            _look.BlendShapes[0] = 77;
            // Reading the bytes into a fresh look and writing that look again must give identical
            // bytes in either format.
            var bytes = byIds ? SerializeByIds(_look, _customizer) : SerializeByIndices(_look, _customizer);

            var read = new AvatarCustomizationData();
            if (byIds) DeserializeByIds(read, _customizer, bytes);
            else DeserializeByIndices(read, _customizer, bytes);

            Assert.Equal(bytes, byIds ? SerializeByIds(read, _customizer) : SerializeByIndices(read, _customizer));
            // Blend shape 77 survives only when UseBlendShapes is set. Otherwise the read look
            // holds the default for that slot.
            Assert.Equal(useBlendShapes ? 77 : AvatarsConstants.DefaultBlendShape[0], read.BlendShapes[0]);
            // C0 is the untouched Custom0 default, and X is the Eyes colour set above.
            Assert.Equal(new[] { C0, X }, read.ColorsByItemId[40]);
            Assert.Equal(C2, read.ColorBySpecialKind[ColorizeKind.Skin]);
        }

        [Fact]
        public void RestoringByIds_SkipsItemsGoneFromTheCatalogue_ThenCorrectionFillsTheirSlot()
        {
            DressWithColours();
            var bytes = SerializeByIds(_look, _customizer);
            var head = _group._heads[0];
            // Head 21 leaves the catalogue after saving, so its id no longer resolves on reading.
            _group._heads = new[] { head };

            ResetCustomization(_look);
            DeserializeByIds(_look, _customizer, bytes);
            // The missing head is skipped instead of failing the read, and the haircut's colours
            // still arrive.
            Assert.Empty(_look.Heads);
            Assert.Equal(new[] { C0, X }, _look.ColorsByItemId[40]);

            Correct();
            // Correction fills the empty slot with head 20, the only head left.
            Assert.Same(head, _look.Heads.Single());
            Assert.Equal(new[] { 30, 31, 33 }, Ids(_look.Clothes.AllElems));
        }

        [Theory]
        [InlineData("none", false)]
        [InlineData("item", true)]
        [InlineData("itemAsDefault", false)]
        [InlineData("skin", true)]
        [InlineData("eyesSpecial", false)]
        public void Visualization_ColoursComeFromSkinSpecialOrItemColours_OwnMaterialOnlyWhenChanged(string source, bool own)
        {
            _look.Haircuts.Add(_hair);
            var expected = new[] { C0, C1, C2 };
            // Worked cases: item sets custom index 1, the Eyes slot, to X. itemAsDefault only
            // creates the default custom colours. skin changes the Skin slot to X. eyesSpecial
            // sets a special Eyes colour, which is expected to leave the haircut as it was.
            if (source == "item") GetOrAddCustomColors(_look, _hair)[1] = expected[2] = X;
            if (source == "itemAsDefault") GetOrAddCustomColors(_look, _hair);
            if (source == "skin") _look.ColorBySpecialKind[ColorizeKind.Skin] = expected[1] = X;
            if (source == "eyesSpecial") _look.ColorBySpecialKind[ColorizeKind.Eyes] = X;
            var data = new AvatarVisualizationData();

            AvatarVisualizationUtil.SetFrom(data, _look);

            Assert.Equal(new short[] { 5 }, data.MaterialDataIndices);
            // An own material and colours come only when a slot differs from the colouring's
            // defaults; otherwise OwnColors is empty.
            Assert.Equal(new[] { own }, data.UseOwnMaterials);
            Assert.Equal(own ? expected : new Color[0], data.OwnColors);
        }

        [Fact]
        public void Visualization_EyesGiveTheMaterialOfEyeColourings_PredefinedReplacesItems()
        {
            _hair._meshesDataIndices = new short[] { 1 };
            _look.Haircuts.Add(_hair);
            _look.Eyes.Add(_eyes);
            var data = new AvatarVisualizationData();

            AvatarVisualizationUtil.SetFrom(data, _look);
            // With eyes worn, the materials are the eyes' 9 alone, not the haircut's 5, while the
            // haircut still supplies mesh 1.
            Assert.Equal(new short[] { 9 }, data.MaterialDataIndices);
            Assert.Equal(new short[] { 1 }, data.MeshesDataIndices);

            _look.PredefinedAvatars.Add(_predefined);
            // A predefined avatar replaces the items' output: no materials and only its mesh 7.
            AvatarVisualizationUtil.SetFrom(data, _look);
            Assert.Empty(data.MaterialDataIndices);
            Assert.Equal(new short[] { 7 }, data.MeshesDataIndices);
        }
    }
}
