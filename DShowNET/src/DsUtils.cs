using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DShowNET
{
  [ComVisible(false)]
  public class DsUtils
  {
    /// <summary>
    /// True when DirectX 8.1 (recorded as 4.08.01) or newer is installed.
    /// </summary>
    public static bool IsCorrectDirectXVersion()
    {
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DirectX"))
      {
        Version version;
        return key != null && Version.TryParse(key.GetValue("Version") as string, out version)
          && version >= new Version(4, 8, 1);
      }
    }

    /// <summary>
    /// Shows the settings pages of the filter's capture pin; false when the pin has none.
    /// </summary>
    public static bool ShowCapPinDialog(ICaptureGraphBuilder2 bld, IBaseFilter flt, IntPtr hwnd)
    {
      object comObj = null;
      DsCAUUID cauuid = new DsCAUUID();
      try
      {
        Guid cat = PinCategory.Capture;
        Guid type = MediaType.Video;
        Guid iid = typeof(IAMStreamConfig).GUID;
        // Asks for IAMStreamConfig on the capture video pin; the same object is then asked for its
        // property pages.
        int hr = bld.FindInterface(ref cat, ref type, flt, ref iid, out comObj);
        if (hr != 0)
          return false;

        ISpecifyPropertyPages spec = comObj as ISpecifyPropertyPages;
        if (spec == null || spec.GetPages(out cauuid) != 0)
          return false;

        // The frame is modal and returns when closed; hwnd owns it and 30,30 is its position.
        hr = OleCreatePropertyFrame(hwnd, 30, 30, null, 1, ref comObj, cauuid.cElems, cauuid.pElems, 0, 0, IntPtr.Zero);
        return hr == 0;
      }
      finally
      {
        // Runs on every path, so the page array and the pin are released even when GetPages or the
        // frame fails.
        if (cauuid.pElems != IntPtr.Zero)
          Marshal.FreeCoTaskMem(cauuid.pElems);
        if (comObj != null)
          Marshal.ReleaseComObject(comObj);
      }
    }

    [DllImport("olepro32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
    private static extern int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y,
      string lpszCaption, int cObjects,
      [In, MarshalAs(UnmanagedType.Interface)] ref object ppUnk,
      int cPages, IntPtr pPageClsID, int lcid, int dwReserved, IntPtr pvReserved);
  }

  /// <summary>
  /// OLE Automation booleans.
  /// </summary>
  [ComVisible(false)]
  public class DsHlp
  {
    public const int OATRUE = -1;
    public const int OAFALSE = 0;
  }

  /// <summary>
  /// Event codes of the filter graph.
  /// </summary>
  [ComVisible(false)]
  public enum DsEvCode
  {
    None = 0,
    Complete = 0x01,
  }
}
