/*
 * Keeps a list of blur settings and pushes the selected entry into two global shader vectors on
 * every change. Entry 0 is the default, registered entries are appended after it, and ApplyBlur
 * reads the one GetLast returns.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.RenderingLib.Runtime.Constants;
using PrinoNo.RenderingLib.Runtime.Modules.Pipeline.Model.Data;
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Modules.Pipeline.Model
{
    public static class RenderingPipelineModel
    {
        private static readonly List<BlurData> Blurs = new()
        {
            new BlurData(),
        };

        public static bool RequiredRender4K5K { get; } = true;

        public static void ChangeDefaultBlur(BlurData data)
        {
            Blurs[0] = data;
            ApplyBlur();
        }

        public static void RegisterBlur(BlurData data)
        {
            // Removing first makes re-registering the same object move it to the end instead of
            // adding a duplicate.
            Blurs.Remove(data);
            Blurs.Add(data);
            ApplyBlur();
        }

        public static void UnregisterBlur(BlurData data)
        {
            Blurs.Remove(data);
            ApplyBlur();
        }
        
        private static void ApplyBlur()
        {
            var data = Blurs.GetLast();

            var freq = data._blurWaveFrequency;
            var amp = data._blurWaveAmplitude;
            // The z and w components of strength are fixed at 1.
            var strength = new Vector4(data._blurStrength.x, data._blurStrength.y, 1,1);
            var waveFactors = new Vector4(freq.x, freq.y, amp.x, amp.y);
            
            Shader.SetGlobalVector(ShadersProperties.IdPrinoNoBlurStrength, strength);
            Shader.SetGlobalVector(ShadersProperties.IdPrinoNoBlurWaveFactors, waveFactors);
        }
    }
}
