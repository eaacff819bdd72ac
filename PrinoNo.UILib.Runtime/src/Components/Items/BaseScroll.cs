/*
 * Shared base for scroll layouts. It holds the auto-assigned ScrollRect and the spacing between
 * items that subclasses such as ArcScroll read.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    public abstract class BaseScroll : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField] [AutoSet] protected ScrollRect _scrollRect;
        [SerializeField] protected float _spacing = 10f;
    }
}
