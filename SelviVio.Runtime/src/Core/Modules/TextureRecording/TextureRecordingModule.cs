/*
 * Captures a camera's render into the static Recorded texture, or copies a given texture into it.
 * RecordImpl runs in a fixed order. It sizes the camera's target texture and switches the camera
 * to the UI layer when a canvas is given. It then waits the requested frames, copies the target,
 * undoes the canvas setup and invokes the callback.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using SelviVio.Runtime.Core.Constants;
using PrinoNo.AssFramework.Runtime.Core.Modules;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Runtime.Core.Modules.TextureRecording
{
    public class TextureRecordingModule : BaseMonoModule<TextureRecordingModule>
    {
        public static Texture2D Recorded { get; private set; }

        public static void Record(Camera cameraToRecord, Action onRecorded)
        {
            // Captures after one frame with no canvas and no size, so the camera's current target
            // texture is used unchanged.
            RecordImpl(cameraToRecord, null, Vector2Int.zero, onRecorded, 1);
        }

        public static void Record(Camera cameraToRecord, Canvas canvasToRecord, Vector2Int textureSize,
            Action onRecorded, int numFrames = 3)
        {
            RecordImpl(cameraToRecord, canvasToRecord, textureSize, onRecorded, numFrames);
        }

        public static void Record(Texture toCopy)
        {
            var textureSize = TexturesUtil.GetTextureSize(toCopy);
            Recorded = TexturesUtil.Copy(toCopy, textureSize, TextureFormat.RGBA32, false);
        }

        /// <summary>
        /// Because this is async void, callers continue at once and learn that the capture is done
        /// only through onRecorded.
        /// </summary>
        private static async void RecordImpl(Camera cameraToRecord, Canvas canvas, Vector2Int textureSize,
            Action onRecorded, int numFrames)
        {
            PrepareTargetTexture(cameraToRecord, textureSize);
            StartCanvasAndCamera(canvas, cameraToRecord);
            await RecordAfterDelay(cameraToRecord, numFrames);
            StopCanvasAndCamera(canvas, cameraToRecord);

            ActionsUtil.SafeInvoke(onRecorded);
        }

        /// <summary>
        /// A zero or negative size leaves the target alone. Otherwise a target of another size is
        /// destroyed and replaced by a new render texture with a 32-bit depth buffer.
        /// </summary>
        private static void PrepareTargetTexture(Camera camera, Vector2Int textureSize)
        {
            if (textureSize.x > 0 && textureSize.y > 0)
            {
                if (camera.targetTexture != null)
                {
                    bool sameSize = camera.targetTexture.width == textureSize.x &&
                                    camera.targetTexture.height == textureSize.y;

                    if (!sameSize)
                    {
                        Destroy(camera.targetTexture);
                        camera.targetTexture = null;
                    }
                }

                if (camera.targetTexture == null)
                {
                    camera.targetTexture = new RenderTexture(textureSize.x, textureSize.y, 32);
                }
            }
        }

        private static void StartCanvasAndCamera(Canvas canvas, Camera camera)
        {
            if (canvas != null)
            {
                // With a canvas the camera renders only the UI layer. Without one it renders every
                // layer, and its enabled state is left as it was.
                camera.cullingMask = (int)Layers.UIMask;
                canvas.worldCamera = camera;
                canvas.gameObject.SetActive(true);
                camera.enabled = true;
            }
            else
            {
                camera.cullingMask = -1;
            }
        }

        private static async UniTask RecordAfterDelay(Camera cameraToRecord, int numFrames)
        {
            // Waiting until the last post-late-update point of later frames lets the camera render
            // before the copy.
            await UniTask.DelayFrame(numFrames, PlayerLoopTiming.LastPostLateUpdate, default(CancellationToken));
            Recorded = TexturesUtil.Copy(cameraToRecord.targetTexture, TextureFormat.RGBA32, false);
        }

        /// <summary>
        /// Only the canvas case is undone; the culling mask is not restored.
        /// </summary>
        private static void StopCanvasAndCamera(Component canvas, Behaviour camera)
        {
            if (canvas != null)
            {
                canvas.gameObject.SetActive(false);
                camera.enabled = false;
            }
        }
    }
}
