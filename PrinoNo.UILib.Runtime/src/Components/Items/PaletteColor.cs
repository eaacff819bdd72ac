/*
 * Adds one key-to-value entry to the shared palette each time it is enabled. Nothing removes the
 * entry on disable, and a later entry with the same key replaces it.
 */
using UnityEngine;
using PrinoNo.UILib.Runtime.Models;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    [ExecuteAlways]
    public class PaletteColor : MonoBehaviour
    {
        [SerializeField] private Color _colorKey = Color.white;
        [SerializeField] private Color _colorValue = Color.white;

        private void OnEnable()
        {
            PaletteModel.RegisterColor(_colorKey, _colorValue);
        }
    }
}
