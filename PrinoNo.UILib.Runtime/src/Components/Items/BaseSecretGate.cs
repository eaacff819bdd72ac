/*
 * Base for hidden gestures that raise OnSuccessfullyPassed once a subclass detects a completed
 * gesture.
 */
using System;
using UnityEngine;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    public abstract class BaseSecretGate : MonoBehaviour
    {
        /// <summary>
        /// The empty starting handler can't be referenced from outside to unsubscribe it, so the
        /// event is never null when invoked.
        /// </summary>
        public event Action OnSuccessfullyPassed = () => { };

        protected void DispatchSuccessfullyPassed()
        {
            OnSuccessfullyPassed();
        }
    }
}
