/*
 * While enabled, overrides the local character's first- and third-person camera positions with the
 * two inspector vectors, and restores them on disable. The override runs in both OnEnable and
 * Start; when there is no local character, the null-conditional turns each call into a no-op.
 */
using SelviVio.Runtime.App.Modules.Character;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Components.Helpers
{
    public class PersonCameraOverrider : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _positionFirst = new(-0.3f, 1.7f, 0.0f);
        [SerializeField]
        private Vector3 _positionThird = new(-0.6f, 1.5f, -1.2f);

        private void OnEnable()
        {
            ApplyOverride();
        }

        private void Start()
        {
            ApplyOverride();
        }

        private void OnDisable()
        {
            CharacterModule.GetMyLocalCharacter()?.RestorePersonCamera();
        }

        private void ApplyOverride()
        {
            CharacterModule.GetMyLocalCharacter()?.OverridePersonCamera(_positionFirst, _positionThird);
        }
    }
}
