/*
 * Moves the lottery tuning values between six input fields and LotterySettings, on top of the
 * shared scoreboard fields handled by the base class. Reading and writing mirror each other field
 * by field.
 */
using System.Globalization;
using SelviVio.Runtime.Activities.Modules.Lottery.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Lottery.Subviews
{
    public class LotterySettingsSubview : BaseScoreboardSettingsSubview<LotterySettings>
    {
        [SerializeField] private TMP_InputField _inputFieldAddChance;
        [SerializeField] private TMP_InputField _inputFieldAddInterval;
        [SerializeField] private TMP_InputField _inputFieldAddMax;
        [SerializeField] private TMP_InputField _inputFieldAddMin;
        [SerializeField] private TMP_InputField _inputFieldDelayWinners;
        [SerializeField] private TMP_InputField _inputFieldWinnerMessageId;

        protected override void SetDataFromUI()
        {
            base.SetDataFromUI();
            // Chance and interval use invariant culture in both directions, so '.' is the
            // separator regardless of device locale.
            Data.AddChance = float.Parse(_inputFieldAddChance.text, CultureInfo.InvariantCulture);
            Data.AddInterval = float.Parse(_inputFieldAddInterval.text, CultureInfo.InvariantCulture);
            // short.Parse throws on empty text, non-digits or values outside -32768 to 32767. The
            // copy then stops at that field, and the fields assigned before it keep their new
            // values.
            Data.AddMax = short.Parse(_inputFieldAddMax.text);
            Data.AddMin = short.Parse(_inputFieldAddMin.text);
            Data.DelayWinners = short.Parse(_inputFieldDelayWinners.text);
            // Trimming turns whitespace-only input into an empty id, which makes LotteryActivity
            // fall back to its default winner message.
            Data.WinnerMessageId = _inputFieldWinnerMessageId.text.Trim();
        }

        protected override void SetUIFromData(LotterySettings data)
        {
            base.SetUIFromData(data);
            _inputFieldAddChance.text = data.AddChance.ToString(CultureInfo.InvariantCulture);
            _inputFieldAddInterval.text = data.AddInterval.ToString(CultureInfo.InvariantCulture);
            _inputFieldAddMax.text = data.AddMax.ToString();
            _inputFieldAddMin.text = data.AddMin.ToString();
            _inputFieldDelayWinners.text = data.DelayWinners.ToString();
            _inputFieldWinnerMessageId.text = data.WinnerMessageId;
        }
    }
}
