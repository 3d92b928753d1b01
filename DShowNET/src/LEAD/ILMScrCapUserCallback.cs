/*
 * Callback interface that client code implements and passes to ILMScrCap.SetCallbackObject. The
 * capture object calls it with region edges, a window handle with its selection status, or a
 * notification kind. Each call also carries the user-data pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace DShowNET.LEAD
{
	/// <summary>
	/// ILMScrCapUserCallback Interface
	/// </summary>
	[ComImport, Guid("E2B7DBF5-38C5-11D5-91F6-00104BDB8FF9"),
	InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
	[ComVisible(true)]
	public interface ILMScrCapUserCallback
	{
		int RegionDataProc(long lLeft,
			long lTop,
			long lRight,
			long lBottom,
			IntPtr pUserData);
		
		/// <summary>
		/// WindowStatus uses WindowSelectStatusConstants, which separates an update (0), a
		/// selection (1) and a cancellation (2).
		/// </summary>
		int WindowDataProc(long lWindow,
			WindowSelectStatusConstants WindowStatus,
			IntPtr pUserData);
		
		int NotifyCallbackProc(NotifyCallbackConstants NotifyCallback,
			IntPtr pUserData);
	}
}
