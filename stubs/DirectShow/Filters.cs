// Stand-in for DirectShow, which these machines lack: the filters, their pins, and the stream
// of frames from a camera.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using DShowNET;

namespace DirectShow
{
  /// <summary>Where a pin's frames go.</summary>
  interface IFrameSink
  {
    void Receive(byte[] bits, Camera camera, double time);
  }

  class Filter : IBaseFilter
  {
    public readonly List<IPin> Pins = new List<IPin>();

    public virtual int Stop() { return Com.S_OK; }
    public virtual int Pause() { return Com.S_OK; }
    public virtual int Run(long tStart) { return Com.S_OK; }

    public int EnumPins(out IEnumPins ppEnum)
    {
      ppEnum = new PinEnum(Pins);
      return Com.S_OK;
    }

    /// <summary>
    /// These four throw in this stub, whereas a DirectShow filter answers them with an HRESULT and
    /// the value asked for.
    /// </summary>
    public int GetClassID(out Guid pClassID) { throw new NotImplementedException(); }
    public int GetState(int dwMilliSecsTimeout, out int filtState) { throw new NotImplementedException(); }
    public int SetSyncSource(IntPtr pClock) { throw new NotImplementedException(); }
    public int GetSyncSource(out IntPtr pClock) { throw new NotImplementedException(); }

    /// <summary>A page list of one CLSID, in task memory that the receiver frees.</summary>
    public static int Pages(Guid page, out DsCAUUID pPages)
    {
      pPages = new DsCAUUID { cElems = 1, pElems = Marshal.AllocCoTaskMem(16) };
      Marshal.StructureToPtr(page, pPages.pElems, false);
      return Com.S_OK;
    }
  }

  class PinEnum : IEnumPins
  {
    readonly List<IPin> pins;
    int next;

    public PinEnum(List<IPin> pins) { this.pins = pins; }

    public int Next(int cPins, IPin[] ppPins, out int pcFetched)
    {
      for (pcFetched = 0; pcFetched < cPins && next < pins.Count; pcFetched++)
        ppPins[pcFetched] = pins[next++];
      return pcFetched == cPins ? Com.S_OK : Com.S_FALSE;
    }
  }

  class Pin : IPin
  {
    public readonly Guid Category;
    public readonly Camera Camera;
    public IFrameSink Sink;

    public Pin(Guid category, Camera camera) { Category = category; Camera = camera; }
  }

  class CapturePin : Pin, IAMStreamConfig, ISpecifyPropertyPages
  {
    public static readonly Guid Page = new Guid("6a2c4a54-9e0b-4f7e-8d51-3c1d2b0e7a01");

    public CapturePin(Camera camera) : base(PinCategory.Capture, camera) { }

    public int GetNumberOfCapabilities(out int piCount, out int piSize)
    {
      piCount = 1;
      piSize = Marshal.SizeOf(typeof(VideoStreamConfigCaps));
      return Com.S_OK;
    }

    /// <summary>
    /// iIndex is ignored, so every index gives the one format, whereas DirectShow returns an error
    /// for an index past the count.
    /// </summary>
    public int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC)
    {
      ppmt = Camera.MediaType();
      Size size = new Size(Camera.Width, Camera.Height);
      Marshal.StructureToPtr(new VideoStreamConfigCaps
      {
        Guid = FormatType.VideoInfo, InputSize = size, MinOutputSize = size, MaxOutputSize = size,
        MinFrameInterval = Camera.FrameInterval, MaxFrameInterval = Camera.FrameInterval,
        MinBitsPerSecond = Camera.BitsPerSecond, MaxBitsPerSecond = Camera.BitsPerSecond
      }, pSCC, false);
      return Com.S_OK;
    }

    public int GetPages(out DsCAUUID pPages) { return Filter.Pages(Page, out pPages); }

