/*
 * A ScriptableObject asset that wraps one BillboardMeshData, which starts non-null.
 */
using UnityEngine;

namespace PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Model.Data
{
	public class BillboardMeshObject : ScriptableObject
	{
		public BillboardMeshData _data = new();
	}
}
