using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SelviVio.Runtime.Core.Services.Content.Model.Data;
using SelviVio.Runtime.Core.Services.PhotonPun;
using Start.Scenes;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>
    /// Registers the scenes that the program loads after the first one, and the content that names them: the event's
    /// content steps (SelviVio.Runtime/data/content-steps.json) under ContentStepsAddress, the content objects
    /// that the steps load, and each scene under the key that its step names.
    /// </summary>
    public static class LaterScenes
    {
        /// <summary>
        /// The address of the event's content steps, which the event data names (StartEventData._contentStepsAddress).
        /// </summary>
        public const string ContentStepsAddress = "ContentSteps";

        public const string PreparingScene = "PreparingApp";
        public const string AvatarsScene = "AvatarsApp";
        public const string GameScene = "GameApp";

        /// <summary>
        /// The address of the avatar catalogue (SelviVio.Runtime/data/avatars.json), a content step.
        /// </summary>
        public const string AvatarsAssetsAddress = "avatars-assets";

        [Serializable]
        class StepsFile
        {
            public List<ContentStepData> _steps = new List<ContentStepData>();
        }

        public static void Register()
        {
            Placing.AddSubstitutes();

            var steps = ScriptableObject.CreateInstance<ContentStepsObject>();
            steps.name = ContentStepsAddress;
            steps._steps.AddRange(JsonUtility.FromJson<StepsFile>(ShippedData.ReadText("content-steps.json"))._steps);
            Addressables.Register(ContentStepsAddress, steps);
            Addressables.Register(AvatarsAssetsAddress, AvatarsCatalogue.Load());

            SceneManager.Register(PreparingScene, Scenes.PreparingScene.Build);
            SceneManager.Register(AvatarsScene, Scenes.AvatarsScene.Build);
            SceneManager.Register(GameScene, Scenes.GameScene.Build);
        }

        /// <summary>
        /// Points the network service at the character prefabs of the game (its prefab list, as the first scene
        /// sets it), one for each kind of prefab that it instantiates.
        /// </summary>
        public static void SetCharacterPrefabs(PhotonPunService service)
        {
            var field = typeof(PhotonPunService).GetField("_prefabIdPairs", BindingFlags.Instance | BindingFlags.NonPublic);
            var pairs = (IList)Activator.CreateInstance(field.FieldType);
            var pairType = field.FieldType.GetGenericArguments()[0];
            foreach (PhotonPunService.PrefabIdKind kind in Enum.GetValues(typeof(PhotonPunService.PrefabIdKind)))
            {
                var pair = Activator.CreateInstance(pairType, true);
                SceneBuilder.Set(pair, "_prefab", Scenes.GameScene.CharacterPrefab(kind.ToString()));
                SceneBuilder.Set(pair, "_prefabIdKind", kind);
                pairs.Add(pair);
            }
            field.SetValue(service, pairs);
        }
    }
}
