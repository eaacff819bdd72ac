/*
 * Publishes the serialized map popup through a static property, assigned in Awake, so other code
 * can reach it without a reference; until that Awake runs the property is null.
 */
using SelviVio.Runtime.App.Screens.Game.Popups.Map;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Popups
{
    public class GamePopups : MonoBehaviour
    {
        [SerializeField] private MapPopupSubview _mapPopup;
        public static MapPopupSubview Map { get; private set; }
        private void Awake()
        {
            // If more than one instance exists, the last one to wake overwrites the shared value.
            Map = _mapPopup;
        }
    }
}
