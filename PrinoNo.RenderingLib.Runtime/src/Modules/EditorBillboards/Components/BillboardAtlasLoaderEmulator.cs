/*
 * A component with no code that holds only a serialized, private atlas reference.
 */
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;

namespace PrinoNo.RenderingLib.Runtime.Modules.EditorBillboards.Components
{
	public class BillboardAtlasLoaderEmulator : MonoBehaviour
	{
		[SerializeField] private BillboardAtlasReference _reference;
	}
}
