/*
 * Shows frame-rate figures in a TMP text. A coroutine started on enable measures over each
 * interval, then writes the rendered FPS, the FPS from the last frame time and the target frame
 * rate into _textFormat.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components
{
    [AddComponentMenu("PrinoNo/" + nameof(FpsHelper))]
    public class FpsHelper : MonoBehaviour
    {
        [SerializeField] private float _measurementInterval = 1f;
        [SerializeField] private string _textFormat = "fps: {0}/{1}/{2}";
        [SerializeField] private TMP_Text _textFps;
        
        
        private void OnEnable() => StartCoroutine(FpsCounterRoutine());

        private IEnumerator FpsCounterRoutine()
        {
            // The loop ends once the component is disabled, and the wait runs on scaled Time.time.
            while (enabled)
            {
                float startTime = Time.time;
                int startFrameCount = Time.frameCount;
    
                yield return new WaitWhile(() => Time.time < startTime + _measurementInterval);

                // Counts the frames across the interval and divides by its length. For example, 58
                // frames over 1 second gives 58, and 29 frames over 0.5 seconds also gives 58.
                int renderingFps = Mathf.RoundToInt((Time.frameCount - startFrameCount) / _measurementInterval);
                // Taken from the last frame only, so a 0.02 s frame reads 50 whatever happened
                // earlier in the interval.
                int simulationFps = Mathf.RoundToInt(1f / Time.deltaTime);

                _textFps.text = string.Format(_textFormat, renderingFps, simulationFps, Application.targetFrameRate);
            }
        }
    }
}
