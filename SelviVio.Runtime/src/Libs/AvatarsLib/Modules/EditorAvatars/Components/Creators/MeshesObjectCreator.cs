/*
 * Holds the serialized inputs and outputs for building a meshes object from an FBX model. These
 * are an animator controller, an anchor mode, a position and rotation, a layer and LOD indices,
 * and the meshes object and prefab to save.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Creators
{
    public class MeshesObjectCreator : MonoBehaviour
    {
        public RuntimeAnimatorController _animatorController;

        public GameObject _fbx;

        public AvatarAnchorMode _mode;

        [HideInInspector] public Vector3 _position;

        [HideInInspector] public Vector3 _rotationEuler;

        [HideInInspector] public MeshesObject _objectToSave;

        [HideInInspector] public GameObject _prefabToSave;

        [HideInInspector] public int _layerForPrefab = 3;

        [HideInInspector] public int[] _lodIndices = { 0, 1, 2 };
    }
}
