/*
 * Values read and written by ILMScrCap get_CaptureSource and put_CaptureSource, numbered 0 to 3.
 */
namespace DShowNET.LEAD
{
	/// <summary>
	/// CaptureSourceConstants
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public enum CaptureSourceConstants
	{
		CAPTURE_FULLSCREEN = 0,
		CAPTURE_ACTIVEWINDOW = 1,
		CAPTURE_ACTIVECLIENT = 2,
		CAPTURE_SELECTEDWINDOW = 3
	}
}
