using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DShowNET
{
  /// <summary>
  /// DirectShow's COM interfaces that this library's callers use. Each declares DirectShow's own
  /// slots in order up to the last one that is called; later slots are left out.
  /// </summary>
  [ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IBaseFilter
  {
    /// <summary>
    /// IBaseFilter extends IPersist and IMediaFilter, so their methods take the first slots.
    /// Interop binds each method by position, so reordering or dropping an earlier line sends every
    /// later call to the wrong function.
    /// </summary>
    [PreserveSig] int GetClassID(out Guid pClassID);
    [PreserveSig] int Stop();
    [PreserveSig] int Pause();
    [PreserveSig] int Run(long tStart);
    [PreserveSig] int GetState(int dwMilliSecsTimeout, out int filtState);
    [PreserveSig] int SetSyncSource(IntPtr pClock);
    [PreserveSig] int GetSyncSource(out IntPtr pClock);
    [PreserveSig] int EnumPins(out IEnumPins ppEnum);
  }

  [ComImport, Guid("56a86892-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IEnumPins
  {
    /// <summary>
    /// SizeParamIndex = 0 ties the marshalled array length to cPins, so ppPins needs at least cPins
    /// entries. S_FALSE (1) means fewer were fetched, which marks the end.
    /// </summary>
    [PreserveSig]
    int Next(int cPins,
      [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IPin[] ppPins,
      out int pcFetched);
  }

  [ComImport, Guid("56a86891-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IPin
  {
  }

  [ComImport, Guid("56a8689a-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IMediaSample
  {
  }

  [ComImport, Guid("C6E13340-30AC-11d0-A18C-00A0C9118956"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IAMStreamConfig
  {
    [PreserveSig] int SetFormat([In] AMMediaType pmt);
    [PreserveSig] int GetFormat([MarshalAs(UnmanagedType.LPStruct)] out AMMediaType pmt);
    /// <summary>
    /// piSize is the byte size of the structure GetStreamCaps writes to pSCC; the caller allocates
    /// at least that much.
    /// </summary>
    [PreserveSig] int GetNumberOfCapabilities(out int piCount, out int piSize);
    /// <summary>
    /// iIndex runs from 0 to the count from GetNumberOfCapabilities minus one.
    /// </summary>
    [PreserveSig]
    int GetStreamCaps(int iIndex,
      [MarshalAs(UnmanagedType.LPStruct)] out AMMediaType ppmt, IntPtr pSCC);
  }

  [ComImport, Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IGraphBuilder
  {
    [PreserveSig] int AddFilter([In] IBaseFilter pFilter, [In, MarshalAs(UnmanagedType.LPWStr)] string pName);
    [PreserveSig] int RemoveFilter([In] IBaseFilter pFilter);
    [PreserveSig] int EnumFilters(out IntPtr ppEnum);
    [PreserveSig] int FindFilterByName([In, MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);
    [PreserveSig] int ConnectDirect([In] IPin ppinOut, [In] IPin ppinIn, [In] AMMediaType pmt);
    [PreserveSig] int Reconnect([In] IPin ppin);
    [PreserveSig] int Disconnect([In] IPin ppin);
    [PreserveSig] int SetDefaultSyncSource();
    [PreserveSig] int Connect([In] IPin ppinOut, [In] IPin ppinIn);
    [PreserveSig] int Render([In] IPin ppinOut);
    [PreserveSig]
    int RenderFile([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFile,
      [In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrPlayList);
  }

  [ComImport, Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ICaptureGraphBuilder2
  {
    [PreserveSig] int SetFiltergraph([In] IGraphBuilder pfg);
    [PreserveSig] int GetFiltergraph(out IGraphBuilder ppfg);
    [PreserveSig]
    int SetOutputFileName([In] ref Guid pType, [In, MarshalAs(UnmanagedType.LPWStr)] string lpstrFile,
      out IBaseFilter ppbf, out IntPtr ppSink);
    [PreserveSig]
    int FindInterface([In] ref Guid pCategory, [In] ref Guid pType, [In] IBaseFilter pf,
      [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppint);
    [PreserveSig]
    int RenderStream([In] ref Guid pCategory, [In] ref Guid pType,
      [In, MarshalAs(UnmanagedType.IUnknown)] object pSource,
      [In] IBaseFilter pfCompressor, [In] IBaseFilter pfRenderer);
  }

  /// <summary>
  /// Dual: the four IDispatch slots come before Run, and InterfaceIsDual reserves them; declared as
  /// IUnknown, every call would land on the wrong slot.
  /// </summary>
  [ComImport, Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IMediaControl
  {
    [PreserveSig] int Run();
    [PreserveSig] int Pause();
    [PreserveSig] int Stop();
  }

  [ComImport, Guid("56a868c0-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IMediaEventEx
  {
    [PreserveSig] int GetEventHandle(out IntPtr hEvent);
    /// <summary>
    /// Each event read with a success code is followed by FreeEventParams with the same values.
    /// E_ABORT means no event arrived within msTimeout.
    /// </summary>
    [PreserveSig] int GetEvent(out DsEvCode lEventCode, out int lParam1, out int lParam2, int msTimeout);
    [PreserveSig] int WaitForCompletion(int msTimeout, out int pEvCode);
    [PreserveSig] int CancelDefaultHandling(int lEvCode);
    [PreserveSig] int RestoreDefaultHandling(int lEvCode);
    [PreserveSig] int FreeEventParams(DsEvCode lEvCode, int lParam1, int lParam2);
    /// <summary>
    /// The graph posts lMsg to hwnd when events are queued, with lInstanceData as the lParam; the
    /// receiver then drains them with GetEvent.
    /// </summary>
    [PreserveSig] int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
  }

  [ComImport, Guid("56a868b4-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IVideoWindow
  {
    [PreserveSig] int put_Caption([MarshalAs(UnmanagedType.BStr)] string caption);
    [PreserveSig] int get_Caption([MarshalAs(UnmanagedType.BStr)] out string caption);
    [PreserveSig] int put_WindowStyle(int windowStyle);
    [PreserveSig] int get_WindowStyle(out int windowStyle);
    [PreserveSig] int put_WindowStyleEx(int windowStyleEx);
    [PreserveSig] int get_WindowStyleEx(out int windowStyleEx);
    [PreserveSig] int put_AutoShow(int autoShow);
    [PreserveSig] int get_AutoShow(out int autoShow);
    [PreserveSig] int put_WindowState(int windowState);
    [PreserveSig] int get_WindowState(out int windowState);
    [PreserveSig] int put_BackgroundPalette(int backgroundPalette);
    [PreserveSig] int get_BackgroundPalette(out int backgroundPalette);
    /// <summary>
    /// Takes OATRUE or OAFALSE from DsHlp, not 1 for true.
    /// </summary>
    [PreserveSig] int put_Visible(int visible);
    [PreserveSig] int get_Visible(out int visible);
    [PreserveSig] int put_Left(int left);
    [PreserveSig] int get_Left(out int left);
    [PreserveSig] int put_Width(int width);
    [PreserveSig] int get_Width(out int width);
    [PreserveSig] int put_Top(int top);
    [PreserveSig] int get_Top(out int top);
    [PreserveSig] int put_Height(int height);
    [PreserveSig] int get_Height(out int height);
    [PreserveSig] int put_Owner(IntPtr owner);
    [PreserveSig] int get_Owner(out IntPtr owner);
    [PreserveSig] int put_MessageDrain(IntPtr drain);
    [PreserveSig] int get_MessageDrain(out IntPtr drain);
    /// <summary>
    /// Get comes before put in this pair and the next, unlike the pairs above; keep this order,
    /// since slots are bound by position.
    /// </summary>
    [PreserveSig] int get_BorderColor(out int color);
    [PreserveSig] int put_BorderColor(int color);
    [PreserveSig] int get_FullScreenMode(out int fullScreenMode);
    [PreserveSig] int put_FullScreenMode(int fullScreenMode);
    [PreserveSig] int SetWindowForeground(int focus);
    [PreserveSig] int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
    [PreserveSig] int SetWindowPosition(int left, int top, int width, int height);
  }

  [ComImport, Guid("B196B28B-BAB4-101A-B69C-00AA00341D07"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISpecifyPropertyPages
  {
    /// <summary>
    /// The caller frees pPages.pElems with CoTaskMemFree.
    /// </summary>
    [PreserveSig] int GetPages(out DsCAUUID pPages);
  }

  [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ICreateDevEnum
  {
    /// <summary>
    /// Returns S_FALSE (1) with a null enumerator when the category has no devices, so a check for
    /// failure alone is not enough.
    /// </summary>
    [PreserveSig] int CreateClassEnumerator([In] ref Guid pType, out IEnumMoniker ppEnumMoniker, int dwFlags);
  }

  [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IPropertyBag
  {
    [PreserveSig]
    int Read([In, MarshalAs(UnmanagedType.LPWStr)] string pszPropName,
      [MarshalAs(UnmanagedType.Struct)] out object pVar, IntPtr pErrorLog);
  }

  [ComImport, Guid("6B652FFF-11FE-4fce-92AD-0266B5D7C78F"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISampleGrabber
  {
    [PreserveSig] int SetOneShot([In, MarshalAs(UnmanagedType.Bool)] bool OneShot);
    [PreserveSig] int SetMediaType([In] AMMediaType pmt);
    /// <summary>
    /// Fills the caller's object; its formatPtr block then belongs to the caller, who frees it with
    /// CoTaskMemFree.
    /// </summary>
    [PreserveSig] int GetConnectedMediaType([Out] AMMediaType pmt);
    [PreserveSig] int SetBufferSamples([In, MarshalAs(UnmanagedType.Bool)] bool BufferThem);
    /// <summary>
    /// Needs SetBufferSamples(true) beforehand; with pBuffer zero it only reports the needed size
    /// in pBufferSize.
    /// </summary>
    [PreserveSig] int GetCurrentBuffer(ref int pBufferSize, IntPtr pBuffer);
    [PreserveSig] int GetCurrentSample(out IMediaSample ppSample);
    /// <summary>
    /// WhichMethodToCallback 0 selects SampleCB and 1 selects BufferCB.
    /// </summary>
    [PreserveSig] int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
  }

  [ComImport, Guid("0579154A-2B53-4994-B0D0-E773148EFF85"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface ISampleGrabberCB
  {
    [PreserveSig] int SampleCB(double SampleTime, IMediaSample pSample);
    /// <summary>
    /// Runs on the streaming thread; pBuffer is valid only during the call, so copy the bytes
    /// before returning.
    /// </summary>
    [PreserveSig] int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
  }
}
