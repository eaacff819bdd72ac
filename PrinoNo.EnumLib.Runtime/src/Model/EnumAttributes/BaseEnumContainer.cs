using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.EnumLib.Runtime.Model.EnumAttributes
{
    /// <summary>
    /// Holds the names of one enum attribute type in the scene, where EnumModel finds it.
    /// Abstract because Unity needs a concrete non-generic subclass to add the component.
    /// </summary>
    public abstract class BaseEnumContainer<T> : MonoBehaviour where T : BaseEnumAttribute
    {
        [SerializeField] private List<string> _names = new List<string>();

        public List<string> Names => _names;
    }
}
