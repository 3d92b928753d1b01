/*
 * COM enumerator over registered filters, as returned by IFilterMapper.EnumMatchingFilters.
 * PreserveSig makes every method return its raw HRESULT instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace DShowNET
{
  /// <summary>
  ///  IEnumRegFilters Interface
  /// </summary>
  [ComImport, Guid("56a868a4-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IEnumRegFilters
  {
    /// <summary>
    /// SizeParamIndex=0 ties the marshaled array length to cFilters. pcFetched reports how many
    /// native pointers were actually written, which can be fewer than asked for.
    /// </summary>
    [ PreserveSig]
    int Next(
      [In] uint cFilters,
      [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]
      IntPtr[] apRegFilter,
      out uint pcFetched);

    [ PreserveSig]
    int Skip(
      [In] uint cFilters);

    [ PreserveSig]
    int Reset();

    [ PreserveSig]
    int Clone(out IEnumRegFilters ppEnum);
  }
}
