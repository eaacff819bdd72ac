/*
 * Edits table poll settings: the shared diagram and table fields plus NumInTable, which is parsed
 * from its input field with int.Parse and throws on non-numeric text.
 */
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews.Settings
{
    public class TablePollSettingsSubview : BaseDiagramTableSettingsSubview<TablePollSettings>
    {
        [SerializeField] private TMP_InputField _inputFieldNumInTable;

        protected override void SetDataFromUI()
        {
            base.SetDataFromUI();
            Data.NumInTable = int.Parse(_inputFieldNumInTable.text);
        }

        protected override void SetUIFromData(TablePollSettings data)
        {
            base.SetUIFromData(data);
            _inputFieldNumInTable.text = data.NumInTable.ToString();
        }
    }
}
