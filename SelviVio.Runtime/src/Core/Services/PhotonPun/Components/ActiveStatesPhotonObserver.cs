/*
 * Mirrors which objects in a serialized list are active, sending from the writing client and
 * applying on receiving clients. Only list indices travel, so every client must hold the same
 * objects in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Core.Services.PhotonPun.Components
{
    public class ActiveStatesPhotonObserver : BasePhotonObserver
    {
        private readonly List<int> _activeIndices = new();
        [SerializeField] private List<GameObject> _gameObjects = new();

        protected override void ProcessSend(Photon.Pun.PhotonStream stream, Photon.Pun.PhotonMessageInfo info)
        {
            int activeCount = _gameObjects.Count(go => go.IsActiveSelf());
            // The count goes first so the reader knows how many indices follow; for example, four
            // objects with 1 and 3 active send 2, 1, 3.
            stream.SendNext(activeCount);

            for (int i = 0; i < _gameObjects.Count; i++)
            {
                if (_gameObjects[i].IsActiveSelf())
                    stream.SendNext(i);
            }
        }

        protected override void ProcessReceive(Photon.Pun.PhotonStream stream, Photon.Pun.PhotonMessageInfo info)
        {
            ReceiveActiveIndices(stream);
            UpdateStates();
        }

        protected override void ProcessFrame()
        {
        }

        private void ReceiveActiveIndices(Photon.Pun.PhotonStream stream)
        {
            _activeIndices.Clear();
            int count = (int)stream.ReceiveNext();
            for (int i = 0; i < count; i++)
                _activeIndices.Add((int)stream.ReceiveNext());
        }

        private void UpdateStates()
        {
            for (int i = 0; i < _gameObjects.Count; i++)
            {
                // Any object whose index was not received is turned off, so with 2, 1, 3 received,
                // objects 0 and 2 go off and 1 and 3 go on.
                bool state = _activeIndices.Contains(i);
                _gameObjects[i].EnsureState(state);
            }
        }
    }
}
