/*
 * Values for the ILMScrCap WindowCaptureOption property, numbered 0 and 1.
 */
namespace DShowNET.LEAD
{
	/// <summary>
	/// WindowCaptureOptionConstants
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public enum WindowCaptureOptionConstants{
		CAPTUREOPTION_VISIBLE_WINDOW = 0,
		CAPTUREOPTION_ALL_WINDOW = 1
	}
}
