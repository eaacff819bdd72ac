/*
 * Identifies one user's video stream in a channel and carries the texture to show, its flip modes
 * and the communication kind. Equality and hashing use only the channel name, user id and video
 * kind, so a new texture or flip for the same stream still compares equal to the old value.
 */
using System;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Enumerations;


namespace SelviVio.Runtime.Core.Models.Communication.VO
{
    public readonly struct UserVideo : IEquatable<UserVideo>
    {
        public readonly int UserId;
        public readonly Texture Texture;
        public readonly FlipModes FlipModes;
        public readonly CommunicationKind Kind;
        public readonly UserVideoKind VideoKind;

        /// <summary>
        /// Private and used only for identity in Equals and GetHashCode.
        /// </summary>
        private readonly string _channelName;


        public UserVideo
        (
            string                channelName,
            int                   userId,
            Texture               texture,
            FlipModes             flipModes,
            CommunicationKind     kind,
            UserVideoKind         videoKind)
        {
            _channelName = channelName;
            UserId = userId;
            Texture = texture;
            FlipModes = flipModes;
            Kind = kind;
            VideoKind = videoKind;
        }


        /// <summary>
        /// Texture, FlipModes and Kind are ignored, so two values differing only in those count as
        /// the same video.
        /// </summary>
        public bool Equals (UserVideo other) =>
            UserId == other.UserId && VideoKind == other.VideoKind && _channelName == other._channelName;

        public override bool Equals (object obj)
        {
            if (obj is UserVideo other) return Equals(other);

            return false;
        }

        /// <summary>
        /// Uses the same three fields as Equals, with VideoKind cast to int, so equal values hash
        /// equally.
        /// </summary>
        public override int GetHashCode () => HashCode.Combine(_channelName, UserId, (int)VideoKind);
    }
}
