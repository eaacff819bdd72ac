using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.EnumLib.Runtime.Model.EnumAttributes
{
    /// <summary>
    /// Marks an int field as an id whose name is given by EnumModel for the attribute type.
    /// </summary>
    public abstract class BaseEnumAttribute : PropertyAttribute
    {
        private static readonly List<string> NoNames = new List<string>();

        /// <summary>
        /// Names fixed in code; each keeps its position as its id.
        /// </summary>
        public virtual List<string> Persistent => NoNames;

        /// <summary>
        /// True: the container's names slide up past the persistent ones and follow them.
        /// False: the container's names keep their positions and the persistent names overwrite the
        /// first ones.
        /// </summary>
        public virtual bool CanSlidePersistent => false;
    }
}
