/*
 * Serializable blur settings: strength, wave frequency and wave amplitude per axis, each
 * defaulting to one.
 */
using System;
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Modules.Pipeline.Model.Data
{
    [Serializable]
    public class BlurData
    {
        public Vector2 _blurStrength = Vector2.one;
        public Vector2 _blurWaveFrequency = Vector2.one;
        public Vector2 _blurWaveAmplitude = Vector2.one;
    }
}
