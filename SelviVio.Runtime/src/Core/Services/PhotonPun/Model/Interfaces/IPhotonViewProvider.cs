/*
 * Exposes a Photon PUN PhotonView, plus an event raised when its binding state changes.
 */
using System;
using Photon.Pun;

namespace SelviVio.Runtime.Core.Services.PhotonPun.Model.Interfaces {

    public interface IPhotonViewProvider {
        PhotonView PhotonView { get; }

        event Action OnBindingStateChanged;
    }
}
