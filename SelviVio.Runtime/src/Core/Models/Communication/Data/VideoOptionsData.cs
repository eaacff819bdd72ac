/*
 * Firestore-stored video parameters in three profiles (high, low, screen share), each with a frame
 * rate, width and height, plus switches for dual stream and screen-share frame.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;


namespace SelviVio.Runtime.Core.Models.Communication.Data
{
    [FirestoreData]
    public class VideoOptionsData : SerializedData
    {
        /// <summary>
        /// Frame rates are bytes and so cap at 255, while widths and heights are shorts and cap at
        /// 32767.
        /// </summary>
        [FirestoreProperty]
        public byte FrameRateHigh { get; set; } = 24;

        [FirestoreProperty]
        public short WidthHigh { get; set; } = 1280;

        [FirestoreProperty]
        public short HeightHigh { get; set; } = 720;


        /// <summary>
        /// The low profile defaults to a quarter of the high size on each side: 1280/4 = 320 and
        /// 720/4 = 180.
        /// </summary>
        [FirestoreProperty]
        public byte FrameRateLow { get; set; } = 5;

        [FirestoreProperty]
        public short WidthLow { get; set; } = 320;

        [FirestoreProperty]
        public short HeightLow { get; set; } = 180;


        /// <summary>
        /// Screen share defaults to 1920x1080 at 10 fps.
        /// </summary>
        [FirestoreProperty]
        public byte FrameRateScreenShare { get; set; } = 10;

        [FirestoreProperty]
        public short WidthScreenShare { get; set; } = 1920;

        [FirestoreProperty]
        public short HeightScreenShare { get; set; } = 1080;


        [FirestoreProperty]
        public bool UseDualStream { get; set; } = true;

        [FirestoreProperty]
        public bool UseScreenShareFrame { get; set; } = true;
    }
}
