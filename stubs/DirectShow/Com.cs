// Stand-in for DirectShow, which these machines lack: the COM identity of its objects. Each
// stand-in object gets an IUnknown of its own in unmanaged memory, so that the project's code
// holds a runtime-callable wrapper for it, as it does on Windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DShowNET;
using Microsoft.Win32;

namespace DirectShow
{
  /// <summary>
  /// Registers the stand-in's classes under DirectShow's CLSIDs.
  /// </summary>
  public static class StandIn
  {
    public static void Register()
    {
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\DirectX"))
        key.SetValue("Version", "4.09.00.0904");

      // Mono asks these creation callbacks before CoCreateInstance, which it lacks.
      Hashtable factories = (Hashtable)typeof(ExtensibleClassFactory)
        .GetField("hashtable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
      factories[Type.GetTypeFromCLSID(Clsid.FilterGraph)] = new ObjectCreationDelegate(a => Com.Create(new FilterGraph()));
      factories[Type.GetTypeFromCLSID(Clsid.CaptureGraphBuilder2)] = new ObjectCreationDelegate(a => CaptureGraphBuilder.Create());
      factories[Type.GetTypeFromCLSID(Clsid.SampleGrabber)] = new ObjectCreationDelegate(a => SampleGrabber.Create());
      factories[Type.GetTypeFromCLSID(Clsid.SystemDeviceEnum)] = new ObjectCreationDelegate(a => Com.Create(new DeviceEnum()));
    }
  }

  public static class Com
  {
    public const int S_OK = 0;
    public const int S_FALSE = 1;
    public const int E_NOINTERFACE = unchecked((int)0x80004002);
    public const int E_ABORT = unchecked((int)0x80004004);
    public const int E_FAIL = unchecked((int)0x80004005);

    /// <summary>
    /// The form of every slot of the vtables made here: the this pointer and five words, of which
    /// a method reads the ones it takes.
    /// </summary>
    public delegate int Slot(IntPtr self, IntPtr a, IntPtr b, IntPtr c, IntPtr d, IntPtr e);

    static readonly List<Slot> slots = new List<Slot>();
    static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
    static readonly int W = IntPtr.Size;
    static readonly IntPtr unknown = Table(QueryInterface, AddRef, Release);

    /// <summary>Stand-in objects that someone still holds a reference to.</summary>
    public static int Live { get; private set; }

    public static IntPtr Table(params Slot[] methods)
    {
      IntPtr table = Marshal.AllocHGlobal(methods.Length * W);
      lock (slots)
        slots.AddRange(methods);
      for (int i = 0; i < methods.Length; i++)
        Marshal.WriteIntPtr(table, i * W, Marshal.GetFunctionPointerForDelegate(methods[i]));
      return table;
    }

    /// <summary>
    /// The vtable of an interface that an object answers with its own methods rather than through
    /// Mono's marshalling, which can't fill a caller's class and counts a wrapper once more each
    /// time that it hands one back; each method gets the object's IUnknown as its this pointer.
    /// </summary>
    public static IntPtr TearOffTable(params Slot[] methods)
    {
      return Table(new Slot[] { QueryInterface, AddRef, Release }.Concat(methods)
        .Select(m => (Slot)((self, a, b, c, d, e) => m(self - W, a, b, c, d, e))).ToArray());
    }

    public static int NotImplemented(IntPtr self, IntPtr a, IntPtr b, IntPtr c, IntPtr d, IntPtr e)
    {
      return unchecked((int)0x80004001);
    }

    /// <summary>
    /// A new IUnknown with one reference: the vtable, the tear-off's vtable, the object, the
    /// count of references, and the IID that the tear-off answers.
    /// </summary>
    public static IntPtr Create(object target, Guid tearOffIid = default(Guid), IntPtr tearOff = default(IntPtr))
    {
      IntPtr self = Marshal.AllocHGlobal(4 * W + 16);
      Marshal.WriteIntPtr(self, unknown);
      Marshal.WriteIntPtr(self, W, tearOff);
      Marshal.WriteIntPtr(self, 2 * W, GCHandle.ToIntPtr(GCHandle.Alloc(target)));
      Marshal.WriteIntPtr(self, 3 * W, (IntPtr)1);
      Marshal.StructureToPtr(tearOffIid, self + 4 * W, false);
      lock (slots)
        Live++;
      return self;
    }

    /// <summary>A runtime-callable wrapper of the object, its only holder.</summary>
    public static object Wrap(object target, Guid tearOffIid = default(Guid), IntPtr tearOff = default(IntPtr))
    {
      IntPtr self = Create(target, tearOffIid, tearOff);
      object wrapper = Marshal.GetObjectForIUnknown(self);
      Count(self, -1);
      return wrapper;
    }

    public static object Target(IntPtr self)
    {
      return GCHandle.FromIntPtr(Marshal.ReadIntPtr(self, 2 * W)).Target;
    }

    /// <summary>The managed object behind an interface pointer: a stand-in's own, or Mono's.</summary>
    public static object Managed(IntPtr unk)
    {
      if (unk == IntPtr.Zero)
        return null;
      return Marshal.ReadIntPtr(unk) == unknown ? Target(unk) : Marshal.GetObjectForIUnknown(unk);
    }

    public static Guid Guid(IntPtr guid)
    {
      return (Guid)Marshal.PtrToStructure(guid, typeof(Guid));
    }

    public static int Int(IntPtr word)
    {
      return (int)(long)word;
    }

    static int QueryInterface(IntPtr self, IntPtr riid, IntPtr ppv, IntPtr c, IntPtr d, IntPtr e)
    {
      Guid iid = Guid(riid);
      Guid tearOffIid = Guid(self + 4 * W);
      IntPtr result;
      int hr = S_OK;
      if (iid == IID_IUnknown || iid == tearOffIid)
      {
        result = iid == IID_IUnknown ? self : self + W;
        Count(self, 1);
      }
      else
      {
        // Every other interface is the managed object's own, through Mono's marshalling.
        IntPtr unk = Marshal.GetIUnknownForObject(Target(self));
        hr = Marshal.QueryInterface(unk, ref iid, out result);
        Marshal.Release(unk);
      }
      Marshal.WriteIntPtr(ppv, result);
      return hr;
    }

    static int AddRef(IntPtr self, IntPtr a, IntPtr b, IntPtr c, IntPtr d, IntPtr e)
    {
      return Count(self, 1);
    }

    static int Release(IntPtr self, IntPtr a, IntPtr b, IntPtr c, IntPtr d, IntPtr e)
    {
      return Count(self, -1);
    }

    /// <summary>Counts a reference more or less; the last one frees the object.</summary>
    static int Count(IntPtr self, int change)
    {
      lock (slots)
      {
        int refs = Int(Marshal.ReadIntPtr(self, 3 * W)) + change;
        Marshal.WriteIntPtr(self, 3 * W, (IntPtr)refs);
        if (refs == 0)
        {
          GCHandle.FromIntPtr(Marshal.ReadIntPtr(self, 2 * W)).Free();
          Marshal.FreeHGlobal(self);
          Live--;
        }
        return refs;
      }
    }
  }
}
