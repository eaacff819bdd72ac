/*
 * Serializable content for a question or an answer: a localization text id plus optional raster
 * and vector sprites, which ContentItem.Set applies.
 */
using System;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Questions.Model.Data
{
    [Serializable]
    public class ContentData
    {
        [SerializeField]
        public string _textId = default;
        [SerializeField]
        public Sprite _spriteRaster = default;
        [SerializeField]
        public Sprite _spriteVector = default;
    }
}
