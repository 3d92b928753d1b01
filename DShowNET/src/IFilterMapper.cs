/*
 * COM filter-mapper interface for registering filters, filter instances, pins and pin media types,
 * for removing them again, and for listing filters that match given media types and merit. Every
 * method keeps the native HRESULT as its int return instead of raising exceptions.
 * EnumMatchingFilters hands back an IEnumRegFilters to walk the matches. In a ComImport interface,
 * declaration order fixes the vtable slots, so methods must not be reordered, added or removed in
 * the middle.
 */
using System;
using System.Runtime.InteropServices;

namespace DShowNET
{
  /// <summary>
  /// IFilterMapper Interface
  /// </summary>
  [ComImport, Guid("56a868a3-0ad4-11ce-b03a-0020af0ba770"),
  InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IFilterMapper
  {
    [ PreserveSig]
    int RegisterFilter
      ([In]Guid clsid,
      [In, MarshalAs(UnmanagedType.LPWStr)]string Name,
      [In] uint dwMerit);

    /// <summary>
    /// The Guid written to MRId is the identifier that UnregisterFilterInstance takes later.
    /// </summary>
    [PreserveSig]
    int RegisterFilterInstance
      ([In]Guid clsid,
      [In, MarshalAs(UnmanagedType.LPWStr)]string Name,
      out Guid MRId);

    [PreserveSig]
    int RegisterPin
      ([In]Guid Filter,
      [In, MarshalAs(UnmanagedType.LPWStr)]string Name,
      [In]bool bRendered,
      [In]bool bOutput,
      [In] bool bZero,
      [In] bool bMany,
      [In]Guid ConnectsToFilter,
      [In, MarshalAs(UnmanagedType.LPWStr)]string ConnectsToPin);

    [PreserveSig]
    int RegisterPinType
      ([In]Guid clsFilter,
      [In, MarshalAs(UnmanagedType.LPWStr)]string strName,
      [In]Guid clsMajorType,
      [In]Guid clsSubType);

    [PreserveSig]
    int UnregisterFilter(
      [In]Guid Filter);

    [PreserveSig]
    int UnregisterFilterInstance(
      [In]Guid MRId);

    [PreserveSig]
    int UnregisterPin(
      [In]Guid Filter,
      [In, MarshalAs(UnmanagedType.LPWStr)]string Name);

    /// <summary>
    /// Parameters bind by position to the native method, so their order and types must stay as
    /// declared.
    /// </summary>
    [PreserveSig]
    int EnumMatchingFilters(
      out IEnumRegFilters ppEnum,
      [In] uint dwMerit,
      [In]bool bInputNeeded,
      [In]Guid clsInMaj,
      [In]Guid clsInSub,
      [In]bool bRender,
      [In]bool bOututNeeded,
      [In]Guid clsOutMaj,
      [In]Guid clsOutSub);
  }
}
