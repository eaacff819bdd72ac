// Stand-in for the Unity engine's scene rendering components (UnityEngine: Renderer, MeshRenderer, SkinnedMeshRenderer,
// Camera, Light, ReflectionProbe, Animator, RuntimeAnimatorController, CullingGroup, RenderSettings, DynamicGI): nothing is drawn or animated;
// each object holds the values set on it, and a camera's projection maths is done for real.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materials = Array.Empty<Material>();

        public bool enabled { get; set; } = true;
        public bool forceRenderingOff { get; set; }

        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
            set => materials = value != null ? (Material[])value.Clone() : Array.Empty<Material>();
        }

        // The first material slot; setting it on a renderer without slots makes one.
        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            set
            {
                if (materials.Length == 0) materials = new Material[1];
                materials[0] = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }
        public Bounds localBounds { get; set; }

        public void SetBlendShapeWeight(int index, float value) => blendShapeWeights[index] = value;
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
    }

    public sealed class Camera : Behaviour
    {
        float[] cullDistances = new float[32];

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public bool layerCullSpherical { get; set; }

        public float[] layerCullDistances
        {
            get => (float[])cullDistances.Clone();
            set
            {
                if (value == null || value.Length != 32) throw new ArgumentException("Camera: layerCullDistances needs 32 entries");
                cullDistances = (float[])value.Clone();
            }
        }

        // The first enabled camera tagged MainCamera, as in the engine.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        // Nothing is drawn: the target keeps what it held.
        public void Render() { }

        int PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        float Aspect => PixelHeight > 0 ? (float)PixelWidth / PixelHeight : 1f;

        // x and y are pixels from the bottom left of the target, z the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float ndcX = PixelWidth > 0 ? position.x / PixelWidth * 2f - 1f : 0f;
            float ndcY = PixelHeight > 0 ? position.y / PixelHeight * 2f - 1f : 0f;
            float halfHeight = orthographic
                ? orthographicSize
                : (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0) * position.z;
            var local = new Vector3(ndcX * halfHeight * Aspect, ndcY * halfHeight, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
            => ScreenToWorldPoint(new Vector3(position.x * PixelWidth, position.y * PixelHeight, position.z));

        // x and y from 0 to 1 across the target, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = orthographic
                ? orthographicSize
                : (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0) * local.z;
            if (Math.Abs(halfHeight) < 1e-12f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (halfHeight * Aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        // From the near plane through the screen point: away from the eye, or along the view for an orthographic camera.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Transform t = transform;
            return new Ray(origin, orthographic ? t.forward : origin - t.position);
        }

        // World to camera space, looking down -z as the GPU expects (camera scale is ignored).
        internal Matrix4x4 WorldToCameraMatrix()
        {
            Transform t = transform;
            Vector3 p = t.position, r = t.right, u = t.up, f = t.forward;
            return new Matrix4x4
            {
                m00 = r.x, m01 = r.y, m02 = r.z, m03 = -Vector3.Dot(r, p),
                m10 = u.x, m11 = u.y, m12 = u.z, m13 = -Vector3.Dot(u, p),
                m20 = -f.x, m21 = -f.y, m22 = -f.z, m23 = Vector3.Dot(f, p),
                m33 = 1f,
            };
        }

        // OpenGL-style clip space (depth -1..1).
        internal Matrix4x4 ProjectionMatrix()
        {
            float n = nearClipPlane, f = farClipPlane;
            if (orthographic)
            {
                return new Matrix4x4
                {
                    m00 = 1f / (orthographicSize * Aspect), m11 = 1f / orthographicSize,
                    m22 = -2f / (f - n), m23 = -(f + n) / (f - n), m33 = 1f,
                };
            }
            float cot = 1f / (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Matrix4x4
            {
                m00 = cot / Aspect, m11 = cot,
                m22 = -(f + n) / (f - n), m23 = -2f * f * n / (f - n), m32 = -1f,
            };
        }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
    }

    public sealed class ReflectionProbe : Behaviour
    {
        int lastRenderId;

        public bool hdr { get; set; } = true;
        public int resolution { get; set; } = 128;
        public int cullingMask { get; set; } = -1;
        public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
        public ReflectionProbeMode mode { get; set; }
        public ReflectionProbeRefreshMode refreshMode { get; set; }
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; }
        public Texture texture { get; private set; }

        // Nothing is drawn, so a render finishes at once into a blank cube target of the probe's resolution.
        public int RenderProbe()
        {
            if (!(texture is RenderTexture rt) || rt.width != resolution)
                texture = new RenderTexture(resolution, resolution, 16, 6);
            return ++lastRenderId;
        }

        public bool IsFinishedRendering(int renderId) => renderId > 0 && renderId <= lastRenderId;
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public enum HumanBodyBones
    {
        RightHand = 18,
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<HumanBodyBones, Transform> bones = new Dictionary<HumanBodyBones, Transform>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetFloat(int id, float value) => floats[id] = value;
        public void SetInteger(int id, int value) => integers[id] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(int id) => triggers.Remove(id);

        // The CRC-32 of the name's UTF-8 bytes: the same name always gives the same id.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        // No humanoid avatar is imported here: a bone is found only once the start program or a test maps it with
        // SetBoneTransform (stand-in only); otherwise null, as for a rig without that bone. A copy keeps the mapping.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => bones.TryGetValue(humanBoneId, out var t) ? t : null;
        public void SetBoneTransform(HumanBodyBones humanBoneId, Transform bone) => bones[humanBoneId] = bone;

        // Rebinding puts the animator back in its default state: the parameters set on it are dropped.
        public void Rebind()
        {
            floats.Clear();
            integers.Clear();
            bools.Clear();
            triggers.Clear();
        }
    }

    public struct CullingGroupEvent
    {
        public int index { get; internal set; }
        public int currentDistance { get; internal set; }
    }

    // Spheres are evaluated by the engine while it renders; nothing renders here, so no state change is reported.
    public class CullingGroup
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        BoundingSphere[] spheres;
        int sphereCount;
        float[] distances = Array.Empty<float>();
        Transform referencePoint;

        public bool enabled { get; set; } = true;
        public StateChanged onStateChanged { get; set; }
        public Camera targetCamera { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array) => spheres = array;
        public void SetBoundingSphereCount(int count) => sphereCount = count;
        public void SetBoundingDistances(float[] distances) => this.distances = (float[])distances.Clone();
        public void SetDistanceReferencePoint(Transform point) => referencePoint = point;

        public void Dispose()
        {
            spheres = null;
            sphereCount = 0;
            onStateChanged = null;
            targetCamera = null;
        }
    }

    public static class RenderSettings
    {
        public static Light sun { get; set; }
        public static Material skybox { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static float reflectionIntensity { get; set; } = 1f;
        public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
        public static Texture customReflection { get; set; }
    }

    public static class DynamicGI
    {
        // No global illumination is computed here.
        public static void UpdateEnvironment() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum DefaultReflectionMode
    {
        Skybox = 0,
        Custom = 1,
    }

    public enum ReflectionProbeClearFlags
    {
        Skybox = 1,
    }

    public enum ReflectionProbeMode
    {
        Realtime = 1,
    }

    public enum ReflectionProbeRefreshMode
    {
        ViaScripting = 2,
    }

    public enum ReflectionProbeTimeSlicingMode
    {
        NoTimeSlicing = 2,
    }
}
