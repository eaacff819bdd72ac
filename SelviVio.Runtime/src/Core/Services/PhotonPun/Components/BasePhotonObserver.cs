/*
 * Base for components that add themselves to a PhotonView found through an IPhotonViewProvider in
 * their parents, and exchange state through it. Binding is tried on enable and again in Start,
 * then follows the provider's binding-state event. Disabling or destroying the object undoes both
 * the event subscription and the view membership. Each serialization pass writes or reads a
 * time-bucket integer first, then hands the stream to the subclass's ProcessSend or
 * ProcessReceive. ProcessFrame runs on every player-loop update while the component is enabled.
 */
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Components.Common;
using Photon.Pun;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.PhotonPun.Model.Interfaces;
// ReSharper disable PhotonViewPrefixWrong

namespace SelviVio.Runtime.Core.Services.PhotonPun.Components
{
    public abstract class BasePhotonObserver : AutoSetOnValidateMonoBehaviour, IPunObservable, IUpdateLooped
    {
        private IPhotonViewProvider _photonViewProvider;
        private PhotonView _photonView;

        /// <summary>
        /// True between a successful bind and the matching unbind; it keeps the component from
        /// being added to a view twice.
        /// </summary>
        protected bool IsPhotonViewBind { get; private set; }
        protected bool IsMine => _photonView != null && _photonView.IsMine;

        private static float MaxPhotonObserverInterval => SharedModel.EventSettings.PhotonObserverInterval;


        void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (IsPhotonViewBind || _photonView != null)
            {
                if (stream.IsWriting)
                {
                    // The view is set to UnreliableOnChange, which skips sends whose content
                    // repeats, so this counter makes the data differ at least once per interval
                    // and unchanged state is still resent; for example, Time.time 12.5 with
                    // interval 0.5 writes 25.
                    stream.SendNext((int)(Time.time / MaxPhotonObserverInterval));
                    ProcessSend(stream, info);
                }
                else
                {
                    // The reader discards the counter, but it must still be read so that the
                    // subclass starts at its own first value.
                    stream.ReceiveNext();
                    ProcessReceive(stream, info);
                }
            }
        }

        void IUpdateLooped.ProcessUpdate()
        {
            ProcessFrame();
        }


        protected virtual void OnEnable()
        {
            PlayerLoopModule.Add(this);
            BindIfNeedAndCan();
        }

        protected virtual void Start()
        {
            // This second attempt covers a provider or view that was not available yet when
            // OnEnable ran.
            BindIfNeedAndCan();
        }

        protected virtual void OnDisable()
        {
            PlayerLoopModule.Remove(this);
            UnbindIfCan();
        }

        protected virtual void OnDestroy()
        {
            UnbindIfCan();
        }


        protected virtual void HandlePhotonViewBind()
        {
        }

        protected virtual void HandlePhotonViewUnbind()
        {
        }


        private void BindIfNeedAndCan()
        {
            BindToPhotonViewProviderIfNeedAndCan();
            BindToPhotonViewIfNeedAndCan(_photonViewProvider?.PhotonView);
        }

        private void BindToPhotonViewProviderIfNeedAndCan()
        {
            if (_photonViewProvider == null)
            {
                _photonViewProvider = gameObject.GetComponentInParent<IPhotonViewProvider>();
                if (_photonViewProvider != null)
                    _photonViewProvider.OnBindingStateChanged += BindingStateChangedHandler;
            }
        }

        private void BindToPhotonViewIfNeedAndCan(PhotonView photonView)
        {
            if (IsPhotonViewBind || photonView == null) return;

            // Destroyed components compare equal to null in Unity, so their entries are dropped
            // before this one is added and the list is reordered.
            photonView.ObservedComponents.RemoveAll(o => o == null);
            photonView.ObservedComponents.Add(this);
            // Sorting by type name gives the observed list the same order on every client,
            // whenever each component bound, because each component reads in the order the
            // components were written.
            photonView.ObservedComponents.Sort(ComparisonByTypeName);
            photonView.Synchronization = ViewSynchronization.UnreliableOnChange;
            _photonView = photonView;
            IsPhotonViewBind = true;
            HandlePhotonViewBind();
        }

        private void UnbindIfCan()
        {
            UnbindFromPhotonViewProviderIfCan();
            UnbindFromPhotonViewIfCan();
        }

        private void UnbindFromPhotonViewProviderIfCan()
        {
            if (_photonViewProvider != null)
            {
                _photonViewProvider.OnBindingStateChanged -= BindingStateChangedHandler;
                _photonViewProvider = null;
            }
        }

        private void UnbindFromPhotonViewIfCan()
        {
            if (IsPhotonViewBind)
            {
                if (_photonView != null)
                {
                    _photonView.ObservedComponents.Remove(this);
                    _photonView = null;
                }

                IsPhotonViewBind = false;
                HandlePhotonViewUnbind();
            }
        }


        private void BindingStateChangedHandler()
        {
            PhotonView photonView = _photonViewProvider?.PhotonView;
            // Binds when the provider gains a view and unbinds when it loses one; if the provider
            // stays bound, nothing changes.
            if (!IsPhotonViewBind)
            {
                if (photonView != null) BindToPhotonViewIfNeedAndCan(photonView);
            }
            else if (photonView == null)
            {
                UnbindFromPhotonViewIfCan();
            }
        }


        private static int ComparisonByTypeName(Component x, Component y)
        {
            return string.CompareOrdinal(x.GetType().Name, y.GetType().Name);
        }

        protected abstract void ProcessSend(PhotonStream stream, PhotonMessageInfo info);

        protected abstract void ProcessReceive(PhotonStream stream, PhotonMessageInfo info);

        protected abstract void ProcessFrame();
    }
}
