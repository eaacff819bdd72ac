/*
 * Three trigger kinds; UserAction is the default (0).
 */
namespace SelviVio.Runtime.Core.Systems.Triggering.Model.Enumerations {

    public enum TriggerKind {
        UserAction,
        OneAtOnce,
        ManyAtOnce
    }
}
