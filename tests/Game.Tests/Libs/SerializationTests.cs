/*
 * Tests the serialization library. Envelopes must survive Photon's Protocol16, local data must
 * round-trip through bytes into existing nested instances, and reads of older or malformed
 * payloads must be tolerated. The tests also cover how StoredDataContainersMap decides whether to
 * take an update and how colours pack into bytes. One static Protocol16 instance serializes
 * everything, and values are compared as the bytes they serialize to.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Local;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests.Libs
{
    public class SerializationTests
    {
        private static readonly Protocol16 Protocol = new Protocol16();

        /// <summary>
        /// Each field gets a value other than its default. Long exceeds the int range, and the
        /// string array holds an empty string.
        /// </summary>
        private static UniversalSerializedData NewUniversal() => new UniversalSerializedData
        {
            Byte = 7, Int = -42, Long = 1L << 40, Short0 = -3, Short1 = 300,
            BoolArray = new[] { true, false }, ByteArray = new byte[] { 1, 2 }, FloatArray = new[] { 0.5f },
            IntArray = new[] { 9, 8 }, LongArray = new[] { long.MaxValue }, StringArray = new[] { "a", "" },
        };

        /// <summary>
        /// The envelope goes to bytes and back through Protocol16, and the result must come back as
        /// an object array for SerializedData.Deserialize to read.
        /// </summary>
        private static object[] OverTheWire(SerializedData data) => (object[])Protocol.Deserialize(Protocol.Serialize(SerializedData.Serialize(data)));

        /// <summary>
        /// Covers a stored user record, a session activity record, a pose made by explicit cast
        /// from a Unity Pose, and a material.
        /// </summary>
        public static IEnumerable<object[]> Data()
        {
            yield return new object[] { new UniversalServerUserData { DataId = 3, Version = 9, UserId = 5, Data = NewUniversal() } };
            yield return new object[] { new UniversalSessionActivityData { DataId = 4, ActivityId = 12 } };
            yield return new object[] { (PoseSerializedData)new Pose(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 30f, 0f)) };
            yield return new object[] { new MaterialSerializedData { Id = "m", IndicesColor = new[] { 2 }, ValuesColor = new byte[] { 1, 2, 3, 4 } } };
        }

        [Theory]
        [MemberData(nameof(Data))]
        public void Envelope_ThroughProtocol16_ComesBackAsTheSameTypeAndValues(SerializedData data)
        {
            var copy = SerializedData.Deserialize(OverTheWire(data));

            Assert.IsType(data.GetType(), copy);
            // Equality is checked on re-serialized bytes, so the data types need no equality
            // members of their own.
            Assert.Equal(Protocol.Serialize(SerializedData.Serialize(data)), Protocol.Serialize(SerializedData.Serialize(copy)));
        }

        [Fact]
        public void LocalData_BytesAsKeptInPlayerPrefs_RoundTripIntoTheExistingNestedInstance()
        {
            var local = new UniversalLocalData { Key = "k1", Data = NewUniversal() };
            // Base64 text is the form these bytes take when kept as a string.
            var text = Convert.ToBase64String(local.SerializeBytes());
            var loaded = new UniversalLocalData();
            // The nested instance is captured before loading. The later Assert.Same shows that
            // loading fills this object rather than replacing it.
            var nested = loaded.Data;

            loaded.DeserializeBytes(Convert.FromBase64String(text));

            Assert.Equal("k1", loaded.Key);
            Assert.Same(nested, loaded.Data);
            Assert.Equal(local.Data.SerializeBytes(), loaded.Data.SerializeBytes());
            // 1L << 40 coming back intact shows the long slot is not narrowed.
            Assert.Equal(1L << 40, loaded.Data.Long);
            Assert.Equal(new[] { "a", "" }, loaded.Data.StringArray);
        }

        [Fact]
        public void Reading_SkipsNullsAndOtherTypes_KeepsSlotsMissingFromOlderData()
        {
            var data = new UniversalSerializedData { Int = 1, Long = 9 };
            // Slot 0 and slot 1 fill BoolArray and Byte, and the null in slot 2 leaves ByteArray
            // as DummyByteArray. Neither Int nor Long takes the 7L, so both keep their earlier
            // values 1 and 9.
            var olderPayload = new object[] { new[] { true }, (byte)3, null, null, 7L };

            data.DeserializeBytes(Protocol.Serialize(olderPayload));

            Assert.Equal(new[] { true }, data.BoolArray);
            Assert.Equal(3, data.Byte);
            Assert.Same(SerializedData.DummyByteArray, data.ByteArray);
            Assert.Equal(1, data.Int);
            Assert.Equal(9, data.Long);

            var local = new UniversalLocalData { Key = "old", Data = { Int = 4 } };
            // A null nested slot leaves the existing nested data (Int 4) untouched, while the key
            // is replaced.
            local.DeserializeBytes(Protocol.Serialize(new object[] { "new", null }));
            Assert.Equal("new", local.Key);
            Assert.Equal(4, local.Data.Int);
        }

        /// <summary>
        /// Null comes back for any of these: a non-array input, a type id that is not an int (1L
        /// included), values that are not an array, a three-element envelope, or the unknown id -1.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("text")]
        [InlineData(1L)]
        public void Deserialize_GivesNullForAnythingButATypeIdAndValues(object obj)
        {
            Assert.Null(SerializedData.Deserialize(obj));
            Assert.Null(SerializedData.Deserialize(new object[] { obj, new object[0] }));
            Assert.Null(SerializedData.Deserialize(new object[] { 0, obj }));
            Assert.Null(SerializedData.Deserialize(new object[] { 0, new object[0], obj }));
            Assert.Null(SerializedData.Deserialize(new object[] { -1, new object[0] }));
        }

        /// <summary>
        /// The stored version is 5. In incrementing mode only 6 is taken. Otherwise 3 is taken but
        /// 5 is refused, so any version other than the stored one wins.
        /// </summary>
        [Theory]
        [InlineData(6, true, true)]
        [InlineData(5, true, false)]
        [InlineData(3, true, false)]
        [InlineData(3, false, true)]
        [InlineData(5, false, false)]
        public void UpdateIfNeed_TakesNewerVersions_OrAnyOtherWhenNotIncrementing(int version, bool incrementMode, bool expected)
        {
            var map = new StoredDataContainersMap<UserStoredData>();
            map.UpdateIfNeed(1, new UniversalServerUserData { DataId = 2, Version = 5 });
            var update = new UniversalServerUserData { DataId = 2, Version = version };

            Assert.Equal(expected, map.UpdateIfNeed(1, update, incrementMode));
            // An accepted update is stored as the same instance, not copied.
            Assert.Equal(expected, ReferenceEquals(update, map.GetOrNull(1, 2)));
        }

        /// <summary>
        /// GetOrInit keys instances by user id and data id. Ids (1,4) return the same object twice,
        /// while (2,4) gets its own.
        /// </summary>
        [Fact]
        public void GetOrInit_KeepsOneInstancePerId_WhichAnyUpdateReplaces_UntilReset()
        {
            var map = new StoredDataContainersMap<UserStoredData>();
            var first = map.GetOrInit<UniversalServerUserData>(1, 4);

            Assert.Equal(4, first.DataId);
            Assert.Same(first, map.GetOrInit<UniversalServerUserData>(1, 4));
            Assert.NotSame(first, map.GetOrInit<UniversalServerUserData>(2, 4));

            // An update replaces the instance GetOrInit made, and sending the same version again
            // is refused.
            Assert.True(map.UpdateIfNeed(1, new UniversalServerUserData { DataId = 4, Version = 0 }));
            Assert.NotSame(first, map.GetOrInit<UniversalServerUserData>(1, 4));
            Assert.False(map.UpdateIfNeed(1, new UniversalServerUserData { DataId = 4, Version = 0 }));

            // After a reset no data remains, so even version -1 is accepted.
            map.ResetDataFor(1);
            Assert.False(map.HasData(1, 4));
            Assert.True(map.UpdateIfNeed(1, new UniversalServerUserData { DataId = 4, Version = -1 }));
        }

        [Fact]
        public void Colours_PackedIntoAnArrayOfAnotherLength_ComeBackFromIt()
        {
            // The Color32 values convert to float colours. Exact byte fractions like 128/255 must
            // still come back equal.
            var colours = new List<Color> { new Color32(255, 0, 128, 255), new Color32(1, 2, 3, 4) };
            // An empty array is passed by ref and replaced with one of 8 bytes, 4 per colour, in
            // RGBA order.
            byte[] bytes = Array.Empty<byte>();

            SerializationUtil.Convert(colours, ref bytes);
            var read = new List<Color>();
            SerializationUtil.Convert(bytes, read);

            Assert.Equal(new byte[] { 255, 0, 128, 255, 1, 2, 3, 4 }, bytes);
            Assert.Equal(colours, read);
        }
    }
}
