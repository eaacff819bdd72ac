/*
 * Keeps an avatar customization consistent with a shared asset catalog and with the lists of
 * assets the customizer currently offers. Public entry points either replace one slot (body group,
 * eyes, haircut, head, nails, clothing) or rebuild the whole customization from a draft or
 * predefined avatar. Each change then runs the derived steps it needs. UpdateAvailable recomputes
 * clothing sums and refills the customizer's available lists. CorrectItems drops clothes whose
 * feature requirements are unmet, adds missing shoes, top and bottom, and fits body pieces over
 * body parts that clothes leave uncovered. Per-item colour arrays come from PoolArrays and are
 * released whenever their item leaves the customization. InitCustomizer must run first, because
 * most paths read customizer.AvatarsAssets.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Constants;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Utils
{
    public static class AvatarCustomizationUtil
    {
        /// <summary>
        /// Mask that FitBodyPieces intersects with the uncovered parts to get the head region that
        /// needs a body piece.
        /// </summary>
        private const BodyParts AllHead = (BodyParts)0xFC00;

        public static void Change(AvatarCustomizationData customization, AvatarCustomizerData customizer, AvatarsAssetsData.BodyGroupData bodyGroup)
        {
            // Set also refreshes PrefabIndex; the available lists are rebuilt only afterwards, so
            // that they can be filtered against the new group.
            Set(customization, customizer, bodyGroup);
            UpdateAvailable(customization, customizer);
        }

        public static void Change(AvatarCustomizationData customization, AvatarsAssetsData.EyesData eyes)
        {
            Change(customization, customization.Eyes, eyes);
            // Dropping the special-kind colour for Eyes lets the new eyes use their own colours
            // instead of an override left by the previous ones.
            customization.ColorBySpecialKind.Remove(ColorizeKind.Eyes);
        }

        public static void Change(AvatarCustomizationData customization, AvatarsAssetsData.HaircutData haircut)
        {
            Change(customization, customization.Haircuts, haircut);
        }

        public static void Change(AvatarCustomizationData customization, AvatarsAssetsData.HeadData head)
        {
            // Blend shapes are applied before the swap, and only for the kinds in
            // BlendShapesHeadAll, so body blend shapes keep their values.
            ApplyBlendShapes(customization, head._blendShapes, AvatarsConstants.BlendShapesHeadAll);
            Change(customization, customization.Heads, head);
        }

        public static void Change(AvatarCustomizationData customization, AvatarsAssetsData.NailsData nails)
        {
            Change(customization, customization.Nails, nails);
            customization.ColorBySpecialKind.Remove(ColorizeKind.Nails);
        }

        /// <summary>
        /// Predefined mode fills or keeps one predefined avatar and clears the wardrobe; wardrobe
        /// mode does the reverse. Both end with UpdatePrefabIndex, so PrefabIndex matches whatever
        /// prefab the chosen branch left.
        /// </summary>
        public static void CorrectCustomization(AvatarCustomizationData customization, AvatarCustomizerData customizer, bool usePredefined)
        {
            if (usePredefined)
            {
                CorrectCustomizationPredefined(customization, customizer);
            }
            else
            {
                CorrectCustomizationWardrobe(customization, customizer);
            }

            UpdatePrefabIndex(customization, customizer);
        }

        /// <summary>
        /// Lazily creates the editable colour array for an item and keys it by item id, so repeated
        /// calls return the same pooled array until ResetColorsFor or ResetColors releases it. The
        /// array length is the item's number of custom colorize kinds, and it starts as a copy of
        /// that many default colours; Array.Copy throws if _customDefaultColors is shorter than
        /// that.
        /// </summary>
        public static Color[] GetOrAddCustomColors(AvatarCustomizationData customization, AvatarsAssetsData.BaseAvatarItemData item)
        {
            customization.ColorsByItemId.TryGetValue(item._id, out Color[] colors);

            if (colors == null)
            {
                colors = PoolArrays<Color>.Get(item._customColorizeKinds.Length);
                customization.ColorsByItemId[item._id] = colors;
                Array.Copy(item._customDefaultColors, colors, colors.Length);
            }

            return colors;
        }

        public static void InitCustomizer(AvatarCustomizationData customization, AvatarCustomizerData customizer, AvatarsAssetsData data)
        {
            // Every later call that reads customizer.AvatarsAssets depends on this assignment, so
            // this method has to run before any other method here.
            customizer.AvatarsAssets = data;
            UpdateAvailable(customization, customizer);
        }

        public static void PutOn(AvatarCustomizationData customization, AvatarCustomizerData customizer, AvatarsAssetsData.ClothingData clothing)
        {
            // Clears every kind that conflicts with the new clothing (for example a Suit clears
            // Top and Bottom) and releases their colours before adding it.
            RemoveByKind(clothing._clothingKind, customization);
            customization.Clothes.Add(clothing._clothingKind, clothing);
            // Putting on clothing can change the covered body parts and the available features, so
            // clothes are re-validated and body pieces refitted.
            CorrectItems(customization, customizer);
        }

        public static void ResetCustomization(AvatarCustomizationData customization)
        {
            // Passing false skips per-item colour release; ResetColors below releases every pooled
            // array at once, which covers those items too.
            ResetPredefined(customization, false);
            ResetWardrobe(customization, false);
            ResetColors(customization);

            customization.UseBlendShapes = true;
        }

        public static void SetFrom(AvatarCustomizationData customization, AvatarCustomizerData customizer, AvatarsAssetsData.DraftAvatarData draft)
        {
            ResetCustomization(customization);

            // The draft's body group index is used directly, and Set fixes the prefab that the
            // later availability filters compare against.
            Set(customization, customizer, customizer.AvatarsAssets._bodyGroups[draft._bodyGroupIndex]);

            ApplyBlendShapes(customization, draft._blendShapes, AvatarsConstants.BlendShapesUsed);

            // Body pieces and heads come from the customization's group collections, while
            // haircuts and clothes come from the global asset lists; indices that HasElementAt
            // rejects are skipped. The available lists are not refreshed here, so callers must run
            // UpdateAvailable afterwards.
            AddToItems(customization.BodyPieces, customization.GroupBodyPieces, draft._bodyPiecesIndices);
            AddToItems(customization.Haircuts, customizer.AvatarsAssets._haircuts, draft._haircutIndices);
            AddToItems(customization.Heads, customization.GroupHeads, draft._headIndices);
            AddToItems(customization.Clothes, customizer.AvatarsAssets._clothes, draft._clothesIndices);
        }

        public static void SetFrom(AvatarCustomizationData customization, AvatarCustomizerData customizer, AvatarsAssetsData.PredefinedAvatarData predefined)
        {
            ResetCustomization(customization);

            customization.PredefinedAvatars.Add(predefined);
            customization.UseBlendShapes = predefined._useBlendShapes;

            // With blend shapes disabled the predefined values are not copied, and
            // ResetCustomization does not touch the BlendShapes array.
            if (customization.UseBlendShapes)
            {
                ApplyBlendShapes(customization, predefined._blendShapes, AvatarsConstants.BlendShapesUsed);
            }

            UpdatePrefabIndex(customization, customizer);
        }

        /// <summary>
        /// The order matters: the sums must be recomputed before refilling, because clothing
        /// availability checks SumClothesFeatures.
        /// </summary>
        public static void UpdateAvailable(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            ResetAvailable(customizer);
            RecalculateClothesSum(customization);
            AddAvailable(customization, customizer);
        }

        private static void AddAvailable(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            var all = customizer.AvatarsAssets;
            var bodyPieces = customization.GroupBodyPieces;
            var heads = customization.GroupHeads;

            var availableBodyPieces = customizer.AvailableBodyPieces;
            var availableClothes = customizer.AvailableClothes;
            var availableDraftAvatars = customizer.AvailableDraftAvatars;
            var availableEyes = customizer.AvailableEyes;
            var availableHaircuts = customizer.AvailableHaircuts;
            var availableHeads = customizer.AvailableHeads;
            var availableNails = customizer.AvailableNails;
            var availablePredefinedAvatars = customizer.AvailablePredefinedAvatars;

            // Body pieces and heads come from the current group collections. Draft and predefined
            // avatars are filtered by roles only, not by prefab. Eyes, haircuts and nails need
            // both a matching prefab and matching roles.
            AddAvailable(availableBodyPieces, bodyPieces, customization, customizer, IsAvailable);
            AddAvailable(availableDraftAvatars, all._draftAvatars, customization, customizer, IsAvailableByRoles);
            AddAvailable(availableEyes, all._eyes, customization, customizer, IsAvailable);
            AddAvailable(availableHaircuts, all._haircuts, customization, customizer, IsAvailable);
            AddAvailable(availableHeads, heads, customization, customizer, IsAvailable);
            AddAvailable(availableNails, all._nails, customization, customizer, IsAvailable);
            AddAvailable(availablePredefinedAvatars, all._predefinedAvatars, customization, customizer, IsAvailableByRoles);
            // Clothes use the map overload so each one is stored under its clothing kind and also
            // has to pass the feature check.
            AddAvailable(availableClothes, all._clothes, customization, customizer);
        }

        private static void AddAvailable<T>(ICollection<T> to, IEnumerable<T> all, AvatarCustomizationData customization, AvatarCustomizerData customizer, Func<T, AvatarCustomizationData, AvatarCustomizerData, bool> filter)
        {
            foreach (var i in all)
            {
                if (filter(i, customization, customizer))
                {
                    to.Add(i);
                }
            }
        }

        private static void AddAvailable(AvatarsAssetsData.ClothesMap to, IEnumerable<AvatarsAssetsData.ClothingData> all, AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            foreach (var i in all)
            {
                if (IsAvailable(i, customization, customizer))
                {
                    to.Add(i._clothingKind, i);
                }
            }
        }

        private static void AddClothingIfHasNot(ClothingKind kind, AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            // The random pick comes from the available clothes of the missing kind.
            // UpdateAvailable then reruns, so the next kind is filtered against the features the
            // new clothing adds.
            if (customization.Clothes.HasElems(kind) == false)
            {
                var clothing = customizer.AvailableClothes.GetElems(kind).GetRandomFrom();
                customization.Clothes.Add(kind, clothing);

                UpdateAvailable(customization, customizer);
            }
        }

        private static void AddMissingClothes(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            // Shoes are always ensured. Top and bottom are only ensured when no suit is worn,
            // because a suit takes the place of both.
            AddClothingIfHasNot(ClothingKind.Shoes, customization, customizer);

            if (customization.Clothes.HasElems(ClothingKind.Suit) == false)
            {
                AddClothingIfHasNot(ClothingKind.Bottom, customization, customizer);
                AddClothingIfHasNot(ClothingKind.Top, customization, customizer);
            }
        }

        /// <summary>
        /// Indices are shorts taken from draft data. Duplicate indices add the same item again.
        /// </summary>
        private static void AddToItems<T>(ICollection<T> items, IReadOnlyList<T> all, IEnumerable<short> indices) where T : AvatarsAssetsData.BaseAvatarItemData
        {
            foreach (var index in indices)
            {
                if (all.HasElementAt(index))
                {
                    items.Add(all[index]);
                }
            }
        }

        private static void AddToItems(AvatarsAssetsData.ClothesMap map, IReadOnlyList<AvatarsAssetsData.ClothingData> all, IEnumerable<short> indices)
        {
            foreach (var index in indices)
            {
                if (all.HasElementAt(index))
                {
                    var item = all[index];
                    var kind = item._clothingKind;
                    map.Add(kind, item);
                }
            }
        }

        private static void ApplyBlendShapes(AvatarCustomizationData customization, byte[] values, IEnumerable<BlendShapesKind> blendShapes)
        {
            // A values array of the wrong length is replaced by the defaults as a whole, so a
            // partly sized array is never read.
            if (values.Length != AvatarsConstants.NumBlendShapes)
            {
                values = AvatarsConstants.DefaultBlendShape;
            }

            foreach (var shape in blendShapes)
            {
                // The enum value doubles as the array index. For example, a shape whose value is 3
                // copies values[3] into BlendShapes[3], and shapes not in the list keep their
                // current values.
                var shapeIndex = (int)shape;
                customization.BlendShapes[shapeIndex] = values[shapeIndex];
            }
        }

        /// <summary>
        /// Keeps a slot to at most one item: colours of every replaced item are released and the
        /// slot is cleared. Passing null leaves the slot empty.
        /// </summary>
        private static void Change<T>(AvatarCustomizationData customization, ICollection<T> items, T item) where T : AvatarsAssetsData.BaseAvatarItemData
        {
            foreach (var i in items)
            {
                ResetColorsFor(customization, i);
            }

            items.Clear();

            if (item != null)
            {
                items.Add(item);
            }
        }

        private static void CorrectCustomizationPredefined(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            var isCustomizationEmpty = customization.PredefinedAvatars.Count == 0;

            if (isCustomizationEmpty)
            {
                var available = customizer.AvailablePredefinedAvatars;
                // Picks from AvailablePredefinedAvatars, so that list must already have been
                // filled by UpdateAvailable.
                var predefined = available.GetRandomFrom();
                SetFrom(customization, customizer, predefined);
            }
            else
            {
                // A predefined avatar already exists, so any wardrobe items and their colours,
                // plus all special-kind colours, are dropped.
                ResetWardrobe(customization, true);
                customization.ColorBySpecialKind.Clear();
            }
        }

        private static void CorrectCustomizationWardrobe(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            var isCustomizationEmpty = customization.BodyGroups.Count == 0;

            if (isCustomizationEmpty)
            {
                var draftAvailable = customizer.AvailableDraftAvatars;
                var draft = draftAvailable.GetRandomFrom();
                SetFrom(customization, customizer, draft);
                // SetFrom changes the body group, prefab and clothes without refreshing
                // availability, so the lists are rebuilt here before CorrectItems uses them.
                UpdateAvailable(customization, customizer);
            }
            else
            {
                ResetPredefined(customization, true);
                // Availability is refreshed before the random picks, so that heads and haircuts
                // are drawn from lists that match the current group and prefab.
                UpdateAvailable(customization, customizer);

                if (customization.Heads.Count == 0)
                {
                    var headsAvailable = customizer.AvailableHeads;
                    var headsRandom = headsAvailable.GetRandomFrom();
                    Change(customization, headsRandom);
                }

                if (customization.Haircuts.Count == 0)
                {
                    var haircutsAvailable = customizer.AvailableHaircuts;
                    var haircutRandom = haircutsAvailable.GetRandomFrom();
                    Change(customization, haircutRandom);
                }
            }

            CorrectItems(customization, customizer);
        }

        /// <summary>
        /// Body pieces are always rebuilt from scratch. Clothes with unmet features go first, then
        /// availability and the sums are refreshed so that the missing clothes are added against
        /// the right features. Fitting comes last, because it needs the final SumBodyParts.
        /// </summary>
        private static void CorrectItems(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            customization.BodyPieces.Clear();
            RemoveByFeatures(customization);
            UpdateAvailable(customization, customizer);
            AddMissingClothes(customization, customizer);
            FitBodyPieces(customization, customizer);
        }

        private static void FitBodyPieces(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            // Bits set here are body parts no worn clothing covers. Each of the three regions then
            // gets at most one best-fitting body piece.
            var uncovered = ~customization.SumBodyParts;
            var uncoveredHead = AllHead & uncovered;
            var uncoveredLegs = BodyParts.AllLegs & uncovered;
            var uncoveredTorso = BodyParts.AllTorso & uncovered;

            FitBodyPiece(uncoveredHead, customization, customizer);
            FitBodyPiece(uncoveredLegs, customization, customizer);
            FitBodyPiece(uncoveredTorso, customization, customizer);
        }

        /// <summary>
        /// Chooses the available body piece that covers every required bit and whose required
        /// clothes features are met, preferring the fewest extra bits. Example: if A|B is required,
        /// a piece covering A|B|C (1 extra) loses to one covering exactly A|B (0 extra). Ties keep
        /// the first piece found, an empty requirement adds nothing, and no piece is added when
        /// none qualifies.
        /// </summary>
        private static void FitBodyPiece(BodyParts requires, AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            if (requires == 0)
            {
                return;
            }

            AvatarsAssetsData.BodyPieceData res = null;
            var min = int.MaxValue;

            foreach (var bodyPiece in customizer.AvailableBodyPieces)
            {
                if (HasEnoughBodyParts(requires, bodyPiece) == false)
                {
                    continue;
                }

                if (HasEnoughFeatures(bodyPiece._requiresClothesFeatures, customization) == false)
                {
                    continue;
                }

                var extraParts = ~requires & bodyPiece._bodyParts;
                var count = BitMaskUtil.CountBits((int)extraParts);

                if (count < min)
                {
                    min = count;
                    res = bodyPiece;
                }
            }

            if (res != null)
            {
                customization.BodyPieces.Add(res);
            }
        }

        private static bool HasEnoughBodyParts(BodyParts requires, AvatarsAssetsData.BaseAvatarItemData bodyPiece)
        {
            // Superset test: the piece has to cover every required bit, and extra bits are
            // allowed.
            return (requires & bodyPiece._bodyParts) == requires;
        }

        private static bool HasEnoughFeatures(ClothesFeatures requires, AvatarCustomizationData customization)
        {
            // An empty requirement always passes; otherwise every required feature has to be
            // present in the current clothing sum.
            return (requires & customization.SumClothesFeatures) == requires;
        }

        private static bool HasEnoughRoles<T>(T i, AvatarCustomizerData customizer) where T : AvatarsAssetsData.BaseItemData
        {
            // The item's role mask has to be a subset of the customizer's roles, so an item with
            // mask 0 is available to every role set.
            return (i._playerRolesMask & customizer.PlayerRolesMask) == i._playerRolesMask;
        }

        private static bool HasSuitableAvatar<T>(T i, AvatarCustomizationData customization) where T : AvatarsAssetsData.BaseAvatarItemData
        {
            return i._avatarPrefab == customization.AvatarPrefab;
        }

        private static bool IsAvailable(AvatarsAssetsData.ClothingData i, AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            // The explicit type argument selects the generic overload. Without it the call would
            // bind to this non-generic overload again and recurse forever.
            return HasEnoughFeatures(i._requiresClothesFeatures, customization) && IsAvailable<AvatarsAssetsData.ClothingData>(i, customization, customizer);
        }

        private static bool IsAvailable<T>(T i, AvatarCustomizationData customization, AvatarCustomizerData customizer) where T : AvatarsAssetsData.BaseAvatarItemData
        {
            return HasSuitableAvatar(i, customization) && IsAvailableByRoles(i, customization, customizer);
        }

        /// <summary>
        /// The customization parameter is unused; it is kept so the method fits the same filter
        /// delegate shape as IsAvailable.
        /// </summary>
        private static bool IsAvailableByRoles<T>(T i, AvatarCustomizationData customization, AvatarCustomizerData customizer) where T : AvatarsAssetsData.BaseItemData
        {
            return HasEnoughRoles(i, customizer);
        }

        /// <summary>
        /// Both sums are rebuilt from zero by OR-ing every worn clothing, so removed clothes no
        /// longer contribute.
        /// </summary>
        private static void RecalculateClothesSum(AvatarCustomizationData customization)
        {
            customization.SumBodyParts = (BodyParts)0;
            customization.SumClothesFeatures = (ClothesFeatures)0;

            foreach (var i in customization.Clothes.AllElems)
            {
                customization.SumBodyParts |= i._bodyParts;
                customization.SumClothesFeatures |= i._clothesFeatures;
            }
        }

        private static void RemoveByFeatures(AvatarCustomizationData customization)
        {
            // Removals repeat until a whole pass removes nothing, because dropping one clothing
            // can remove a feature another needs. Example: A provides F but requires G, which
            // nothing provides, and B requires F. Pass 1 removes A, while B still passes because
            // the sum was computed with A. Pass 2 recomputes and removes B, and pass 3 removes
            // nothing and exits.
            for (var currentRemoval = 0; ; currentRemoval = 0)
            {
                RecalculateClothesSum(customization);
                var clothes = customization.Clothes.AllElems;

                // Iterating backwards keeps the indices of unvisited entries valid after RemoveAt.
                for (var i = clothes.Count - 1; i >= 0; i--)
                {
                    var clothing = clothes[i];

                    if (HasEnoughFeatures(clothing._requiresClothesFeatures, customization))
                    {
                        continue;
                    }

                    ResetColorsFor(customization, clothing);
                    customization.Clothes.RemoveAt(i);
                    currentRemoval++;
                }

                if (currentRemoval <= 0)
                {
                    break;
                }
            }
        }

        private static void RemoveByKind(AvatarCustomizationData customization, ClothingKind kindToRemove)
        {
            var toRemove = customization.Clothes.GetElems(kindToRemove);

            foreach (var i in toRemove)
            {
                ResetColorsFor(customization, i);
            }

            customization.Clothes.Clear(kindToRemove);
        }

        private static void RemoveByKind(ClothingKind putOnKind, AvatarCustomizationData customization)
        {
            for (var kindIndex = 0; kindIndex < AvatarsConstants.NumClothingKinds; kindIndex++)
            {
                var kind = (ClothingKind)kindIndex;

                // Conflict table: Bottom or Top clears Suit and itself, Suit clears Bottom, Top
                // and itself, and any other kind clears only itself.
                var needRemove = putOnKind switch
                {
                    ClothingKind.Bottom => kind == ClothingKind.Suit || kind == putOnKind,
                    ClothingKind.Suit => kind == ClothingKind.Bottom || kind == ClothingKind.Top || kind == putOnKind,
                    ClothingKind.Top => kind == ClothingKind.Suit || kind == putOnKind,
                    _ => kind == putOnKind,
                };

                if (needRemove)
                {
                    RemoveByKind(customization, kind);
                }
            }
        }

        private static void ResetAvailable(AvatarCustomizerData customizer)
        {
            customizer.AvailableBodyPieces.Clear();
            customizer.AvailableDraftAvatars.Clear();
            customizer.AvailableEyes.Clear();
            customizer.AvailableHaircuts.Clear();
            customizer.AvailableHeads.Clear();
            customizer.AvailableNails.Clear();
            customizer.AvailablePredefinedAvatars.Clear();
            customizer.AvailableClothes.ClearAll();
        }

        private static void ResetColors(AvatarCustomizationData customization)
        {
            foreach (var colors in customization.ColorsByItemId.Values)
            {
                // Each pooled colour array goes back to the pool before the maps are cleared, so
                // no array stays referenced by a cleared entry.
                PoolArrays<Color>.Release(colors, false);
            }

            customization.ColorBySpecialKind.Clear();
            customization.ColorsByItemId.Clear();
        }

        private static void ResetColorsFor(AvatarCustomizationData customization, AvatarsAssetsData.BaseItemData item)
        {
            // Items that never got custom colours have no entry and are skipped.
            if (customization.ColorsByItemId.TryGetValue(item._id, out var colors))
            {
                PoolArrays<Color>.Release(colors, false);
                customization.ColorsByItemId.Remove(item._id);
            }
        }

        private static void ResetItems<T>(AvatarCustomizationData customization, ICollection<T> items, bool toResetColors) where T : AvatarsAssetsData.BaseItemData
        {
            if (toResetColors)
            {
                foreach (var i in items)
                {
                    ResetColorsFor(customization, i);
                }
            }

            items.Clear();
        }

        private static void ResetPredefined(AvatarCustomizationData customization, bool toResetColors)
        {
            ResetItems(customization, customization.PredefinedAvatars, toResetColors);
        }

        private static void ResetWardrobe(AvatarCustomizationData customization, bool toResetColors)
        {
            ResetItems(customization, customization.BodyGroups, toResetColors);
            ResetItems(customization, customization.BodyPieces, toResetColors);
            ResetItems(customization, customization.Eyes, toResetColors);
            ResetItems(customization, customization.Haircuts, toResetColors);
            ResetItems(customization, customization.Heads, toResetColors);
            ResetItems(customization, customization.Nails, toResetColors);
            // The explicit type argument makes the generic ResetItems work over the clothes map as
            // a collection of ClothingData.
            ResetItems<AvatarsAssetsData.ClothingData>(customization, customization.Clothes, toResetColors);
        }

        private static void Set(AvatarCustomizationData customization, AvatarCustomizerData customizer, AvatarsAssetsData.BodyGroupData bodyGroup)
        {
            customization.BodyGroups.Clear();
            customization.BodyGroups.Add(bodyGroup);
            UpdatePrefabIndex(customization, customizer);
        }

        private static void UpdatePrefabIndex(AvatarCustomizationData customization, AvatarCustomizerData customizer)
        {
            var holder = customization.AvatarPrefab;
            var prefabs = customizer.AvatarsAssets._avatarPrefabs;
            // Array.IndexOf gives -1 when the prefab is not in the catalog, so PrefabIndex then
            // becomes -1.
            customization.PrefabIndex = (short)Array.IndexOf(prefabs, holder);
        }
    }
}