    public int SetFormat(AMMediaType pmt) { throw new NotImplementedException(); }
    public int GetFormat(out AMMediaType pmt) { throw new NotImplementedException(); }
  }

  /// <summary>A camera: while it runs, its pins send a frame of the test pattern at the format's rate.</summary>
  class CaptureFilter : Filter, ISpecifyPropertyPages
  {
    public static readonly Guid Page = new Guid("6a2c4a54-9e0b-4f7e-8d51-3c1d2b0e7a02");

    readonly Camera camera;
    Thread stream;
    volatile bool running;

    public CaptureFilter(Camera camera)
    {
      this.camera = camera;
      Pins.Add(new CapturePin(camera));
      Pins.Add(new Pin(PinCategory.Preview, camera));
    }

    /// <summary>
    /// tStart is ignored and frames start at once, whereas DirectShow times the first sample from
    /// that reference time.
    /// </summary>
    public override int Run(long tStart)
    {
      if (stream == null)
      {
        running = true;
        stream = new Thread(Stream) { IsBackground = true };
        stream.Start();
      }
      return Com.S_OK;
    }

    /// <summary>
    /// Pause is the same as Stop here and ends the frames, whereas DirectShow keeps a paused state
    /// separate from stopped.
    /// </summary>
    public override int Pause() { return Stop(); }

    public override int Stop()
    {
      running = false;
      if (stream != null && stream != Thread.CurrentThread)
        stream.Join();
      stream = null;
      return Com.S_OK;
    }

    public int GetPages(out DsCAUUID pPages) { return Pages(Page, out pPages); }

    void Stream()
    {
      byte[] bits = new byte[camera.ImageSize];
      for (int n = 0; running; n++)
      {
        camera.Paint(bits, n);
        foreach (Pin pin in Pins)
          if (pin.Sink != null)
            pin.Sink.Receive(bits, camera, n * Camera.FrameInterval / 1e7);
        Thread.Sleep((int)(Camera.FrameInterval / 10000));
      }
    }
  }

  /// <summary>
  /// The sample grabber, which answers ISampleGrabber with a vtable of its own.
  /// </summary>
  class SampleGrabber : Filter, IFrameSink
  {
    const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
    const int VFW_E_TYPE_NOT_ACCEPTED = unchecked((int)0x8004022A);

    // Mono hands an AMMediaType over as the managed object's own IUnknown, so GetConnectedMediaType
    // fills the caller's object in place. No buffer is kept, with or without SetBufferSamples:
    // GetCurrentBuffer is not implemented.
    static readonly IntPtr table = Com.TearOffTable(
      (self, oneShot, b, c, d, e) => { Of(self).oneShot = Com.Int(oneShot) != 0; return Com.S_OK; },
      (self, pmt, b, c, d, e) => { Of(self).subType = ((AMMediaType)Com.Managed(pmt)).subType; return Com.S_OK; },
      (self, pmt, b, c, d, e) => Of(self).GetConnectedMediaType(Com.Managed(pmt)),
      (self, bufferThem, b, c, d, e) => Com.S_OK,
      Com.NotImplemented,
      Com.NotImplemented,
      (self, callback, whichMethod, c, d, e) =>
      {
        Of(self).callback = (ISampleGrabberCB)Com.Managed(callback);
        Of(self).whichMethod = Com.Int(whichMethod);
        return Com.S_OK;
      });

    Guid subType;
    bool oneShot;
    Camera connected;
    ISampleGrabberCB callback;
    int whichMethod;

    public static IntPtr Create()
    {
      return Com.Create(new SampleGrabber(), typeof(ISampleGrabber).GUID, table);
    }

    static SampleGrabber Of(IntPtr self) { return (SampleGrabber)Com.Target(self); }

    int GetConnectedMediaType(object media)
    {
      if (connected == null)
        return VFW_E_NOT_CONNECTED;
      AMMediaType connectedType = connected.MediaType();
      foreach (FieldInfo field in typeof(AMMediaType).GetFields())
        field.SetValue(media, field.GetValue(connectedType));
      return Com.S_OK;
    }

    /// <summary>Joins the camera's capture pin to this grabber, if its type is the one asked for.</summary>
    public int Connect(Pin pin)
    {
      if (subType != Guid.Empty && subType != MediaSubType.RGB24)
        return VFW_E_TYPE_NOT_ACCEPTED;
      connected = pin.Camera;
      pin.Sink = this;
      return Com.S_OK;
    }

    /// <summary>Hands the frame to BufferCB, on the stream's thread, in callback mode 1.</summary>
    public void Receive(byte[] bits, Camera camera, double time)
    {
      ISampleGrabberCB cb = callback;
      // Callback mode 0, in which DirectShow calls SampleCB with the media sample, gets no call at
      // all in this stub.
      if (cb == null || whichMethod != 1)
        return;
      IntPtr buffer = Marshal.AllocHGlobal(bits.Length);
      try
      {
        Marshal.Copy(bits, 0, buffer, bits.Length);
        cb.BufferCB(time, buffer, bits.Length);
      }
      finally
      {
        Marshal.FreeHGlobal(buffer);
      }
      if (oneShot)
        callback = null;
    }
  }
}
