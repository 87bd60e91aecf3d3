using System.Security;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Ovr
{
	/// <summary>
	/// Specifies which eye is being used for rendering. 
	/// This type explicitly does not include a third "NoStereo" option, as such is 
	/// affirmatively part of the API.
	/// </summary>
	enum Eye // ovrEyeType
	{
		/// <summary>
		/// A separate type from OVREye with the same numbers, so converting between them needs a
		/// cast.
		/// </summary>
		Left	= 0,
		Right	= 1,
		Count	= 2,
	}

	/// <summary>
	/// Numbered implicitly from None = 0 up to Count = 6, so the order fixes the values.
	/// </summary>
	enum RenderAPIType // ovrRenderAPIType 
	{
		None,				// No API is enabled.
		OpenGL,
		Android_GLES,			// OpenGL ES on Android.
		D3D9,
		D3D10,
		D3D11,
		Count
	}

	[StructLayout(LayoutKind.Explicit)]
	struct Recti
	{
		/// <summary>
		/// Size starts at byte 8, so Pos has to fit within the first 8 bytes.
		/// </summary>
		[FieldOffset(0)]
		public Vector2i Pos;
		[FieldOffset(8)]
		public Sizei Size;
	}

	/// <summary>
	/// Each value is a single bit, so states are combined and tested bitwise.
	/// </summary>
	enum StatusBits // ovrStatusBits
	{
		// Orientation is currently tracked (connected and in use).
		OrientationTracked	= 0x0001,
		// Position is currently tracked (false if out of range)
		PositionTracked		= 0x0002,
		// Applies only to Debug HMD, indicates that camera pose and angles are valid.
		CameraPoseTracked	= 0x0004,
		// Position tracking device connected.
		PositionConnected	= 0x0020,
		// HMD Connected.
		HmdConnected		= 0x0080,
	}

	// Configuration bits set by user.
	enum HmdCaps // ovrHmdCaps
	{
		// These bits can be modified by calls to ovrHmd_SetEnabledCaps.
		DebugDevice			= 0x0010,   /* <B>(read only)</B> Specifies that the returned HMD is a "fake" HMD (used for debugging) as opposed to being connected to actual HMD hardware. */


		// These flags are currently passed into the service. May change without notice.
		Present				= 0x0001,  /* <B>(read only)</B> The HMD is plugged in and detected by the system. */

		Available			= 0x0002,  /* <B>(read only)</B> The HMD and its sensor are available for use (if not already in use by another application). */
		Captured			= 0x0004,  /* <B>(read only)</B> The HMD and its sensor are currently owned and in use by an application. */
		ExtendDesktop		= 0x0008,  /* <B>(read only)</B> The desktop is set in HMD mode. (This flag can't be changed outside the process that has claimed the HMD for use).*/
		NoVSync				= 0x1000,  /* <B>(read only)</B> Disables waiting when calling ovrHmd_EndFrame, regardless of whether the ovrDistortionCaps_TimeWarp flag is specified. Lag will be minimized, but tearing may be visible. */
		DisplayOff			= 0x0040,  /* <B>(read only)</B> Turns off HMD screen output. Can be used to recenter camera tracking origin. */
		/// <summary>
		/// Shares the value 0x0080 with StatusBits.HmdConnected, so values from the two enums must
		/// not be mixed.
		/// </summary>
		LowPersistence		= 0x0080,  /* <B>(read and write)</B> Turns on  low-persistence mode. Note that ovrDistortionCaps_TimeWarp is required to help with display inversion. */
		DynamicPrediction   = 0x0200,  /* <B>(read and write)</B> Adjusts prediction dynamically based on internally measured latency. ovrDistortionCaps_TimeWarp is required for this. */
		NoMirrorToWindow	= 0x2000,  /* <B>(read and write)</B> Disables mirroring of this HMD to a window. Can be used on a per-HMD basis. */

		/// <summary>
		/// 0x32C0 = NoMirrorToWindow | NoVSync | DynamicPrediction | LowPersistence | DisplayOff.
		/// </summary>
		WritableMask		= 0x32C0,  /* Bits that can be modified by the application. */
		/// <summary>
		/// This is the writable mask without NoVSync (0x32C0 - 0x1000).
		/// </summary>
		ServiceMask			= 0x22C0,  /* Bits passed into the service. */
	}

	// Capability bits that can be queried about the HMD - see ovrHmd_GetTrackingCaps doc
	enum TrackingCaps
	{
		// These flags can be passed into ovrHmd_ConfigureTracking
		Orientation			= 0x0010,    /* Supports orientation tracking (IMU). */
		MagYawCorrection	= 0x0020,    /* Supports yaw drift correction via a magnetometer. */
		Position			= 0x0040,    /* Supports positional tracking. */
		Idle				= 0x0100,
	}

	// Distortion capability bits for distortion rendering, described by ovrDistortionCaps
	enum DistortionCaps // ovrDistortionCaps
	{
		/// <summary>
		/// 0x0004 is unassigned here.
		/// </summary>
		Chromatic			= 0x0001,
		TimeWarp			= 0x0002,   /* Supports timewarp. */
		Vignette			= 0x0008,	/* Supports vignetting around the edges of the view. */
		NoRestore			= 0x0010,
		FlipInput			= 0x0020,
		SRGB				= 0x0040,
		Overdrive			= 0x0080,
		HqDistortion		= 0x0100,
		LinuxDevFullscreen	= 0x0200,
		ComputeShader		= 0x0400,
		/// <summary>
		/// This bit lies above 16 bits, so the full int width is needed.
		/// </summary>
		ProfileNoTimewarpSpinWaits = 0x10000,
	}

	// The type of a HMD.
	enum HmdType // ovrHmdType
	{
		/// <summary>
		/// Values are not contiguous, so they cannot serve as array indices.
		/// </summary>
		None      = 0,
		DK1       = 3,
		DKHD      = 4,
		DK2       = 6,
		BlackStar = 7,
		CB        = 8,
		Other     = 9,
	}
}
