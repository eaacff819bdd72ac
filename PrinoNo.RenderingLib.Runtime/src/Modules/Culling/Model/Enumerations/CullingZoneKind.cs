/*
 * Culling zone kinds numbered from 0: Blocker, BlockerCanBeBlocked, then G0–G3, B0–B3 and A0–A3 as
 * four consecutive values each, 2–5, 6–9 and 10–13.
 */
namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Enumerations
{
    public enum CullingZoneKind
    {
        Blocker,
        BlockerCanBeBlocked,
        CanBeBlockedG0,
        CanBeBlockedG1,
        CanBeBlockedG2,
        CanBeBlockedG3,
        CanBeBlockedB0,
        CanBeBlockedB1,
        CanBeBlockedB2,
        CanBeBlockedB3,
        CanBeBlockedA0,
        CanBeBlockedA1,
        CanBeBlockedA2,
        CanBeBlockedA3,
    }
}
