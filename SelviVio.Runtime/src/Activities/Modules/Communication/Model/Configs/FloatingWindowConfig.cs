/*
 * Serializable size settings for the floating screen-share window read by
 * FloatingScreenShareSubview, with a ConfigHolder subclass for it.
 */
using System;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Config.Model.Configs;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Configs
{
    [Serializable]
    public class FloatingWindowConfig
    {
        [SerializeField]
        public Vector2 _defaultPanelAspectRatio = new Vector2(300, 40f);

        [SerializeField]
        public float _defaultWidth = 0.15f;

        [SerializeField]
        public Vector2 _minimalAspectRatio = new Vector2(1f, 1f);

        [SerializeField]
        public float _minimalWidth = 0.025f;

        [SerializeField]
        public float _titlebarHeight = 10f;
    }

    public class FloatingWindowConfigHolder : ConfigHolder<FloatingWindowConfig>
    {
    }
}
