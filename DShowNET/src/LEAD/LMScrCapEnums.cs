/*
 * Enums for the ILMScrCap OnSourceClose, OnSourceMinimize and OnSourceAreaChange properties, and
 * for NotifyCallbackProc. The first three are plain sequential choices starting at 0.
 * NotifyCallbackConstants uses powers of two, so its values can be combined as bit flags.
 */
namespace DShowNET.LEAD
{
	//OnSourceClose constants
	[System.Runtime.InteropServices.ComVisible(false)]
    public enum SourceCloseConstants
	{
		CLOSE_STOP_CAPTURING = 0,
		CLOSE_CONTINUE_FROM_LAST_POS = 1,
		CLOSE_FILL_COLOR = 2
	}

	//OnSourceMinimize constants
	[System.Runtime.InteropServices.ComVisible(false)]
    public enum SourceMinimizeConstants
	{
		MINIMIZE_PAUSE_CAPTURING = 0,
		MINIMIZE_STOP_CAPTURING = 1,
		MINIMIZE_CONTINUE_FROM_LAST_POS = 2,
		MINIMIZE_FILL_COLOR = 3
	}

	//OnSourceAreaChange constants
	[System.Runtime.InteropServices.ComVisible(false)]
    public enum SourceAreaChangeConstants
	{
		AREACHANGE_CAPTURE_OTHER_WINDOWS = 0,
		AREACHANGE_FILL_UNCOVERED_AREA = 1,
		AREACHANGE_AUTORECONNECT = 2
	}

	[System.Runtime.InteropServices.ComVisible(false)]
    public enum NotifyCallbackConstants
	{
		/// <summary>
		/// Starts at 1, so no member stands for "none". Testing a combined value uses a bitwise
		/// AND, e.g. 5 &amp; NOTIFY_MINIMIZE is 0.
		/// </summary>
		NOTIFY_CLOSE = 1,
		NOTIFY_MINIMIZE = 2,
		NOTIFY_AREACHANGE = 4
	}

}
