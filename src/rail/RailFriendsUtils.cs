/*
 * Data classes for crash info, text-filtering results and image data. Only the image result
 * derives from EventBase.
 */
namespace rail
{
	public class RailCrashInfo
	{
		public RailUtilsCrashType exception_type;
	}

	public class RailDirtyWordsCheckResult
	{
		public EnumRailDirtyWordsType dirty_type;
		public string replace_string;
	}

	public class RailGetImageDataResult : EventBase
	{
		public string image_data;
		public RailImageDataDescriptor image_data_descriptor = new RailImageDataDescriptor();
	}

	/// <summary>
	/// Describes the image layout: width, height, bits per pixel, row stride in bytes and pixel
	/// format.
	/// </summary>
	public class RailImageDataDescriptor
	{
		public EnumRailImagePixelFormat pixel_format;
		public uint image_height;
		public uint stride_in_bytes;
		public uint image_width;
		public uint bits_per_pixel;
	}
} // namespace rail
