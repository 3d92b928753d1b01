/*
 * Dual COM interface to a screen-capture object, mostly a set of properties exposed as get_/put_
 * pairs. A few action methods sit among them: SelectRegionTool, SelectWindowTool, ChangeSettings
 * and CancelSourceSelection. SetCallbackObject attaches an ILMScrCapUserCallback for native
 * notifications. Every method returns the HRESULT directly because of PreserveSig, so callers must
 * check the int themselves. Declaration order defines the vtable slots after IDispatch, so members
 * must stay in this order.
 */
using System;
using System.Runtime.InteropServices;
namespace DShowNET.LEAD
{
	/// <summary>
    /// ILMScrCap Interface
	/// </summary>
	[ComImport, Guid("E2B7DBE2-38C5-11D5-91F6-00104BDB8FF9"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface ILMScrCap
	{
		/// <summary>
		/// Each getter writes its value through an out parameter and returns only the status code.
		/// A failed call can leave the out value unset, so check the result before using it.
		/// </summary>
		[PreserveSig]
		int get_CaptureSource(
			out CaptureSourceConstants source );
		
		/// <summary>
		/// Enum-typed parameters marshal as their underlying integer, so the enum numbering must
		/// match the values the native object expects.
		/// </summary>
		[PreserveSig]
		int put_CaptureSource(
			[In] CaptureSourceConstants source );

		[PreserveSig]
		int get_SourceWindowHandle(
			out long handle );
		
		[PreserveSig]
		int put_SourceWindowHandle(
			[In] long handle );

		[PreserveSig]
		int get_CaptureFrameRate(
			out float rate );

		[PreserveSig]
		int put_CaptureFrameRate(
			[In] float rate );

		[PreserveSig]
		int get_ShowCursor(
			out Boolean fShowCursor );
		
		[PreserveSig]
		int put_ShowCursor(
			[In] Boolean fShowCursor );

		[PreserveSig]
		int get_CursorIcon(
			out CursorIconConstants pCurIcon );
		
		[PreserveSig]
		int put_CursorIcon(
			[In] CursorIconConstants CurIcon );

		[PreserveSig]
		int get_SourceWidth(
			out long width );
		
		[PreserveSig]
		int put_SourceWidth(
			[In] long width );

		[PreserveSig]
		int get_EnableRegion(
			out Boolean fEnableRegion );
		
		[PreserveSig]
		int put_EnableRegion(
			[In] Boolean fEnableRegion );

		/// <summary>
		/// RegionLeft, RegionTop, RegionRight and RegionBottom give the region as four edges rather
		/// than an origin plus a size.
		/// </summary>
		[PreserveSig]
		int get_RegionLeft(
			out long left );
		
		[PreserveSig]
		int put_RegionLeft(
			[In] long left );

		[PreserveSig]
		int get_RegionTop(
			out long top );
		
		[PreserveSig]
		int put_RegionTop(
			[In] long top );

		[PreserveSig]
		int get_RegionRight(
			out long right );
		
		[PreserveSig]
		int put_RegionRight(
			[In] long right );

		[PreserveSig]
		int get_RegionBottom(
			out long bottom );
		
		[PreserveSig]
		int put_RegionBottom(
			[In] long bottom );

		[PreserveSig]
		int get_ConnectionStatus(
			out Boolean pbConnected );

		[PreserveSig]
		int SelectRegionTool();

		[PreserveSig]
		int get_ShowPanWindow(
			out Boolean pShowPanWindow );
		
		[PreserveSig]
		int put_ShowPanWindow(
			[In] Boolean newShowPanWindow );

		[PreserveSig]
		int SelectWindowTool();

		/// <summary>
		/// pUserData is passed as an opaque IntPtr. Each callback method in ILMScrCapUserCallback
		/// also takes a pUserData pointer.
		/// </summary>
		[PreserveSig]
		int SetCallbackObject(
			[In] ILMScrCapUserCallback pCallbackObject,
			[In] System.IntPtr pUserData );

		[PreserveSig]
		int get_ShowCrossLines(
			out Boolean pShowCrossLines );
		
		[PreserveSig]
		int put_ShowCrossLines(
			[In] Boolean newShowCrossLines );

		[PreserveSig]
		int get_ShowXYPosInfo(
			out Boolean pShowXYPosInfo );
		
		[PreserveSig]
		int put_ShowXYPosInfo(
			[In] Boolean newShowXYPosInfo );

		[PreserveSig]
		int get_ShowWHInfo(
			out Boolean pShowWHInfo );
		
		[PreserveSig]
		int put_ShowWHInfo(
			[In] Boolean newShowWHInfo );

		[PreserveSig]
		int get_WindowCaptureOption(
			out WindowCaptureOptionConstants pWindowCaptureOption );
		
		[PreserveSig]
		int put_WindowCaptureOption(
			[In] WindowCaptureOptionConstants newWindowCaptureOption );

		[PreserveSig]
		int get_TrackWindow(
			out Boolean pTrackWindow);
		
		[PreserveSig]
		int put_TrackWindow(
			[In] Boolean newTrackWindow );

		[PreserveSig]
		int get_FillColor(
			out long pFillColor );
		
		[PreserveSig]
		int put_FillColor(
			[In] long newFillColor );

		[PreserveSig]
		int get_NotifyCallback(
			out long pNotifyCallback );
		
		/// <summary>
		/// Typed as long rather than NotifyCallbackConstants. A combination of those power-of-two
		/// values would be written as its numeric OR, e.g. NOTIFY_CLOSE | NOTIFY_AREACHANGE = 1 | 4
		/// = 5.
		/// </summary>
		[PreserveSig]
		int put_NotifyCallback(
			[In] long newNotifyCallback );

		/// <summary>
		/// The OnSourceClose, OnSourceMinimize and OnSourceAreaChange properties take the matching
		/// enums from LMScrCapEnums.
		/// </summary>
		[PreserveSig]
		int get_OnSourceClose(
			out SourceCloseConstants pOnSourceClose );
		 
		[PreserveSig]
		int put_OnSourceClose(
			[In] SourceCloseConstants newOnSourceClose );

		[PreserveSig]
		int get_OnSourceMinimize(
			out SourceMinimizeConstants pOnSourceMinimize );
		
		[PreserveSig]
		int put_OnSourceMinimize(
			[In] SourceMinimizeConstants newSourceMinimize );

		[PreserveSig]
		int get_OnSourceAreaChange(
			out SourceAreaChangeConstants pOnSourceAreaChange );
		
		[PreserveSig]
		int put_OnSourceAreaChange(
			[In] SourceAreaChangeConstants newOnSourceAreaChange );

		[PreserveSig]
		int get_CustomCursor(
			out long pCustomCursor );
		
		[PreserveSig]
		int put_CustomCursor(
			[In] long newCustomCursor );

		[PreserveSig]
		int ChangeSettings(
			[In] Boolean bBegin );

		[PreserveSig]
		int CancelSourceSelection();
	}
}
