/*
 * A component with no behaviour that holds a sprites asset, an atlas asset to save into, and a
 * material array that starts empty.
 */
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;
using PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Model.Data;

namespace PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Components
{
	public sealed class BillboardAtlasCreator : MonoBehaviour
	{
		[HideInInspector] public BillboardSpritesObject _billboardSprites;
		[HideInInspector] public BillboardAtlasObject _objectToSave;
		public Material[] _materialsForFrag = System.Array.Empty<Material>();
	}
}
