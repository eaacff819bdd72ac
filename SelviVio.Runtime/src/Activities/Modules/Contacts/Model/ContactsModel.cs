/*
 * Static hub linking the card activities, buttons and HUD. It maps each card data type to its
 * registered provider and relays receive and send-request events tagged with that type, so
 * listeners can route by Type.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Model
{
    public static class ContactsModel
    {
        /// <summary>
        /// The last registration for a type wins; GetCardsProvider throws KeyNotFoundException for
        /// a type that was never registered.
        /// </summary>
        private static readonly Dictionary<Type, ICardsProvider> ProviderByType = new Dictionary<Type, ICardsProvider>();

        /// <summary>
        /// Starts with a no-op handler so the events are never null.
        /// </summary>
        public static event Action<Type, int, UnityEngine.Texture2D> OnReceived = (_, _, _) => { };
        public static event Action<Type, int> OnWantSend = (_, _) => { };

        public static void Register<T>(ICardsProvider provider) where T : BaseCardData
        {
            ProviderByType[typeof(T)] = provider;
        }

        public static ICardsProvider GetCardsProvider<T>() where T : BaseCardData
        {
            return ProviderByType[typeof(T)];
        }

        public static void DispatchReceived<T>(int userId, UnityEngine.Texture2D texture) where T : BaseCardData
        {
            OnReceived.SafeInvoke(typeof(T), userId, texture);
        }
        
        public static void DispatchWantSend<T>(int userId) where T : BaseCardData
        {
            OnWantSend.SafeInvoke(typeof(T), userId);
        }
    }
}
