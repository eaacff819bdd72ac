/*
 * Shared settings editor for diagram and table polls that copies the multi-select flag and the
 * DelayBefore and QuestionTimeLimit numbers between the UI and Data. Subclasses call the base
 * methods and then handle their own fields.
 */
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Subviews.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews.Settings
{
    public abstract class BaseDiagramTableSettingsSubview<T> : BaseSettingsSubview<T> where T : BaseDiagramTableSettings, new()
    {
        [SerializeField] protected Toggle    _toggleCanSelectMany;
        [SerializeField] protected TMPro.TMP_InputField _inputFieldDelayBefore;
        [SerializeField] protected TMPro.TMP_InputField _inputFieldQuestionTimeLimit;
        
        protected override void SetDataFromUI()
        {
            Data.CanSelectMany = _toggleCanSelectMany.isOn;
            // int.Parse throws FormatException on empty or non-numeric text, so both fields must
            // hold whole numbers before saving.
            Data.DelayBefore = int.Parse(_inputFieldDelayBefore.text);
            Data.QuestionTimeLimit = int.Parse(_inputFieldQuestionTimeLimit.text);
        }
        
        protected override void SetUIFromData(T data)
        {
            _toggleCanSelectMany.isOn = data.CanSelectMany;
            _inputFieldDelayBefore.text = data.DelayBefore.ToString();
            _inputFieldQuestionTimeLimit.text = data.QuestionTimeLimit.ToString();
        }
    }
}
