using System;
using System.Runtime.InteropServices;

namespace DShowNET
{
  [ComVisible(false)]
  public class Clsid
  {
    /// <summary>
    /// These values are fixed by DirectShow's registration; a changed digit makes creation fail
    /// with class not registered.
    /// </summary>
    public static readonly Guid FilterGraph = new Guid("e436ebb3-524f-11ce-9f53-0020af0ba770");
    public static readonly Guid CaptureGraphBuilder2 = new Guid("BF87B6E1-8C27-11d0-B3F0-00AA003761C5");
    public static readonly Guid SampleGrabber = new Guid("C1F400A0-3F08-11d3-9F0B-006008039E37");
    public static readonly Guid SystemDeviceEnum = new Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86");
  }

  [ComVisible(false)]
  public class FilterCategory
  {
    public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
  }

  [ComVisible(false)]
  public class MediaType
  {
    public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
  }

  [ComVisible(false)]
  public class MediaSubType
  {
    public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
  }

  [ComVisible(false)]
  public class FormatType
  {
    public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
  }

  [ComVisible(false)]
  public class PinCategory
  {
    public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
    /// <summary>
    /// Differs from Capture only in the last digit of the first group; FindInterface and
    /// RenderStream choose the pin by it.
    /// </summary>
    public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
  }
}
