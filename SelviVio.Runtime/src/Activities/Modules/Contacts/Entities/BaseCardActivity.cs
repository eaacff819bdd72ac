/*
 * Receives cards of type T from the communication system, queues them and shows them one at a
 * time. Each card is filled into a container, then the second camera records the canvas to a
 * texture, and the result is dispatched through ContactsModel with the sender id. While running,
 * the activity is also the registered ICardsProvider for T. A polling loop started on activity
 * start and cancelled on finish drains the queue.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Contacts.Components.Items;
using SelviVio.Runtime.Activities.Modules.Contacts.Model;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Interfaces;
using SelviVio.Runtime.Core.Modules.TextureRecording;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Runtime.Core.Models.Users;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Entities
{
    public abstract class BaseCardActivity<T> : ActivityWithoutSettings, ICardsProvider where T : BaseCardData, new()
    {
        int ICardsProvider.CardsCount => _cardItemPrefabs.Count;

        CardItem ICardsProvider.GetCardPrefab(int index) => GetCardPrefabImpl(index);
        
        private const int DelayMsInterval = 3000;
        
        /// <summary>
        /// Static, so there is one queue per closed type T, and business and greeting cards each
        /// get their own; it outlives activity restarts and keeps cards that arrived while the
        /// activity was stopped.
        /// </summary>
        private static readonly Queue<T> Cards = new Queue<T>(); 
        private static Camera Camera => PrinoNo.AssFramework.Runtime.App.Modules.Cameras.CamerasModule.GetCameraData(CameraKind.Second)._camera;

        [SerializeField] private Canvas _canvasCard = default;
        [SerializeField] private List<CardItem> _cardItemPrefabs = new List<CardItem>();
        [SerializeField] private CardsContainerItem _cardsContainer = default;
        
        private CancellationTokenSource _cancellation = null;
        /// <summary>
        /// True from dequeue until the recorded texture is dispatched; the loop skips dequeuing
        /// while it is set, so _lastSenderId always belongs to the card being recorded.
        /// </summary>
        private bool _isFillingCard = false;
        private int _lastSenderId = default;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            
            // Each start overwrites the provider for T; nothing here unregisters it on finish.
            ContactsModel.Register<T>(this);
            CommunicationSystem.Data.AddHandler<T>(ContactsDataHandler);
            StartCardsReceiving();
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            
            CommunicationSystem.Data.RemoveHandler<T>(ContactsDataHandler);
            StopCardsReceiving();
        }
        
        /// <summary>
        /// Wraps the index by the prefab count: with 3 prefabs, a CardIndex of 4 picks prefab 1; an
        /// empty list makes the modulo throw.
        /// </summary>
        private CardItem GetCardPrefabImpl(int index) => _cardItemPrefabs[index % _cardItemPrefabs.Count];

        private void StartCardsReceiving()
        {
            _cancellation = new CancellationTokenSource();
            
            ProcessReceiving();
        }

        private void StopCardsReceiving()
        {
            _cancellation.Cancel();
            _cancellation.Dispose();
            _cancellation = null;
            _isFillingCard = false;
        }

        private async void ProcessReceiving()
        {
            while (_cancellation != null && Application.isPlaying)
            {
                // Polls every 3000 ms; a queued card waits until input is in HUD or middle UI mode
                // and the previous card has finished recording.
                await UniTask.Delay(DelayMsInterval, cancellationToken: _cancellation.Token);
                
                if (Cards.Count > 0 && InputModule.IsHudOrMiddleUIMode && !_isFillingCard)
                {
                    ReceiveCard();
                }
            }
        }

        private void ReceiveCard()
        {
            var card = Cards.Dequeue();
            var prefab = GetCardPrefabImpl(card.CardIndex);
            
            _lastSenderId = card.SenderUserId;
            
            _isFillingCard = true;
            _cardsContainer.Fill(prefab, card, CardCompleteHandler);
        }

        /// <summary>
        /// Called by the container once the card is filled, with the size to record at.
        /// </summary>
        private void CardCompleteHandler(Vector2Int textureSize) =>
            TextureRecordingModule.Record(Camera, _canvasCard, textureSize, CardRecordedHandler);
        
        private void CardRecordedHandler()
        {
            ContactsModel.DispatchReceived<T>(_lastSenderId, TextureRecordingModule.Recorded);
            _isFillingCard = false;
        }
        
        private static void ContactsDataHandler(T data)
        {
            // Cards the current user sent are dropped, except in the editor, where they are queued
            // too.
            if (!UsersModel.IsSenderCurrentUser(data) || Application.isEditor)
            {
                Cards.Enqueue(data);
            }
        }
    }
}
