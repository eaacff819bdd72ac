/*
 * GUID reference subtype that adds no members of its own.
 */
using System;
using PrinoNo.CoreLib.Runtime.Data;

namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data
{
    [Serializable]
    public class BillboardAtlasReference : GuidReference
    {
    }
}
