// Stand-in for DirectShow, which these machines lack: the filter graph, with its video window
// as a child control of the owner window, and the capture graph builder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DShowNET;

namespace DirectShow
{
  class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IVideoWindow, IFrameSink
  {
    readonly List<IBaseFilter> filters = new List<IBaseFilter>();
    readonly Queue<DsEvCode> events = new Queue<DsEvCode>();
    bool running;
    IntPtr notifyWindow;
    int notifyMessage;
    IntPtr notifyData;
    PictureBox window;
    Rectangle position;
    bool visible;

    public int AddFilter(IBaseFilter pFilter, string pName)
    {
      filters.Add(pFilter);
      return Com.S_OK;
    }

    /// <summary>A file that exists gets a source, rendered by the graph's video window with no picture to show.</summary>
    public int RenderFile(string lpcwstrFile, string lpcwstrPlayList)
    {
      if (!File.Exists(lpcwstrFile))
        return unchecked((int)0x80070002);
      // Any existing file gives a filter with no pins, unlike DirectShow, which builds a playback
      // chain for the file's format.
      filters.Add(new Filter());
      return Com.S_OK;
    }

    public int Run()
    {
      foreach (IBaseFilter filter in filters)
        filter.Run(0);
      running = true;
      // A graph with nothing to play completes at once.
      if (filters.Count == 0)
        Notify(DsEvCode.Complete);
      return Com.S_OK;
    }

    public int Pause()
    {
      foreach (IBaseFilter filter in filters)
        filter.Pause();
      running = false;
      return Com.S_OK;
    }

    public int Stop()
    {
      foreach (IBaseFilter filter in filters)
        filter.Stop();
      running = false;
      return Com.S_OK;
    }

    void Notify(DsEvCode code)
    {
      lock (events)
        events.Enqueue(code);
      Control target = Control.FromHandle(notifyWindow);
      if (target == null)
        return;
      Message message = Message.Create(notifyWindow, notifyMessage, IntPtr.Zero, notifyData);
      target.BeginInvoke((Action)(() => target.WindowTarget.OnMessage(ref message)));
    }

    /// <summary>
    /// msTimeout is ignored and an empty queue answers E_ABORT at once, unlike DirectShow, which
    /// waits up to msTimeout.
    /// </summary>
    public int GetEvent(out DsEvCode lEventCode, out int lParam1, out int lParam2, int msTimeout)
    {
      lParam1 = lParam2 = 0;
      lock (events)
      {
        if (events.Count == 0)
        {
          lEventCode = DsEvCode.None;
          return Com.E_ABORT;
        }
        lEventCode = events.Dequeue();
        return Com.S_OK;
      }
    }

    /// <summary>
    /// Returns at once, ignoring msTimeout, unlike DirectShow, which blocks until completion or
    /// timeout.
    /// </summary>
    public int WaitForCompletion(int msTimeout, out int pEvCode)
    {
      pEvCode = running && filters.Count == 0 ? (int)DsEvCode.Complete : 0;
      return pEvCode != 0 ? Com.S_OK : Com.E_ABORT;
    }

    public int FreeEventParams(DsEvCode lEvCode, int lParam1, int lParam2) { return Com.S_OK; }

    public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData)
    {
      notifyWindow = hwnd;
      notifyMessage = lMsg;
      notifyData = lInstanceData;
      return Com.S_OK;
    }

    /// <summary>The window is made a child control of the owner; without an owner it is gone.</summary>
    public int put_Owner(IntPtr owner)
    {
      if (window != null)
      {
        window.Parent?.Controls.Remove(window);
        window.Dispose();
        window = null;
      }
      if (owner != IntPtr.Zero)
      {
        window = new PictureBox { SizeMode = PictureBoxSizeMode.StretchImage, Bounds = position, Visible = visible };
        Control.FromHandle(owner).Controls.Add(window);
      }
      return Com.S_OK;
    }

    /// <summary>The window is always a child of its owner, whatever the style.</summary>
    public int put_WindowStyle(int windowStyle) { return Com.S_OK; }

    public int put_Visible(int visible)
    {
      this.visible = visible != DsHlp.OAFALSE;
      if (window != null)
        window.Visible = this.visible;
      return Com.S_OK;
    }

    public int SetWindowPosition(int left, int top, int width, int height)
    {
      position = new Rectangle(left, top, width, height);
      if (window != null)
        window.Bounds = position;
      return Com.S_OK;
    }

    /// <summary>Shows a preview frame, from the stream's thread.</summary>
    public void Receive(byte[] bits, Camera camera, double time)
    {
      PictureBox target = window;
      if (target == null || !visible || !target.IsHandleCreated)
        return;
      Bitmap frame = camera.ToBitmap(bits);
      try
      {
        target.BeginInvoke((Action)(() =>
        {
          Image old = target.Image;
          target.Image = frame;
          old?.Dispose();
        }));
      }
      catch (InvalidOperationException)
      {
        frame.Dispose();
      }
    }

