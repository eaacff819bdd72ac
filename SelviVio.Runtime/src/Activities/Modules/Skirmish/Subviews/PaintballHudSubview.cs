/*
 * Shows a short notice naming the shooter and the player who was hit whenever hit data arrives
 * through the chat service's data events, then hides it after _delay seconds.
 */
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Subviews {
    public class PaintballHudSubview : BaseHudSubview {
        /// <summary>
        /// Seconds the notice stays visible after the most recent hit.
        /// </summary>
        [SerializeField] private float _delay = 3.0f;
        [SerializeField] private GameObject _gameObjectContainer = null;
        [SerializeField] private TMP_Text _textSenderName = null;
        [SerializeField] private TMP_Text _textOtherName = null;

        private Coroutine _coroutine = null;

        protected override void OnEnable() {
            base.OnEnable();

            // The notice starts hidden each time the subview is enabled, so one left over from
            // before a disable is not shown.
            _gameObjectContainer.SetActive(false);
            
            PhotonChatService.DataEvents.AddHandler<HitPlayerVolatileData>(BulletOtherPlayerHandler);
        }

        protected override void OnDisable() {
            base.OnDisable();

            PhotonChatService.DataEvents.RemoveHandler<HitPlayerVolatileData>(BulletOtherPlayerHandler);
        }

        private void BulletOtherPlayerHandler(HitPlayerVolatileData data) {
            string otherName = data.OtherName;
            string senderName = data.SenderName;
            // Data that lacks either name is ignored.
            if (!string.IsNullOrEmpty(otherName) && !string.IsNullOrEmpty(senderName)) {
                _gameObjectContainer.SetActive(true);
                _textOtherName.text = otherName;
                _textSenderName.text = senderName;

                // A newer hit cancels the pending hide, so the notice stays up for a full _delay
                // after the latest hit.
                CoroutinesUtil.StopIfNotNull(ref _coroutine, this);
                _coroutine = StartCoroutine(HideContainerRoutine());
            }
        }
        
        private System.Collections.IEnumerator HideContainerRoutine() {
            yield return CoroutinesUtil.GetWaitForSeconds(_delay);
            _gameObjectContainer.SetActive(false);
        }
    }
}
