/*
 * Holds fixed GUID and property-key constants, a thin volume and mute wrapper over an injected
 * interface, and shared theme colors and paddings. The wrapper turns each failing HRESULT into an
 * exception through Marshal.ThrowExceptionForHR, so callers see errors as exceptions rather than
 * return codes.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// GuidOne through GuidSeven are built from identical arguments and so compare equal. GuidEight
/// differs, and GuidInfo pairs a format id with property id 14.
/// </summary>
public static class KnownGuids
{
	public static readonly Guid GuidOne = new Guid(497408003, 54418, 20189, 140, 35, 224, 192, 255, 238, 127, 14);
	public static readonly Guid GuidTwo = new Guid(497408003, 54418, 20189, 140, 35, 224, 192, 255, 238, 127, 14);
	public static readonly Guid GuidThree = new Guid(497408003, 54418, 20189, 140, 35, 224, 192, 255, 238, 127, 14);
	public static readonly Guid GuidFour = new Guid(497408003, 54418, 20189, 140, 35, 224, 192, 255, 238, 127, 14);
	public static readonly Guid GuidFive = new Guid(497408003, 54418, 20189, 140, 35, 224, 192, 255, 238, 127, 14);
	public static readonly Guid GuidSix = new Guid(497408003, 54418, 20189, 140, 35, 224, 192, 255, 238, 127, 14);
	public static readonly Guid GuidSeven = new Guid(497408003, 54418, 20189, 140, 35, 224, 192, 255, 238, 127, 14);
	public static readonly Guid GuidEight = new Guid(4053730893, 2092, 20007, 188, 115, 104, 130, 161, 187, 142, 76);
	public static readonly DeviceDescriptor GuidInfo = new DeviceDescriptor()
	{
		fmtid = new Guid(2757502286, 57116, 20221, 128, 32, 103, 209, 70, 168, 80, 224),
		pid = 14
	};
}

/// <summary>
/// Each method forwards to the interface and passes its HRESULT to Marshal.ThrowExceptionForHR. A
/// success code returns normally and a failure code throws, so a getter hands back its out value
/// only after a successful call.
/// </summary>
public sealed class VolumeLevelAccessor
{
	IChannelInfoInterface AudioEndpointVolume;
	internal VolumeLevelAccessor(IChannelInfoInterface audioEndpointVolume)
	{
		this.AudioEndpointVolume = audioEndpointVolume;
	}

	public float GetVolume()
	{
		float level;
		Marshal.ThrowExceptionForHR(AudioEndpointVolume.GetMasterVolumeLevelScalar(out level));
		return level;
	}

	public void SetVolume(float value)
	{
		// The interface takes the event context by ref, so a local is needed; Guid.Empty is sent
		// each time.
		Guid eventContext = Guid.Empty;
		Marshal.ThrowExceptionForHR(AudioEndpointVolume.SetMasterVolumeLevelScalar(value, ref eventContext));
	}

	public bool GetMute()
	{
		bool result;
		Marshal.ThrowExceptionForHR(AudioEndpointVolume.GetMute(out result));
		return result;
	}

	public void SetMute(bool value)
	{
		Guid eventContext = Guid.Empty;
		Marshal.ThrowExceptionForHR(AudioEndpointVolume.SetMute(value, ref eventContext));
	}
}

/// <summary>
/// These fields are static and writable, so any code can change them. Aliases such as BorderColor
/// copy their source when the type initializes, in declaration order, and Color is a struct.
/// Reassigning Gray192 later therefore leaves BorderColor unchanged, and BaseLight and the
/// AccentGray fields behave the same way.
/// </summary>
public static class ThemeColors
{
	public static System.Drawing.Color WhiteColor = System.Drawing.Color.White;
	public static System.Drawing.Color DarkGrayColor = System.Drawing.Color.DarkGray;
	public static System.Drawing.Color Gray230 = System.Drawing.Color.FromArgb(230, 230, 230);
	public static System.Drawing.Color Gray218 = System.Drawing.Color.FromArgb(218, 218, 218);
	public static System.Drawing.Color Gray192 = System.Drawing.Color.FromArgb(192, 192, 192);
	public static System.Drawing.Color Gray244 = System.Drawing.Color.FromArgb(244, 244, 244);
	public static System.Drawing.Color BorderColor = Gray192;
	public static System.Drawing.Color BlackPrimary = System.Drawing.Color.Black;
	public static System.Drawing.Color BlackSecondary = System.Drawing.Color.Black;
	public static System.Drawing.Color GrayDefault = System.Drawing.Color.Gray;
	public static System.Drawing.Color Gray225 = System.Drawing.Color.FromArgb(225, 225, 225);
	public static System.Drawing.Color Gray80 = System.Drawing.Color.FromArgb(80, 80, 80);
	public static System.Drawing.Color BlackTertiary = System.Drawing.Color.Black;
	public static System.Drawing.Color GrayAlternate = System.Drawing.Color.Gray;
	public static int SpacingSmall = 6;
	public static int SpacingLarge = 16;
	public static System.Drawing.Color BlackQuaternary = System.Drawing.Color.Black;
	public static System.Drawing.Color GrayMuted = System.Drawing.Color.Gray;
	public static System.Drawing.Color Gray150 = System.Drawing.Color.FromArgb(150, 150, 150);
	public static System.Drawing.Color Gray110 = System.Drawing.Color.FromArgb(110, 110, 110);
	public static System.Drawing.Color Gray70 = System.Drawing.Color.FromArgb(70, 70, 70);
	public static System.Drawing.Color Gray180 = System.Drawing.Color.FromArgb(180, 180, 180);
	public static System.Windows.Forms.Padding InnerPadding = new System.Windows.Forms.Padding(3, 2, 3, 3);
	public static System.Windows.Forms.Padding OuterPadding = new System.Windows.Forms.Padding(4, 4, 4, 5);
	public static System.Drawing.Color BaseLight = Gray230;
	public static System.Drawing.Color Gray162 = System.Drawing.Color.FromArgb(162, 162, 162);
	public static System.Drawing.Color Gray132 = System.Drawing.Color.FromArgb(132, 132, 132);
	public static System.Drawing.Color Gray50 = System.Drawing.Color.FromArgb(50, 50, 50);
	public static System.Drawing.Color AccentGray162 = Gray162;
	public static System.Drawing.Color AccentGray132 = Gray132;
	public static System.Drawing.Color AccentGray50 = Gray50;
}
