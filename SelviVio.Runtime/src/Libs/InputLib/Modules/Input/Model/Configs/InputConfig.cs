using System;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;

namespace SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Configs
{
    /// <summary>
    /// Speeds are in units per second; with the defaults only the boosted speed reaches running.
    /// </summary>
    [Serializable]
    public class InputConfig
    {
        [SerializeField]
        public float _moveSpeed = 2f;

        [SerializeField]
        public float _boostedSpeed = 4f;

        [SerializeField]
        public float _minRunningSpeed = 3f;

        /// <summary>
        /// Degrees per second of turning at full turn input.
        /// </summary>
        [SerializeField]
        public float _angleSpeed = 90f;

        /// <summary>
        /// Degrees of spin for a drag over the whole screen height.
        /// </summary>
        [SerializeField]
        public float _spinByScreenDrag = 180f;

        /// <summary>
        /// Zoom per scroll step, and per pinch over the whole screen height.
        /// </summary>
        [SerializeField]
        public float _zoomByScroll = 0.1f;
        [SerializeField]
        public float _zoomByPinch = 1f;

        /// <summary>
        /// A press released within this part of the screen height from where it began is a tap.
        /// </summary>
        [SerializeField]
        public float _maxTapRelativeDistance = 0.02f;
    }

    public class InputConfigHolder : ConfigHolder<InputConfig>
    {
    }
}
