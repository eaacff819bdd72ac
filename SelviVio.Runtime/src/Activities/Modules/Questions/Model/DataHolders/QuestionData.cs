/*
 * Defines one contest question: the prefabs used to build its page, its question content, its
 * answer contents, the right answer and its score. QuestionHolder wraps it as a DataHolder so it
 * can be placed on scene objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SelviVio.Runtime.Activities.Modules.Questions.Model.Data;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Activities.Modules.Questions.Model.DataHolders
{
    [Serializable]
    public class QuestionData
    {
        [SerializeField]
        public GameObject _questionPrefab = default;
        [SerializeField]
        public GameObject _answersContainerPrefab = default;
        [SerializeField]
        public GameObject _answerPrefab = default;
        /// <summary>
        /// Zero-based position in _answers that ContestTopSubview compares with the clicked answer;
        /// a value outside the list means no answer ever scores.
        /// </summary>
        [SerializeField]
        public int _rightIndex = default;

        [SerializeField]
        public ContentData _question = new ContentData();
        [SerializeField]
        public List<ContentData> _answers = new List<ContentData>();

        /// <summary>
        /// Amount added to the total when this question is answered right; 1 unless set otherwise.
        /// </summary>
        [SerializeField]
        public float _score = 1;
    }

    public class QuestionHolder : DataHolder<QuestionData>
    {
    }
}
