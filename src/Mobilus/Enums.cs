/*
 * Small enumerations for media formats, drop-down states, speaker positions, slider orientation
 * and listbox style, each declared in its own namespace.
 */
namespace Mobilus.Media
{
	public enum MediaType
	{
		MP3,
		OGG,
		WAV
	}
}

namespace Mobilus.Skin
{
	public enum DropDownStatus
	{
		Hidden,
		Expanding,
		Expanded,
		Contracting
	}
}

namespace Mobilus.Skin.Absolutes
{
	public enum SpeakerComponentType
	{
		FrontLeft,
		FrontRight,
		RearLeft,
		RearRight
	}
}

namespace Mobilus.Skin.InterfaceObjects
{
	public enum SliderOrientation
	{
		Vertical,
		Horizontal
	}
}

namespace Mobilus.XML
{
	public enum ListboxStyle
	{
		Detailed
	}
}
