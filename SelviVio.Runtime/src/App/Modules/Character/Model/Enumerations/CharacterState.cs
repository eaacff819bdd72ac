/*
 * Twelve character states valued 0 to 11; Idle is 0 and so the default.
 */
namespace SelviVio.Runtime.App.Modules.Character.Model.Enumerations
{
    public enum CharacterState
    {
        Idle,
        Walking,
        Running,
        Jumping,
        SittingA,
        SittingB,
        DancingA,
        DancingB,
        DancingC,
        DancingD,
        DancingE,
        HandUp
    }
}
