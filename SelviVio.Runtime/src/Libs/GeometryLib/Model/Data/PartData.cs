using System;
using SelviVio.Runtime.Libs.GeometryLib.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Libs.GeometryLib.Model.Data {

    /// <summary>
    /// One volume of a zone, placed in the zone transform's rotated frame, ignoring its scale.
    /// A box fills the size; a sphere is the one fitting in the size, stretched where the size is
    /// uneven.
    /// </summary>
    [Serializable]
    public class PartData {
        public ZoneShape _shape;
        public Vector3 _center;
        public Vector3 _size = Vector3.one;
    }
}
