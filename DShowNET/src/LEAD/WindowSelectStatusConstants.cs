/*
 * Status values passed to ILMScrCapUserCallback.WindowDataProc, numbered 0 to 2.
 */
namespace DShowNET.LEAD
{
	/// <summary>
	/// WindowSelectStatusConstants
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public enum WindowSelectStatusConstants
	{
		WINDOW_SELECT_STATUS_UPDATE = 0,
		WINDOW_SELECT_STATUS_SELECTED = 1,
		WINDOW_SELECT_STATUS_CANCELED = 2
	}
}
