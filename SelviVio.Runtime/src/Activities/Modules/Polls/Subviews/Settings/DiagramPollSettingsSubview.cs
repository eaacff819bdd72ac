/*
 * Edits diagram poll settings, adding the question text and an answer list entered one answer per
 * line to the shared diagram and table fields.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews.Settings
{
    public class DiagramPollSettingsSubview : BaseDiagramTableSettingsSubview<DiagramPollSettings>
    {
        [SerializeField] private TMP_InputField _inputFieldQuestion;
        [SerializeField] private TMP_InputField _inputFieldAnswers;
        
        protected override void SetDataFromUI()
        {
            base.SetDataFromUI();
            
            Data.Question = _inputFieldQuestion.text;
            // Splitting on the newline character turns each line into one answer; empty text gives
            // a single empty answer, and the Join in SetUIFromData rebuilds the same text.
            Data.Answers = _inputFieldAnswers.text.Split("\n"[0]);
        }
        
        protected override void SetUIFromData(DiagramPollSettings data)
        {
            base.SetUIFromData(data);
            
            _inputFieldQuestion.text = data.Question;
            _inputFieldAnswers.text = String.Join("\n", data.Answers);
        }
    }
}