    /// <summary>
    /// These throw NotImplementedException, unlike DirectShow, where each is implemented.
    /// </summary>
    public int RemoveFilter(IBaseFilter pFilter) { throw new NotImplementedException(); }
    public int EnumFilters(out IntPtr ppEnum) { throw new NotImplementedException(); }
    public int FindFilterByName(string pName, out IBaseFilter ppFilter) { throw new NotImplementedException(); }
    public int ConnectDirect(IPin ppinOut, IPin ppinIn, AMMediaType pmt) { throw new NotImplementedException(); }
    public int Reconnect(IPin ppin) { throw new NotImplementedException(); }
    public int Disconnect(IPin ppin) { throw new NotImplementedException(); }
    public int SetDefaultSyncSource() { throw new NotImplementedException(); }
    public int Connect(IPin ppinOut, IPin ppinIn) { throw new NotImplementedException(); }
    public int Render(IPin ppinOut) { throw new NotImplementedException(); }
    public int GetEventHandle(out IntPtr hEvent) { throw new NotImplementedException(); }
    public int CancelDefaultHandling(int lEvCode) { throw new NotImplementedException(); }
    public int RestoreDefaultHandling(int lEvCode) { throw new NotImplementedException(); }
    public int put_Caption(string caption) { throw new NotImplementedException(); }
    public int get_Caption(out string caption) { throw new NotImplementedException(); }
    public int get_WindowStyle(out int windowStyle) { throw new NotImplementedException(); }
    public int put_WindowStyleEx(int windowStyleEx) { throw new NotImplementedException(); }
    public int get_WindowStyleEx(out int windowStyleEx) { throw new NotImplementedException(); }
    public int put_AutoShow(int autoShow) { throw new NotImplementedException(); }
    public int get_AutoShow(out int autoShow) { throw new NotImplementedException(); }
    public int put_WindowState(int windowState) { throw new NotImplementedException(); }
    public int get_WindowState(out int windowState) { throw new NotImplementedException(); }
    public int put_BackgroundPalette(int backgroundPalette) { throw new NotImplementedException(); }
    public int get_BackgroundPalette(out int backgroundPalette) { throw new NotImplementedException(); }
    public int get_Visible(out int visible) { throw new NotImplementedException(); }
    public int put_Left(int left) { throw new NotImplementedException(); }
    public int get_Left(out int left) { throw new NotImplementedException(); }
    public int put_Width(int width) { throw new NotImplementedException(); }
    public int get_Width(out int width) { throw new NotImplementedException(); }
    public int put_Top(int top) { throw new NotImplementedException(); }
    public int get_Top(out int top) { throw new NotImplementedException(); }
    public int put_Height(int height) { throw new NotImplementedException(); }
    public int get_Height(out int height) { throw new NotImplementedException(); }
    public int get_Owner(out IntPtr owner) { throw new NotImplementedException(); }
    public int put_MessageDrain(IntPtr drain) { throw new NotImplementedException(); }
    public int get_MessageDrain(out IntPtr drain) { throw new NotImplementedException(); }
    public int get_BorderColor(out int color) { throw new NotImplementedException(); }
    public int put_BorderColor(int color) { throw new NotImplementedException(); }
    public int get_FullScreenMode(out int fullScreenMode) { throw new NotImplementedException(); }
    public int put_FullScreenMode(int fullScreenMode) { throw new NotImplementedException(); }
    public int SetWindowForeground(int focus) { throw new NotImplementedException(); }
    public int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) { throw new NotImplementedException(); }
  }

  /// <summary>The capture graph builder, which answers ICaptureGraphBuilder2 with a vtable of its own.</summary>
  class CaptureGraphBuilder
  {
    // SetFiltergraph, GetFiltergraph, SetOutputFileName, FindInterface, RenderStream
    static readonly IntPtr table = Com.TearOffTable(
      (self, pfg, b, c, d, e) => { Of(self).graph = (FilterGraph)Com.Managed(pfg); return Com.S_OK; },
      Com.NotImplemented,
      Com.NotImplemented,
      (self, pCategory, pType, pf, riid, ppint) => FindInterface(Com.Guid(pCategory), (IBaseFilter)Com.Managed(pf), Com.Guid(riid), ppint),
      (self, pCategory, pType, pSource, pfCompressor, pfRenderer) =>
        Of(self).RenderStream(Com.Guid(pCategory), (IBaseFilter)Com.Managed(pSource), (SampleGrabber)Com.Managed(pfRenderer)));

    FilterGraph graph;

    public static IntPtr Create()
    {
      return Com.Create(new CaptureGraphBuilder(), typeof(ICaptureGraphBuilder2).GUID, table);
    }

    static CaptureGraphBuilder Of(IntPtr self) { return (CaptureGraphBuilder)Com.Target(self); }

    /// <summary>The source's pin of the category goes to the sample grabber given, else to the graph's video window.</summary>
    int RenderStream(Guid category, IBaseFilter source, SampleGrabber renderer)
    {
      // pType and the compressor are ignored, unlike DirectShow, which matches the media type and
      // inserts the compressor between pin and renderer.
      Pin pin = FindPin(source, category);
      if (pin == null || graph == null)
        return Com.E_FAIL;
      if (renderer != null)
        return renderer.Connect(pin);
      pin.Sink = graph;
      return Com.S_OK;
    }

    /// <summary>The pin of the category, where it has the interface.</summary>
    static int FindInterface(Guid category, IBaseFilter filter, Guid riid, IntPtr ppint)
    {
      // pType is ignored here, unlike DirectShow, which also matches the pin's media type.
      Pin pin = FindPin(filter, category);
      bool found = pin != null && Array.Exists(pin.GetType().GetInterfaces(), i => i.GUID == riid);
      Marshal.WriteIntPtr(ppint, found ? Com.Create(pin) : IntPtr.Zero);
      return found ? Com.S_OK : Com.E_NOINTERFACE;
    }

    static Pin FindPin(IBaseFilter filter, Guid category)
    {
      IEnumPins pins;
      filter.EnumPins(out pins);
      IPin[] pin = new IPin[1];
      int fetched;
      while (pins.Next(1, pin, out fetched) == Com.S_OK)
        if (((Pin)pin[0]).Category == category)
          return (Pin)pin[0];
      return null;
    }
  }
}
