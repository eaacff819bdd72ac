/*
 * Serializable pictures poll: a question string and picture answers, each holding a sprite and its
 * result string.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common
{
    [Serializable]
    public class PicturesPollData
    {
        [SerializeField]
        public string _question = string.Empty;

        [SerializeField]
        public List<PictureAnswer> _pictureAnswers = new List<PictureAnswer>();

        [Serializable]
        public class PictureAnswer
        {
            [SerializeField]
            public Sprite _sprite;

            [SerializeField]
            public string _result;
        }
    }
}
