/*
 * Four ways of detecting a trigger; GazePhysics is the default (0).
 */
namespace SelviVio.Runtime.Core.Systems.Triggering.Model.Enumerations {

    public enum TriggerDetectMode {
        GazePhysics,
        CharacterPhysics,
        OuterCollidersPhysics,
        CharacterPosition,
    }
}
