// Stand-in for the RtspClientSharp package's frame types (RtspClientSharp.RawFrames[.Video]).
// Only the members GalmeRo.Common AgentProxy reads; the stand-in client never creates a frame.

namespace RtspClientSharp.RawFrames
{
    public abstract class RawFrame
    {
        public ArraySegment<byte> FrameSegment { get; }
    }
}

namespace RtspClientSharp.RawFrames.Video
{
    public abstract class RawVideoFrame : RawFrame
    {
    }

    public sealed class RawH264IFrame : RawVideoFrame
    {
        public ArraySegment<byte> SpsPpsSegment { get; }
    }
}
