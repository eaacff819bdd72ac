/*
 * Hosts one card instance inside a container. Fill instantiates the prefab under
 * _transformContainer and fills it. Enabling schedules the card to scale into its parent on the
 * next frame, and disabling destroys the card so it must be filled again.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Components.Items {
    public class CardsContainerItem : UnityEngine.MonoBehaviour {
        [UnityEngine.SerializeField] private UnityEngine.Transform _transformContainer;

        private CardItem CardItem { get; set; }

        public void Fill(CardItem prefab, SelviVio.Runtime.Activities.Modules.Contacts.Model.Data.BaseCardData data, System.Action<Vector2Int> onComplete) {
            CardItem = UnityEngine.Object.Instantiate(prefab, _transformContainer);
            CardItem.FillWith(data, onComplete);
        }

        private void OnEnable() {
            // CardItem must already be set here, because the method group is bound to it when this
            // line runs. The scale fit is deferred one frame, so it uses the rects as they stand a
            // frame later.
            CoroutinesUtil.CallNextFrame(this, CardItem.FitInParentByScale);
        }

        private void OnDisable() {
            // Destroying the card and clearing the reference means a later Fill starts from a
            // fresh instance.
            if (CardItem != null) {
                UnityEngine.Object.Destroy(CardItem.gameObject);
                CardItem = null;
            }
        }
    }
}
