using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DShowNET
{
  /// <summary>
  /// AM_MEDIA_TYPE. A class, so that callers pass it as a pointer without ref.
  /// </summary>
  [StructLayout(LayoutKind.Sequential), ComVisible(false)]
  public class AMMediaType
  {
    /// <summary>
    /// Field order and sizes follow AM_MEDIA_TYPE; moving a field shifts every later one in native
    /// memory.
    /// </summary>
    public Guid majorType;
    public Guid subType;
    /// <summary>
    /// Marshalled as a 4-byte BOOL, matching the native field.
    /// </summary>
    [MarshalAs(UnmanagedType.Bool)] public bool fixedSizeSamples;
    [MarshalAs(UnmanagedType.Bool)] public bool temporalCompression;
    public int sampleSize;
    public Guid formatType;
    public IntPtr unkPtr;
    public int formatSize;
    /// <summary>
    /// Points to formatSize bytes of task memory; with formatType VideoInfo it holds a
    /// VideoInfoHeader.
    /// </summary>
    public IntPtr formatPtr;
  }

  /// <summary>
  /// RECT
  /// </summary>
  [StructLayout(LayoutKind.Sequential), ComVisible(false)]
  public struct DsRECT
  {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
  }

  /// <summary>
  /// VIDEOINFOHEADER
  /// </summary>
  [StructLayout(LayoutKind.Sequential), ComVisible(false)]
  public struct VideoInfoHeader
  {
    public DsRECT SrcRect;
    public DsRECT TagRect;
    public int BitRate;
    public int BitErrorRate;
    /// <summary>
    /// In 100-nanosecond units: 333333 means 10,000,000 / 333,333, about 30 frames a second.
    /// </summary>
    public long AvgTimePerFrame;
    public DsBITMAPINFOHEADER BmiHeader;
  }

  /// <summary>
  /// VIDEO_STREAM_CONFIG_CAPS
  /// </summary>
  [StructLayout(LayoutKind.Sequential), ComVisible(false)]
  public struct VideoStreamConfigCaps
  {
    public Guid Guid;
    public int VideoStandard;
    public Size InputSize;
    public Size MinCroppingSize;
    public Size MaxCroppingSize;
    public int CropGranularityX;
    public int CropGranularityY;
    public int CropAlignX;
    public int CropAlignY;
    public Size MinOutputSize;
    public Size MaxOutputSize;
    public int OutputGranularityX;
    public int OutputGranularityY;
    public int StretchTapsX;
    public int StretchTapsY;
    public int ShrinkTapsX;
    public int ShrinkTapsY;
    public long MinFrameInterval;
    public long MaxFrameInterval;
    public int MinBitsPerSecond;
    public int MaxBitsPerSecond;
  }

  /// <summary>
  /// CAUUID: a counted array of GUIDs in task memory that the receiver frees.
  /// </summary>
  [StructLayout(LayoutKind.Sequential), ComVisible(false)]
  public struct DsCAUUID
  {
    public int cElems;
    public IntPtr pElems;
  }
}
