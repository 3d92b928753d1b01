/*
 * Cursor choices for ILMScrCap get_CursorIcon and put_CursorIcon, numbered 0 to 14. The numbers
 * cross into native code, so members must not be renumbered.
 */
namespace DShowNET.LEAD
{
	/// <summary>
	/// CursorIconConstants
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public enum CursorIconConstants
	{
		CURSOR_ARROW = 0,
		CURSOR_IBEAM = 1,
		CURSOR_WAIT = 2,
		CURSOR_CROSS = 3,
		CURSOR_UPARROW = 4,
		CURSOR_SIZENWSE = 5,
		CURSOR_SIZENESW = 6,
		CURSOR_SIZEWE = 7,
		CURSOR_SIZENS = 8,
		CURSOR_SIZEALL = 9,
		CURSOR_NO = 10,
		CURSOR_APPSTARTING = 11,
		CURSOR_HELP = 12,
		CURSOR_ACTUAL = 13,
		CURSOR_CUSTOM = 14

	}
}
