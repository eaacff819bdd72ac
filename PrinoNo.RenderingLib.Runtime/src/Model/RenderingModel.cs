/*
 * Holds the current quality level and a shader quality tier derived from it, applies antialiasing
 * and global shader keywords for that tier, and notifies listeners. Static initializers run in
 * declaration order, so QualityLevel is read from QualitySettings before SetupQuality uses it.
 * ChangeQualityLevel switches Unity's level first, so SetupQuality configures the new level's
 * pipeline asset, and only then raises OnQualityChanged.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Model.Enumerations;
using PrinoNo.RenderingLib.Runtime.Model.Utils;
using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace PrinoNo.RenderingLib.Runtime.Model
{
    public static class RenderingModel
    {
        public static event Action OnQualityChanged = () => { };
        public static int QualityLevel { get; private set; } = QualitySettings.GetQualityLevel();
        public static ShadersQualityKind ShadersQuality { get; private set; } = SetupQuality();
        public static int QualityAa => ShadersQuality == ShadersQualityKind.Ultra ? 4 : 1;


        public static void ChangeQualityLevel(int level)
        {
            QualitySettings.SetQualityLevel(level, true);
            QualityLevel = level;
            ShadersQuality = SetupQuality();
            OnQualityChanged();
        }

        private static ShadersQualityKind GetShadersQuality()
        {
            int mobileOffset = ApplicationUtil.IsMobile ? 1 : 0;

            // On mobile the level must exceed 1 for Medium, elsewhere it must exceed 0: level 1
            // gives Low on mobile and Medium on desktop.
            return QualityLevel > mobileOffset
                ? ShadersQualityKind.Medium
                : ShadersQualityKind.Low;
        }

        private static ShadersQualityKind SetupQuality()
        {
            var shadersQuality = GetShadersQuality();
            var isUltra = shadersQuality == ShadersQualityKind.Ultra;
            var isMedium = shadersQuality == ShadersQualityKind.Medium;
            // The cast throws if the current level's pipeline asset is not a
            // UniversalRenderPipelineAsset.
            var pipeline = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;

            // Ultra uses 4 samples for both settings; other tiers turn QualitySettings
            // antialiasing off and set the URP MSAA count to 1.
            QualitySettings.antiAliasing = isUltra
                ? 4
                : 0;
            pipeline.msaaSampleCount = isUltra
                ? 4
                : 1;

            // The two flags exclude each other, so at most one global keyword is on, and Low
            // leaves both off.
            ShaderKeywordsUtil.ChangeKeywordState("_PRINONO_SHADERS_MEDIUM", isMedium);
            ShaderKeywordsUtil.ChangeKeywordState("_PRINONO_SHADERS_ULTRA", isUltra);

            return shadersQuality;
        }
    }
}
