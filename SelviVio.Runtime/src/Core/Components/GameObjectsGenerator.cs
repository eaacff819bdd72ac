/*
 * Only inspector-set fields and no methods: a prefab, two flags, per-axis object counts (one on
 * each axis by default), spacing of one unit on x and z, local angles and a list of transforms.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components
{
    [AddComponentMenu("selviVio/GameObjectsGenerator")]
    public class GameObjectsGenerator : MonoBehaviour
    {
        public GameObject _prefab;
        public bool _fromCenter;
        public bool _useInsteadPositionsFrom;
        public Vector3Int _numObjects = Vector3Int.one;
        public Vector3 _spaces = Vector3.right + Vector3.forward;
        public Vector3 _localAngles = Vector3.zero;

        public List<Transform> _transforms = new();
    }
}
