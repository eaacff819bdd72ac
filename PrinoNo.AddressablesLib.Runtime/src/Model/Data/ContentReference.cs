using System;
using PrinoNo.CoreLib.Runtime.Data;

namespace PrinoNo.AddressablesLib.Runtime.Model.Data
{
    /// <summary>
    /// Serialized GUID reference that identifies content objects.
    /// </summary>
    [Serializable]
    public class ContentReference : GuidReference
    {
    }
}
