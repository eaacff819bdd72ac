/*
 * Recolors every Graphic under a root object through PaletteModel while enabled and puts the
 * original colors back when disabled, in edit mode too. ActivatePalette records each graphic and
 * its original color in one pair of parallel lists. Each TextMeshPro text with a vertex gradient
 * goes into another pair together with its original gradient. RestoreOriginal walks both pairs and
 * then empties them. The lists are serialized, so recorded originals survive serialization in the
 * editor.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Runtime.Models;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    [ExecuteAlways]
    public class PaletteActivator : MonoBehaviour
    {
        /// <summary>
        /// Index i here matches index i of _originalColors.
        /// </summary>
        [SerializeField] [HideInInspector] private List<Graphic> _graphics = new List<Graphic>();
        [SerializeField] [HideInInspector] private List<Color> _originalColors = new List<Color>();
        /// <summary>
        /// Index i here matches index i of _tmpTexts, not of _graphics.
        /// </summary>
        [SerializeField] [HideInInspector] private List<VertexGradient> _originalGradients = new List<VertexGradient>();
        [SerializeField] [HideInInspector] private List<TMPro.TMP_Text> _tmpTexts = new List<TMPro.TMP_Text>();

        [SerializeField] private GameObject _gameObjectRoot;

        private void OnEnable()
        {
            // Restoring first reapplies any originals still recorded. A graphic is then never
            // recolored from an already recolored value, and its true original is the one that
            // gets saved.
            RestoreOriginal();
            ActivatePalette();
        }

        private void OnDisable()
        {
            RestoreOriginal();
        }

        private void ActivatePalette()
        {
            // Engine null check, which also catches a root that was never assigned in the inspector.
            if (_gameObjectRoot == null)
            {
                _gameObjectRoot = gameObject;
            }

            // The true flag includes inactive children, so they are recolored too.
            _gameObjectRoot.GetComponentsInChildren(true, _graphics);
            foreach (var graphic in _graphics)
            {
                var originalColor = graphic.color;
                // Colors with no palette entry come back unchanged.
                var color = PaletteModel.GetColor(originalColor);
                graphic.color = color;
                _originalColors.Add(originalColor);
                if (graphic is TMPro.TMP_Text tmpText && tmpText.enableVertexGradient)
                {
                    var originalGradient = tmpText.colorGradient;
                    var gradient = new VertexGradient
                    {
                        bottomLeft = PaletteModel.GetColor(originalGradient.bottomLeft),
                        bottomRight = PaletteModel.GetColor(originalGradient.bottomRight),
                        topLeft = PaletteModel.GetColor(originalGradient.topLeft),
                        topRight = PaletteModel.GetColor(originalGradient.topRight)
                    };

                    tmpText.colorGradient = gradient;
                    _originalGradients.Add(originalGradient);
                    // Only texts with a vertex gradient enabled are recorded here, so this pair
                    // can be shorter than the graphics pair.
                    _tmpTexts.Add(tmpText);
                }
            }
        }

        private void RestoreOriginal()
        {
            for (var i = 0; i < _graphics.Count; i++)
            {
                // The engine null check skips graphics destroyed since they were recorded.
                if (_graphics[i] != null)
                {
                    _graphics[i].color = _originalColors[i];
                }
            }

            for (var i = 0; i < _tmpTexts.Count; i++)
            {
                if (_tmpTexts[i] != null)
                {
                    _tmpTexts[i].colorGradient = _originalGradients[i];
                }
            }

            _graphics.Clear();
            _originalColors.Clear();
            _originalGradients.Clear();
            _tmpTexts.Clear();
        }
    }
}
