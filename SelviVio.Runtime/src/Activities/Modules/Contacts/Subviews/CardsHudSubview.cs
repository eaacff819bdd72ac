/*
 * Routes ContactsModel events to the matching card panels. A received card opens the received
 * subview for its type with the sender and texture, and a send request opens the send subview for
 * its type. Lookups are keyed by each subview's CardType and built once in Awake.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Contacts.Model;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    public class CardsHudSubview : BaseHudSubview
    {
        protected override void Awake()
        {
            base.Awake();

            foreach (var receivedSubview in _receivedSubviews)
            {
                // A later subview with the same CardType replaces an earlier one.
                _receivedSubviewByCardType[receivedSubview.CardType] = receivedSubview;
            }
            
            foreach (var sendSubview in _sendSubviews)
            {
                _sendSubviewByCardType[sendSubview.CardType] = sendSubview;
            }
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();

            // All card panels start hidden each time the HUD is enabled.
            _receivedSubviews.SetGameObjectsState(false);
            _sendSubviews.SetGameObjectsState(false);

            ContactsModel.OnReceived += ReceivedHandler;
            ContactsModel.OnWantSend += WantSendHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            // Unsubscribing matters because the events are static and would otherwise keep calling
            // a disabled HUD.
            ContactsModel.OnReceived -= ReceivedHandler;
            ContactsModel.OnWantSend -= WantSendHandler;
        }

        /// <summary>
        /// Throws KeyNotFoundException if no subview is listed for the card type.
        /// </summary>
        private void ReceivedHandler(Type cardType, int userId, Texture2D texture) => 
            _receivedSubviewByCardType[cardType].Show(userId, texture);

        private void WantSendHandler(Type cardType, int userId) => 
            _sendSubviewByCardType[cardType].Show(userId);
        
        private readonly Dictionary<Type, BaseCardReceivedSubview> _receivedSubviewByCardType = new Dictionary<Type, BaseCardReceivedSubview>();
        private readonly Dictionary<Type, BaseCardSendSubview> _sendSubviewByCardType = new Dictionary<Type, BaseCardSendSubview>();
        
        [SerializeField] private List<BaseCardReceivedSubview> _receivedSubviews = new List<BaseCardReceivedSubview>();
        [SerializeField] private List<BaseCardSendSubview> _sendSubviews = new List<BaseCardSendSubview>();
    }
}
