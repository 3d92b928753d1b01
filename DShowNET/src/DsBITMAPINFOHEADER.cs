/*
 * Managed copy of the Windows BITMAPINFOHEADER. It is laid out sequentially so it can be marshaled
 * to and from native memory as one 40-byte block.
 */
using System;
using System.Runtime.InteropServices;

namespace DShowNET
{
  /// <summary>
  /// Pack = 2 puts the two Int16 fields at offsets 12 and 14 with no padding around them. The
  /// native layout depends on field order, so the fields must not be reordered.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 2), ComVisible(false)]
  public struct DsBITMAPINFOHEADER
  {
    public Int32 Size;
    public Int32 Width;
    public Int32 Height;
    public Int16 Planes;
    public Int16 BitCount;
    public Int32 Compression;
    public Int32 ImageSize;
    public Int32 XPelsPerMeter;
    public Int32 YPelsPerMeter;
    public Int32 ClrUsed;
    public Int32 ClrImportant;
  }
}
