/*
 * Bit flags naming 24 body regions, one bit each from Toes (0x01) to HairLong (0x800000), plus
 * named unions of them for whole limbs and for the stretch of body a clothing piece spans. Regions
 * combine with |, and overlap is tested with &: a garment mask ANDed with AllLegs is nonzero when
 * it covers any leg bit. Composite members are declared above the single bits they use, which C#
 * permits because enum members may refer to each other in any order. Several members share a
 * value, so names are not unique per value.
 */
using System;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations {

    [Flags]
    public enum BodyParts {

        /// <summary>
        /// HasFlag(AllLegs) is true only when all seven leg bits are set; for example
        /// SuitKneeToChest (0x3F0) &amp; AllLegs gives 0x70, that is Knee, Thigh and Hip, which
        /// overlaps the legs yet fails HasFlag.
        /// </summary>
        AllLegs = Toes | Foot | Ankle | Shin | Knee | Thigh | Hip,                              // = 0000_0000_0111_1111
        AllTorso = BellyLower | BellyUpper | Chest,                                             // =                 0011_1000_0000
        AllArms = Shoulder | Arm | Elbow | Forearm | Wrist | Hand,                              // = 0000_0000_1111_1100_0000_0000
        AllHead = Neck | Chin | Mouth | Nose | Eyes | Forehead,                                 // = 0011_1111_0000_0000_0000_0000
        AllHair = HairShort | HairLong,                                                         // = 1100_0000_0000_0000_0000_0000

        /// <summary>
        /// All equals 0xFFFFFF, the low 24 bits; bits 24 to 30 of the int are still free, while bit
        /// 31 would make the value negative.
        /// </summary>
        All = AllLegs | AllTorso | AllArms | AllHead | AllHair,                                 // = 1111_1111_1111_1111_1111_1111

        // ---

        Toes = 0x01,                                                                            // = 0000_0000_0000_0000_0000_0001
        Foot = 0x02,                                                                            // = 0000_0000_0000_0000_0000_0010
        Ankle = 0x04,                                                                           // = 0000_0000_0000_0000_0000_0100
        Shin = 0x08,                                                                            // = 0000_0000_0000_0000_0000_1000
        Knee = 0x10,                                                                            // = 0000_0000_0000_0000_0001_0000
        Thigh = 0x20,                                                                           // = 0000_0000_0000_0000_0010_0000
        Hip = 0x40,                                                                             // = 0000_0000_0000_0000_0100_0000
        BellyLower = 0x80,                                                                      // = 0000_0000_0000_0000_1000_0000
        BellyUpper = 0x100,                                                                     // = 0000_0000_0000_0001_0000_0000
        Chest = 0x200,                                                                          // = 0000_0000_0000_0010_0000_0000
        Shoulder = 0x400,                                                                       // = 0000_0000_0000_0100_0000_0000
        Arm = 0x800,                                                                            // = 0000_0000_0000_1000_0000_0000
        Elbow = 0x1000,                                                                         // = 0000_0000_0001_0000_0000_0000
        Forearm = 0x2000,                                                                       // = 0000_0000_0010_0000_0000_0000
        Wrist = 0x4000,                                                                         // = 0000_0000_0100_0000_0000_0000
        Hand = 0x8000,                                                                          // = 0000_0000_1000_0000_0000_0000
        Neck = 0x10000,                                                                         // = 0000_0001_0000_0000_0000_0000
        Chin = 0x20000,                                                                         // = 0000_0010_0000_0000_0000_0000
        Mouth = 0x40000,                                                                        // = 0000_0100_0000_0000_0000_0000
        Nose = 0x80000,                                                                         // = 0000_1000_0000_0000_0000_0000
        Eyes = 0x100000,                                                                        // = 0001_0000_0000_0000_0000_0000
        Forehead = 0x200000,                                                                    // = 0010_0000_0000_0000_0000_0000
        HairShort = 0x400000,                                                                   // = 0100_0000_0000_0000_0000_0000
        /// <summary>
        /// HairLong is the highest single bit; All lists the groups explicitly, so a new bit is
        /// covered by All only if it is also OR'd into one of the groups.
        /// </summary>
        HairLong = 0x800000,                                                                    // = 1000_0000_0000_0000_0000_0000

        // ---

        ArmsArmToHand = Arm | Elbow | Forearm | Wrist | Hand,                                   // = 0000_0000_1111_1000_0000_0000
        ArmsElbowToHand = Elbow | Forearm | Wrist | Hand,                                       // = 0000_0000_1111_0000_0000_0000
        /// <summary>
        /// ArmsHand, LegsAnkle, ShoesToes and TorsoBellyLower each alias one bit, equal to Hand,
        /// Ankle, Toes and BellyLower, and Enum.ToString on such a value may return either name.
        /// </summary>
        ArmsHand = Hand,                                                                        // = 0000_0000_1000_0000_0000_0000
        /// <summary>
        /// ArmsShoulderToHand adds Shoulder to ArmsArmToHand, giving 0xFC00, the same value as
        /// AllArms, so the two compare equal.
        /// </summary>
        ArmsShoulderToHand = Shoulder | ArmsArmToHand,                                          // = 0000_0000_1111_1100_0000_0000

        /// <summary>
        /// BottomAnkleToHip is AllLegs without Toes and Foot (0x7F minus 0x03 = 0x7C), so it shares
        /// no bit with ShoesToesToFoot (0x03).
        /// </summary>
        BottomAnkleToHip = Ankle | Shin | Knee | Thigh | Hip,                                   // = 0000_0000_0111_1100
        /// <summary>
        /// BottomKneeToBellyLower reaches into AllTorso through BellyLower (0x80), so it overlaps
        /// every Top mask starting at BellyLower: 0xF0 &amp; TopBellyLowerToShoulder (0x780) =
        /// 0x80.
        /// </summary>
        BottomKneeToBellyLower = Knee | Thigh | Hip | BellyLower,                               // = 0000_0000_1111_0000
        BottomShinToHip = Shin | Knee | Thigh | Hip,                                            // = 0000_0000_0111_1000

        LegsAnkle = Ankle,                                                                      // = 0000_0000_0000_0100
        /// <summary>
        /// LegsAnkleToKnee (0x1C) and ShoesToesToShin (0x0F) share Ankle and Shin: 0x1C &amp; 0x0F
        /// = 0x0C.
        /// </summary>
        LegsAnkleToKnee = Ankle | Shin | Knee,                                                  // = 0000_0000_0001_1100
        LegsFootToAnkle = Foot | Ankle,                                                         // = 0000_0000_0000_0110
        LegsFootToKnee = Foot | Ankle | Shin | Knee,                                            // = 0000_0000_0001_1110

        ShoesToes = Toes,                                                                       // = 0000_0000_0000_0000_0000_0001
        ShoesToesToFoot = Toes | Foot,                                                          // = 0000_0000_0000_0000_0000_0011
        /// <summary>
        /// ShoesToesToShin is 0x0F, the four lowest bits, and overlaps BottomShinToHip (0x78) only
        /// in Shin (0x08).
        /// </summary>
        ShoesToesToShin = Toes | Foot | Ankle | Shin,                                          // = 0000_0000_0000_0000_0000_1111

        /// <summary>
        /// Suit masks run from a leg region through the torso into the arms; SuitAnkleToWrist
        /// (0x7FFC) fully contains SuitAnkleToShoulder (0x7FC), so ANDing the two gives
        /// SuitAnkleToShoulder.
        /// </summary>
        SuitAnkleToShoulder = Ankle | Shin | Knee | Thigh | Hip | BellyLower                     // = 0000_0111_1111_1100
            | BellyUpper | Chest | Shoulder,
        SuitAnkleToWrist = Ankle | Shin | Knee | Thigh | Hip | BellyLower                       // = 0111_1111_1111_1100
            | BellyUpper | Chest | Shoulder | Arm | Elbow | Forearm | Wrist,
        SuitKneeToChest = Knee | Thigh | Hip | BellyLower | BellyUpper | Chest,                 // = 0000_0011_1111_0000
        SuitKneeToElbow = Knee | Thigh | Hip | BellyLower | BellyUpper | Chest                 // = 0001_1111_1111_0000
            | Shoulder | Arm | Elbow,
        SuitShinToArm = Shin | Knee | Thigh | Hip | BellyLower | BellyUpper | Chest              // = 0000_1111_1111_1000
            | Shoulder | Arm,
        SuitShinToElbow = Shin | Knee | Thigh | Hip | BellyLower | BellyUpper | Chest            // = 0001_1111_1111_1000
            | Shoulder | Arm | Elbow,

        /// <summary>
        /// Top masks begin at BellyLower or BellyUpper; TopBellyUpperToElbow (0x1F00) is
        /// TopBellyLowerToElbow (0x1F80) without BellyLower.
        /// </summary>
        TopBellyLowerToElbow = BellyLower | BellyUpper | Chest | Shoulder | Arm | Elbow,         // = 0001_1111_1000_0000
        TopBellyLowerToShoulder = BellyLower | BellyUpper | Chest | Shoulder,                   // = 0000_0111_1000_0000
        TopBellyLowerToWrist = BellyLower | BellyUpper | Chest | Shoulder | Arm                 // = 0111_1111_1000_0000
            | Elbow | Forearm | Wrist,
        TopBellyUpperToChest = BellyUpper | Chest,                                              // = 0000_0011_0000_0000
        TopBellyUpperToElbow = BellyUpper | Chest | Shoulder | Arm | Elbow,                     // = 0001_1111_0000_0000

        /// <summary>
        /// Same value as BellyLower (0x80).
        /// </summary>
        TorsoBellyLower = BellyLower,                                                           // = 0000_0000_0000_0000_1000_0000
    }
}
