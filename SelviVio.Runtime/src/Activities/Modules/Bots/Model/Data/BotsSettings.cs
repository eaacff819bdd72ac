/*
 * Firestore-serialized settings for the bots activity, with defaults for every field. The two
 * enums are stored as bytes and exposed through typed wrapper properties. The three-element arrays
 * are read and written element by element by the settings subview, so they must keep at least
 * three entries.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Firebase.Firestore;
using SelviVio.Runtime.Activities.Modules.Bots.Model.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Bots.Model.Data {
    [FirestoreData]
    public class BotsSettings : BaseSettings {
        public const Int32 IndexDance    = 0;
        public const Int32 IndexIdle     = 1;
        public const Int32 IndexReaction = 2;
        
        // Properties

        [FirestoreProperty]
        public Int32[] AvatarsIds { get; set; } = Array.Empty<Int32>();

        /// <summary>
        /// Backing byte for BotsAvatar; the cast accepts any byte value, including values that are
        /// not a defined member.
        /// </summary>
        [FirestoreProperty]
        public Byte BotsAvatarValue { get; set; } = 1;

        /// <summary>
        /// Backing byte for BotsKind, cast without validation in the same way.
        /// </summary>
        [FirestoreProperty]
        public Byte BotsKindValue { get; set; } = 3;

        [FirestoreProperty]
        public Single ClapDuration { get; set; } = 6f;

        [FirestoreProperty]
        public Single ClapPeriod { get; set; } = 30f;

        [FirestoreProperty]
        public Single ClapSpread { get; set; } = 6f;
        
        /// <summary>
        /// Three entries; the subview edits indexes 0 to 2 in place.
        /// </summary>
        [FirestoreProperty]
        public Single[] Durations { get; set; } = { 10f, 5f, 6f };

        [FirestoreProperty]
        public Int16 NumBots { get; set; } = 100;

        /// <summary>
        /// Three components, edited in place by the subview like the extents arrays below.
        /// </summary>
        [FirestoreProperty]
        public Single[] PositionsCenter { get; set; } = { 0f, 0f, 0f };

        [FirestoreProperty]
        public Single[] PositionsExtentsMax { get; set; } = { 0.5f, 0f, 0.5f };

        [FirestoreProperty]
        public Single[] PositionsExtentsMin { get; set; } = { -0.5f, 0f, -0.5f };

        [FirestoreProperty]
        public Single PositionsPower { get; set; } = 1f;

        [FirestoreProperty]
        public Int16 PrefabIndex { get; set; } = 0;

        [FirestoreProperty]
        public Int32 RandomSeed { get; set; } = 42;

        /// <summary>
        /// Defaults to zero.
        /// </summary>
        [FirestoreProperty]
        public Int64 RolesMask { get; set; }

        /// <summary>
        /// Three integer entries, edited in place in the same way as Durations.
        /// </summary>
        [FirestoreProperty]
        public Int32[] Probabilities {get; set; } = {5, 10, 5};

        [FirestoreProperty]
        public Single SpeedMax { get; set; } = 8f;
        
        [FirestoreProperty]
        public Single SpeedMin { get; set; } = 2f;

        [FirestoreProperty]
        public Single SpeedRunning { get; set; } = 4f;

        public BotsAvatar BotsAvatar {
            get => (BotsAvatar)BotsAvatarValue;
            set => BotsAvatarValue = (Byte)value;
        }
        
        public BotsKind BotsKind {
            get => (BotsKind)BotsKindValue;
            set => BotsKindValue = (Byte)value;
        }
    }
}
