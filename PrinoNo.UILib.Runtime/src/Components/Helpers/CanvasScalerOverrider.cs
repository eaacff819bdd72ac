/*
 * While enabled, replaces the nearest CanvasScaler's match and reference resolution with its own
 * values; the search starts at this object and goes up through its parents. It calls
 * SetState(false) on the CanvasScalerEnhancer on that scaler's object. OnDisable puts the saved
 * values back and calls SetState(true).
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    public class CanvasScalerOverrider : MonoBehaviour
    {
        [SerializeField] private float _match;
        [SerializeField] private Vector2 _referenceResolution;
        private CanvasScaler _canvasScaler;
        private CanvasScalerEnhancer _canvasScalerEnhancer;
        private float _previousMatch;
        /// <summary>
        /// Stays Vector2.zero when OnEnable found no CanvasScaler, which OnDisable reads as nothing
        /// to restore.
        /// </summary>
        private Vector2 _previousResolution = Vector2.zero;

        private void OnEnable()
        {
            _canvasScaler = GetComponentInParent<CanvasScaler>();
            _canvasScalerEnhancer = _canvasScaler != null ? _canvasScaler.GetComponent<CanvasScalerEnhancer>() : null;
            if (_canvasScaler != null)
            {
                // Saved before overwriting so OnDisable can return exactly these values.
                _previousMatch = _canvasScaler.matchWidthOrHeight;
                _previousResolution = _canvasScaler.referenceResolution;
                _canvasScaler.matchWidthOrHeight = _match;
                _canvasScaler.referenceResolution = _referenceResolution;
                _canvasScalerEnhancer.SetState(false);
            }
        }

        private void OnDisable()
        {
            if (_previousResolution != Vector2.zero && _canvasScaler != null)
            {
                _canvasScaler.matchWidthOrHeight = _previousMatch;
                _canvasScaler.referenceResolution = _previousResolution;
                _canvasScalerEnhancer.SetState(true);
            }
        }
    }
}
