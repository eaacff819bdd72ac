/*
 * Fills one table row from TableRowData: the score as culture-invariant text, the time formatted
 * by StringUtil.GetTimeMmSs, and the name given to the localizer as an id.
 */
using System.Globalization;

using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;

using TMPro;

using UnityEngine;

using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Table
{
    public class TableRowItem : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _textScore;

        [SerializeField]
        private TMP_Text _textTime;

        [SerializeField]
        private TextProLocalizer _textName;

        public void Set(TableVisualizerItem.TableRowData row)
        {
            _textScore.text = row.Score.ToString(CultureInfo.InvariantCulture);
            _textTime.text = StringUtil.GetTimeMmSs(row.Time);
            // The name is a user name or a role enum name, depending on the table mode; in team
            // mode it is an empty string when the user had no role.
            _textName.ChangeId(row.Name);
        }
    }
}
