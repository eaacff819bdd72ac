/*
 * ScriptableObject asset holding a single atlas description, created non-null.
 */
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data
{
    public class BillboardAtlasObject : ScriptableObject
    {
        public BillboardAtlasData _data = new BillboardAtlasData();
    }
}
