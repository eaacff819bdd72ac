/*
 * Serializable map settings exposed to the config system through MapConfigHolder. They cover an
 * optional custom prefab, the camera angles, the texture height, the world bounds and a flag for
 * the you-are-here marker.
 */
using System;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.Configs
{
    [Serializable]
    public class MapConfig
    {
        [SerializeField]
        [Header("If we want custom instead, we can use:")]
        public GameObject _customMapPrefab;

        /// <summary>
        /// A custom prefab is used whenever one is assigned.
        /// </summary>
        public bool UseCustom => _customMapPrefab != null;

        /// <summary>
        /// Defaults to a 90 degree rotation around X.
        /// </summary>
        [SerializeField]
        public Vector3 _cameraEulerAngles = Vector3.right * 90f;
        [SerializeField]
        public int _mapTextureHeight = 1024;

        /// <summary>
        /// Given as center and size. With the defaults, X spans from -170 to 730, Y from -200 to
        /// 300 and Z from -120 to 680.
        /// </summary>
        [SerializeField]
        public Bounds _mapBounds = new Bounds(new Vector3(280f, 50f, 280f), new Vector3(900f, 500f, 800f));
        [SerializeField]
        public bool _showYouHere = true;
    }

    public class MapConfigHolder : ConfigHolder<MapConfig>
    {
    }
}
