/*
 * Lists the names of video capture devices from a DSHelper created with each instance, whose
 * constructor enumerates the devices once; 一覧 builds a fresh array from that list on every read.
 */
using DShowNET.Device;
using System.Collections.Generic;

namespace Produire.DirectShow {

  public class DirectShowカメラデバイス : IProduireStaticClass, IProduireClass {

    /// <summary>
    /// Throws when this object is created if device enumeration fails.
    /// </summary>
    DSHelper helper = new DSHelper();

    /// <summary>
    /// ビデオキャプチャデバイスの一覧
    /// </summary>
    public string[] 一覧 {
      get {
        List<string> names = new List<string>();
        foreach (DsDevice device in helper.Devices)
          names.Add(device.Name);
        return names.ToArray();
      }
    }
  }
}
