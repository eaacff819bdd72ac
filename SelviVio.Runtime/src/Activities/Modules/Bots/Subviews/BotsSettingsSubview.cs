/*
 * Editor panel that binds BotsSettings to TextMeshPro input fields and dropdowns. SetUIFromData
 * writes every value as text, with floats in invariant culture, and SetDataFromUI parses the text
 * back into Data. Dropdown listeners are added on enable and removed on disable; they show or hide
 * the input groups that apply to the chosen avatar source and bot kind. A dropdown index is mapped
 * to an enum member by its position in EnumUtil.GetValues, so the dropdown options must follow the
 * same order.
 */
using System;
using System.Globalization;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Data;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations;
using SelviVio.Runtime.Activities.Subviews.Settings;
using SelviVio.Runtime.App.Utils;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Bots.Subviews {
    public class BotsSettingsSubview : BaseSettingsSubview<BotsSettings> {
        /// <summary>
        /// Shared by Join when writing and Split when reading, so the avatar id list round-trips.
        /// </summary>
        private const string SeparatorIds = ",";
        // Fields

        [SerializeField]
        private GameObject _containerActions;
        
        [SerializeField]
        private GameObject _containerClap;
        
        [SerializeField]
        private GameObject _containerMoving;
        
        [SerializeField]
        private GameObject _containerPositions;
        
        [SerializeField]
        private TMP_Dropdown _dropdownBotsAvatar;
        
        [SerializeField]
        private TMP_Dropdown _dropdownBotsKind;
        
        [SerializeField]
        private TMP_InputField _inputAvatarsIds;
        
        [SerializeField]
        private TMP_InputField _inputClapDuration;
        
        [SerializeField]
        private TMP_InputField _inputClapPeriod;
        
        [SerializeField]
        private TMP_InputField _inputClapSpread;
        
        [SerializeField]
        private TMP_InputField _inputNumBots;
        
        [SerializeField]
        private TMP_InputField _inputPositionsPower;
        
        [SerializeField]
        private TMP_InputField _inputPrefabIndex;
        
        [SerializeField]
        private TMP_InputField _inputRandomSeed;
        
        [SerializeField]
        private TMP_InputField _inputRolesMask;
        
        [SerializeField]
        private TMP_InputField _inputSpeedMax;
        
        [SerializeField]
        private TMP_InputField _inputSpeedMin;
        
        [SerializeField]
        private TMP_InputField _inputSpeedRunning;
        
        /// <summary>
        /// The fixed-size arrays need three fields each to match the loops over indexes 0 to 2.
        /// </summary>
        [SerializeField]
        private TMP_InputField[] _inputsDurations = new TMP_InputField[3];
        
        [SerializeField]
        private TMP_InputField[] _inputsPositionsCenter = new TMP_InputField[3];
        
        [SerializeField]
        private TMP_InputField[] _inputsPositionsExtentsMax = new TMP_InputField[3];
        
        [SerializeField]
        private TMP_InputField[] _inputsPositionsExtentsMin = new TMP_InputField[3];

        [SerializeField]
        private TMP_InputField[] _inputsProbabilities = new TMP_InputField[3];
        
        // UnityBased

        protected override void OnEnable() {
            base.OnEnable();

            // Paired with RemoveListener in OnDisable so that repeated enable cycles do not stack
            // duplicate handlers.
            _dropdownBotsAvatar.onValueChanged.AddListener(BotsAvatarHandler);
            _dropdownBotsKind  .onValueChanged.AddListener(BotsKindHandler);
        }

        protected override void OnDisable() {
            base.OnDisable();
            
            _dropdownBotsAvatar.onValueChanged.RemoveListener(BotsAvatarHandler);
            _dropdownBotsKind  .onValueChanged.RemoveListener(BotsKindHandler);
        }
        
        // BaseSettingsSubview<BotsSettings>

        protected override void SetDataFromUI() {
            Data.BotsAvatar = GetBotsAvatar();
            Data.BotsKind   = GetBotsKind();
            // Pieces that fail to parse are dropped instead of throwing. Example: "3, x,7" gives
            // [3, 7], and empty text gives an empty array.
            Data.AvatarsIds = _inputAvatarsIds.text.Split(SeparatorIds).Where(s => Int32.TryParse(s, out _)).Select(int.Parse).ToArray();
            // Single.Parse throws FormatException on invalid text, which stops the method partway,
            // leaving the fields assigned before it already changed.
            Data.ClapDuration = Single.Parse(_inputClapDuration.text, CultureInfo.InvariantCulture);
            Data.ClapPeriod   = Single.Parse(_inputClapPeriod  .text, CultureInfo.InvariantCulture);
            Data.ClapSpread   = Single.Parse(_inputClapSpread  .text, CultureInfo.InvariantCulture);
            // Integer fields are parsed in the current culture; a value above 32767 throws
            // OverflowException for the Int16 fields.
            Data.NumBots = Int16.Parse(_inputNumBots.text);
            Data.PositionsPower = Single.Parse(_inputPositionsPower.text, CultureInfo.InvariantCulture);
            Data.PrefabIndex = Int16.Parse(_inputPrefabIndex.text);
            Data.RandomSeed  = Int32.Parse(_inputRandomSeed .text);
            Data.RolesMask   = Int64.Parse(_inputRolesMask  .text);
            Data.SpeedMax     = Single.Parse(_inputSpeedMax    .text, CultureInfo.InvariantCulture);
            Data.SpeedMin     = Single.Parse(_inputSpeedMin    .text, CultureInfo.InvariantCulture);
            Data.SpeedRunning = Single.Parse(_inputSpeedRunning.text, CultureInfo.InvariantCulture);

            // Values are written into the existing arrays in place, so each one in Data must have
            // at least three elements.
            for (Int32 i = 0; i < 3; i++) {
                Data.Durations[i]           = Single.Parse(_inputsDurations          [i].text, CultureInfo.InvariantCulture);
                Data.PositionsCenter[i]     = Single.Parse(_inputsPositionsCenter    [i].text, CultureInfo.InvariantCulture);
                Data.PositionsExtentsMax[i] = Single.Parse(_inputsPositionsExtentsMax[i].text, CultureInfo.InvariantCulture);
                Data.PositionsExtentsMin[i] = Single.Parse(_inputsPositionsExtentsMin[i].text, CultureInfo.InvariantCulture);
                Data.Probabilities[i]       = Int32 .Parse(_inputsProbabilities      [i].text);
            }
        }
        
        protected override void SetUIFromData(BotsSettings data) {
            _dropdownBotsAvatar.InitWith(data.BotsAvatar);
            _dropdownBotsKind  .InitWith(data.BotsKind);

            // Example: [3, 7] becomes "3,7", which the Split in SetDataFromUI reads back as the
            // same ids.
            _inputAvatarsIds.text      = String.Join(SeparatorIds, data.AvatarsIds);
            _inputClapDuration.text    = data.ClapDuration   .ToString(CultureInfo.InvariantCulture);
            _inputClapPeriod.text      = data.ClapPeriod     .ToString(CultureInfo.InvariantCulture);
            _inputClapSpread.text      = data.ClapSpread     .ToString(CultureInfo.InvariantCulture);
            _inputNumBots.text         = data.NumBots        .ToString();
            _inputPositionsPower.text  = data.PositionsPower .ToString(CultureInfo.InvariantCulture);
            _inputPrefabIndex.text     = data.PrefabIndex    .ToString();
            _inputRandomSeed.text      = data.RandomSeed     .ToString();
            _inputRolesMask.text       = data.RolesMask      .ToString();
            _inputSpeedMax.text        = data.SpeedMax       .ToString(CultureInfo.InvariantCulture);
            _inputSpeedMin.text        = data.SpeedMin       .ToString(CultureInfo.InvariantCulture);
            _inputSpeedRunning.text    = data.SpeedRunning   .ToString(CultureInfo.InvariantCulture);

            for (Int32 i = 0; i < 3; i++) {
                _inputsDurations           [i].text = data.Durations          [i].ToString(CultureInfo.InvariantCulture);
                _inputsPositionsCenter     [i].text = data.PositionsCenter    [i].ToString(CultureInfo.InvariantCulture);
                _inputsPositionsExtentsMax [i].text = data.PositionsExtentsMax[i].ToString(CultureInfo.InvariantCulture);
                _inputsPositionsExtentsMin [i].text = data.PositionsExtentsMin[i].ToString(CultureInfo.InvariantCulture);
                _inputsProbabilities       [i].text = data.Probabilities      [i].ToString();
            }
        }
        
        // Methods

        private BotsAvatar GetBotsAvatar() {
            // The dropdown value is used as an index into the enum's values, so an index past the
            // last member throws.
            return EnumUtil.GetValues<BotsAvatar>()[_dropdownBotsAvatar.value];
        }

        private BotsKind GetBotsKind() {
            return EnumUtil.GetValues<BotsKind>()[_dropdownBotsKind.value];
        }
        
        // Handlers

        private void BotsAvatarHandler(Int32 optionIndex) {
            BotsAvatar botsAvatar    = GetBotsAvatar();
            // Only the Ids modes use the id list and only the RolesMask modes use the mask; any
            // other value hides both inputs.
            Boolean    useIds        = botsAvatar == BotsAvatar.DraftIds || botsAvatar == BotsAvatar.PredefinedIds;
            Boolean    useRolesMask  = botsAvatar == BotsAvatar.DraftRolesMask || botsAvatar == BotsAvatar.PredefinedRolesMask;

            _inputAvatarsIds.gameObject.SetActive(useIds);
            _inputRolesMask .gameObject.SetActive(useRolesMask);
        }

        private void BotsKindHandler(Int32 optionIndex) {
            BotsKind botsKind         = GetBotsKind();
            // SeatClapping swaps the actions container for the clap container, Moving also shows
            // the moving container, and Moving or Stand show the positions container.
            Boolean  useClapping      = botsKind == BotsKind.SeatClapping;
            Boolean  useMoving        = botsKind == BotsKind.Moving;
            Boolean  usePositions     = botsKind == BotsKind.Moving || botsKind == BotsKind.Stand;

            _containerActions  .SetActive(!useClapping);
            _containerClap     .SetActive(useClapping);
            _containerMoving   .SetActive(useMoving);
            _containerPositions.SetActive(usePositions);
        }
    }
}
