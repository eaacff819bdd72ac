/*
 * Serializable set of UI shape multipliers for skew, border and each corner radius; skew starts at
 * 0 and the rest start at 1.
 */
using System;
using UnityEngine;

namespace PrinoNo.UILib.Runtime.Model.Configs
{
    [Serializable]
    public class UIConfig
    {
        public float _skewMultiplier;
        public float _borderMultiplier = 1f;
        public float _radiusMultiplierBottomLeft = 1f;
        public float _radiusMultiplierBottomRight = 1f;
        public float _radiusMultiplierTopLeft = 1f;
        public float _radiusMultiplierTopRight = 1f;
    }
}
