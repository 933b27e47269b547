/*
 * Option and result classes for creating voice channels and capturing voice. The two result
 * classes derive from EventBase.
 */
namespace rail
{
	public class CreateVoiceChannelOption
	{
		public EnumRailVoiceChannelSpeakerState speaker_state;
	}

	public class CreateVoiceChannelResult : EventBase
	{
		public RailVoiceChannelID voice_channel_id = new RailVoiceChannelID();
	}

	public class RailVoiceCaptureOption
	{
		public EnumRailVoiceCaptureFormat voice_data_format;
	}

	// Describes the desired raw audio format for voice source capture
	public class RailVoiceCaptureSpecification
	{
		public EnumRailVoiceCaptureChannel channels;
		public uint samples_per_second;
		public uint bits_per_sample;
		/// <summary>
		/// Uses the same format enum as RailVoiceCaptureOption.voice_data_format.
		/// </summary>
		public EnumRailVoiceCaptureFormat capture_format;
	}

	public class VoiceDataCapturedEvent : EventBase
	{
		/// <summary>
		/// Flags whether this capture event carries the last package.
		/// </summary>
		public bool is_last_package;
	}
} // namespace rail
