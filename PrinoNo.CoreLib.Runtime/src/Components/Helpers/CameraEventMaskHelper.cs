/*
 * Copies a serialized mask into the sibling Camera's eventMask in Awake. Because of ExecuteAlways
 * this also runs in edit mode. The mask is applied once per load and not tracked afterwards.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Components.Helpers
{
  [HelpURL("https://docs.unity3d.com/ScriptReference/Camera-eventMask.html")]
  [ExecuteAlways]
  [RequireComponent(typeof(Camera))]
  [DisallowMultipleComponent]
  public class CameraEventMaskHelper : MonoBehaviour
  {
    [Tooltip("Setting this mask to zero will improve performance and is recommended " +
             "if you don't use OnMouseXXX events")]
    [SerializeField]
    private int _eventMaskToSet;

    private void Awake()
    {
      Camera camera = GetComponent<Camera>();
      camera.eventMask = _eventMaskToSet;
    }
  }
}
