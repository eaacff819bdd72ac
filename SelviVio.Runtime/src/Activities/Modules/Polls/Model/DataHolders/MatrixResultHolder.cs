/*
 * Pairs a result index with the answer list that selects it. IsSuitable compares given answers to
 * that list with CollectionsUtil.AreEquals, and MatrixResultHolder wraps this type in a
 * DataHolder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders
{
    [Serializable]
    public class MatrixResultData
    {
        public bool IsSuitable(IReadOnlyList<int> answers) => CollectionsUtil.AreEquals(_answers, answers);

        [SerializeField] public int    _resultIndex;
        [SerializeField] public int[]  _answers = Array.Empty<int>();
        
    }
    
    public class MatrixResultHolder : DataHolder<MatrixResultData> {}
}
