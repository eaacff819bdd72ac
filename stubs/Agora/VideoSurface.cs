// Stand-in for the Agora RTC SDK's video view component (Agora.Rtc.VideoSurface): holds the user and source it is
// set for; no video frames ever arrive, so it never puts a texture on the object.
using UnityEngine;

namespace Agora.Rtc
{
    public class VideoSurface : MonoBehaviour
    {
        public uint Uid { get; private set; }
        public string ChannelId { get; private set; }
        public VIDEO_SOURCE_TYPE SourceType { get; private set; }
        public bool Enable { get; private set; }

        public void SetForUser(uint uid, string channelId, VIDEO_SOURCE_TYPE sourceType)
        {
            Uid = uid;
            ChannelId = channelId;
            SourceType = sourceType;
        }

        public void SetEnable(bool enable)
        {
            Enable = enable;
        }
    }
}
