/*
 * Managed shape of a registered-filter entry, holding a class id and a name.
 */
using System;
using System.Runtime.InteropServices;

namespace DShowNET
{
  /// <summary>
  /// REGFILTER Structure
  /// </summary>
  [ComVisible(false)]
  public struct REGFILTER
  {
    Guid Clsid;
    /// <summary>
    /// Name marshals as a pointer to a null-terminated UTF-16 string, not as inline characters.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    private string Name;
  }
}
