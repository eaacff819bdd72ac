/*
 * Eight single-bit shoe and clothing features (1 to 128) that combine freely, so ShoesRound |
 * SoleHeeled = 4 | 32 = 36. The type itself does not forbid setting both SoleFlat and SoleHeeled.
 * Having no zero member, an empty set prints as "0" from ToString.
 */
using System;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    [Flags]
    public enum ClothesFeatures {

        LongBootsCompatible = 1 << 0,                                                           // = 0000_0001
        ShoesDefault = 1 << 1,                                                                  // = 0000_0010;
        ShoesRound = 1 << 2,                                                                    // = 0000_0100;
        ShoesSharp = 1 << 3,                                                                    // = 0000_1000;
        SoleFlat = 1 << 4,                                                                      // = 0001_0000;
        SoleHeeled = 1 << 5,                                                                    // = 0010_0000;
        ToesClosed = 1 << 6,                                                                    // = 0100_0000;
        ToesOpen = 1 << 7                                                                       // = 1000_0000
    }
}
