/*
 * GUID reference extended with fragment and mesh id arrays, each holding one null slot by default.
 */
using System;
using PrinoNo.CoreLib.Runtime.Data;

namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data
{
    [Serializable]
    public class BillboardAtlasIdsReference : GuidReference
    {
        public string[] _fragIds = new string[1];
        public string[] _meshIds = new string[1];
    }
}
