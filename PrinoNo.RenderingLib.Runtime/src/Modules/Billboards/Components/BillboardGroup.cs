/*
 * While enabled, in play or edit mode (ExecuteAlways), hands its serialized BillboardGroupData to
 * BillboardsModule, and withdraws it when disabled. Both steps are skipped when the data's own
 * CanActivate or CanDeactivate check fails.
 */
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data;

namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Components
{
    [ExecuteAlways]
    public sealed class BillboardGroup : MonoBehaviour
    {
        [SerializeField]
        private BillboardAtlasIdsReference _atlasReference = new BillboardAtlasIdsReference();

        [SerializeField]
        private BillboardGroupData _data = new BillboardGroupData();

        private void OnEnable()
        {
            ActivateIfNeed();
        }

        private void OnDisable()
        {
            DeactivateIfNeed();
        }

        private void ActivateIfNeed()
        {
            if (!_data.CanActivate)
            {
                return;
            }

            // Assigned before Activate, so the data carries this object's transform when the
            // module receives it.
            _data._transform = transform;
            BillboardsModule.Activate(_data);
        }

        private void DeactivateIfNeed()
        {
            if (!_data.CanDeactivate)
            {
                return;
            }

            BillboardsModule.Deactivate(_data);
        }
    }
}
