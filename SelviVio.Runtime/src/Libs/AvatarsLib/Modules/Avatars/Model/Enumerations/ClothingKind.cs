/*
 * Four clothing kinds valued 0 to 3 in alphabetical order, matching the BodyParts mask prefixes.
 */
namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    public enum ClothingKind {

        Bottom,
        Shoes,
        Suit,
        Top
    }
}
