using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DShowNET;

namespace DShowNET.Device
{
  public class DsCam
  {
		/// <summary>
		/// Gets the available video input cameras
		/// </summary>
    public static System.Collections.Generic.List<DsCamera> GetAvailableCameras()
    {
      // Look up all the video input devices
      ArrayList devices;
      DsDev.GetDevicesOfCat(FilterCategory.VideoInputDevice, out devices);
      // Get informations about devices
      var cameras = new System.Collections.Generic.List<DsCamera>();
      // With no devices found, an empty list is returned rather than null.
      if (devices != null)
      {
        foreach (DsDevice dev in devices)
        {
          // Any failure to read one camera drops only that camera, so the list holds just the
          // devices whose formats were read.
          try
          {
            cameras.Add(new DsCamera(dev));
          }
          catch (Exception) { }
        }
      }

      return cameras;
    }
  }

  /// <summary>
  /// Utility class to manage camera capabilities
  /// </summary>
  public class DsCamera : DsDevice
  {
    #region class members
    /// <summary>
    /// Holds Capabilities information on pins and supported formats
    /// </summary>
    VideoStreamConfigCaps[] configCaps;

    /// <summary>
    /// Camera capabilities
    /// </summary>
    public VideoStreamConfigCaps[] ConfigCaps
    {
      get { return configCaps; }
      set { configCaps = value; }
    }

    #endregion

    #region constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="DsCamera"/> class.
    /// </summary>
    public DsCamera()
      : base() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DsCamera"/> class from a basic video input device.
    /// </summary>
    /// <param name="dev">Basic video input device</param>
    public DsCamera(DsDevice dev)
    {
      this.Mon = dev.Mon;
      this.Name = dev.Name;

      // A camera whose formats cannot be loaded is never built half-filled; the constructor throws
      // instead.
      if (!LoadConfigs())
        throw new Exception("Can't get camera informations");
    }
    #endregion

    #region class methods
    /// <summary>
    /// Loads the configs (resolutions and fps) for a capture camera
    /// </summary>
    protected bool LoadConfigs()
    {
      if (Mon == null)
        return false;

      // Get the IBaseFilter on the video input device
      IBaseFilter capFilter = null;
      object o;

      // BindToObject needs the interface ID of IBaseFilter to return the filter object for this
      // moniker.
      Guid IID_IBaseFilter = typeof(IBaseFilter).GUID;
      Mon.BindToObject(null, null, ref IID_IBaseFilter, out o);

      capFilter = o as IBaseFilter;
      if (capFilter == null)
        return false;

      // Look up the capture device's output pin
      IEnumPins capoutputpins;
      capFilter.EnumPins(out capoutputpins);
      IPin[] pin = new IPin[1];
      int fetched;
      // Only the first pin the enumerator returns is read; its formats are taken to describe the
      // whole camera.
      capoutputpins.Next(1, pin, out fetched);
      if (pin == null || pin.Length == 0)
        return false;

      // Look up the capture device's stream config interface on that pin
      IAMStreamConfig isamc = pin[0] as IAMStreamConfig;
      if (isamc == null)
        return false;

      int count, size;
      AMMediaType mt = null;

      isamc.GetNumberOfCapabilities(out count, out size);

      configCaps = new VideoStreamConfigCaps[count];
      for (int i = 0; i < count; i++)
      {
        // GetNumberOfCapabilities reports the byte size of each capability block, so the buffer is
        // sized from that rather than from the managed struct.
        IntPtr pscc = Marshal.AllocHGlobal(size);
        try
        {
          isamc.GetStreamCaps(i, out mt, pscc);

          // The block is copied into a managed struct before the finally frees the unmanaged
          // buffer, so the stored entry never points at released memory.
          configCaps[i] = (VideoStreamConfigCaps)Marshal.PtrToStructure(pscc, typeof(VideoStreamConfigCaps));
          if (mt != null)
            Marshal.FreeCoTaskMem(mt.formatPtr);
        }
        finally
        {
          Marshal.FreeHGlobal(pscc);
        }
      }
      return true;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the camera as a String.
    /// </summary>
    /// <returns>string that contains reprensentation of the DsCamera instance</returns>
    public override string ToString()
    {
      return Name;
    }
    #endregion
  }

  /// <summary>
  /// Lists the devices of a category through the system device enumerator
  /// </summary>
  public class DsDev
  {
    public static bool GetDevicesOfCat(Guid cat, out ArrayList devs)
    {
      List<DsDevice> list = null;
      bool found = GetDevicesOfCat(cat, ref list);
      devs = found ? new ArrayList(list) : null;
      return found;
    }

    /// <summary>
    /// Fills devs with the category's devices, each named by its FriendlyName; false when there
    /// is none.
    /// </summary>
    public static bool GetDevicesOfCat(Guid cat, ref List<DsDevice> devs)
    {
      devs = null;
      object comObj = null;
      try
      {
        Type srvType = Type.GetTypeFromCLSID(Clsid.SystemDeviceEnum);
        if (srvType == null)
          throw new NotImplementedException("System Device Enumerator");
        comObj = Activator.CreateInstance(srvType);

        IEnumMoniker enumMon;
        int hr = ((ICreateDevEnum)comObj).CreateClassEnumerator(ref cat, out enumMon, 0);
        // S_FALSE, with no enumerator, when the category has no device
        if (hr != 0)
          return false;

        devs = new List<DsDevice>();
        IMoniker[] mon = new IMoniker[1];
        while (enumMon.Next(1, mon, IntPtr.Zero) == 0)
          devs.Add(new DsDevice() { Mon = mon[0], Name = GetFriendlyName(mon[0]) });
        return devs.Count > 0;
      }
      finally
      {
        if (comObj != null)
          Marshal.ReleaseComObject(comObj);
      }
    }

    private static string GetFriendlyName(IMoniker mon)
    {
      object bagObj;
      Guid bagId = typeof(IPropertyBag).GUID;
      mon.BindToStorage(null, null, ref bagId, out bagObj);
      object val;
      int hr = ((IPropertyBag)bagObj).Read("FriendlyName", out val, IntPtr.Zero);
      return hr == 0 ? val as string : null;
    }
  }

  /// <summary>
  /// A device of the system device enumerator: its moniker and its name
  /// </summary>
  public class DsDevice : IDisposable
  {
    public IMoniker Mon;
    public string Name;

    public void Dispose()
    {
      if (Mon != null)
        Marshal.ReleaseComObject(Mon);
      Mon = null;
    }
  }
}
