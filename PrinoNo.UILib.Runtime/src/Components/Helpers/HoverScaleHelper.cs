/*
 * Swaps a target transform's local scale to the hover value when the pointer enters and back to
 * the default value when it leaves, with no animation between them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    public class HoverScaleHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Transform _transformTarget;
        [SerializeField] private Vector3 _scaleDefault = Vector3.one;
        /// <summary>
        /// The default hover value enlarges x and y by half and leaves z unchanged.
        /// </summary>
        [SerializeField] private Vector3 _scaleHover = new(1.5F, 1.5F, 1F);

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            _transformTarget.localScale = _scaleHover;
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            _transformTarget.localScale = _scaleDefault;
        }
    }
}
