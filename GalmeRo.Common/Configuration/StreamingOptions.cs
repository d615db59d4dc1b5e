/*
 * Holds streaming and RTSP settings, each with a default that stays in effect unless it is
 * assigned.
 */
namespace GalmeRo.Common.Configuration
{
	public class StreamingOptions
	{
		public string MasterRtsp { get; set; }
		public string NodeId { get; set; }
		public int MaxSubscriberQueueSize { set; get; } = 10;
		public int MaxConcurrentStreams { set; get; } = 50;
		/// <summary>
		/// The low, medium and high thresholds default to the ascending values 100, 500 and 2000.
		/// </summary>
		public int AdaptiveQueueThresholdLow { set; get; } = 100;
		public int AdaptiveQueueThresholdMedium { set; get; } = 500;
		public int AdaptiveQueueThresholdHigh { set; get; } = 2000;
		public string AgentsRtsp { get; set; } = "rtsp://localhost:8554";
		public int JpegQuality { get; set; } = 5;
		public int FrameRate { get; set; } = 10;
		public int RtspConnectionTimeout { get; set; } = 10;
		public int StreamRestartMaxRetries { get; set; } = 3;
		public int StreamRestartDelaySeconds { get; set; } = 3;
	}
}
