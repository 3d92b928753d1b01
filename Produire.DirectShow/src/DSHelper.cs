/*
 * Shared DirectShow plumbing: enumerates video input devices on construction, binds a chosen
 * device moniker to a capture filter, creates the filter graph and capture graph builder, and adds
 * the capture filter to the graph. CreateCaptureDevice and CreateInterfaces must both run before
 * SetupGraph, which uses captureFilter, graphBuilder and captureGraphBuilder together. It also
 * shows the bound device's own property pages through OleCreatePropertyFrame, and Dispose releases
 * the COM objects and the device list.
 */
using DShowNET;
using DShowNET.Device;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Produire.DirectShow {
  /// <summary>
  /// DirectShowのビデオキャプチャ，プレーヤの共通処理クラス
  /// </summary>
  public class DSHelper : IDisposable {
    public const int WS_CHILD = 0x40000000;
    public const int WS_CLIPCHILDREN = 0x2000000;
    public const int WM_GRAPHNOTIFY = 0x00008001;

    /// <summary>
    /// Filled through the ref argument of GetDevicesOfCat; null after Dispose, so Devices,
    /// DeviceCount and GetDevice then throw.
    /// </summary>
    List<DsDevice> captureDevices;
    IBaseFilter captureFilter = null;
    ICaptureGraphBuilder2 captureGraphBuilder = null;
    IGraphBuilder graphBuilder = null;
    ISpecifyPropertyPages specifyPropertyPages = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DSHelper() {
      // ビデオキャプチャ機能を有するデバイスの列挙体を取得
      if (!DsDev.GetDevicesOfCat(FilterCategory.VideoInputDevice, ref captureDevices))
        throw new Exception("ビデオキャプチャ可能なデバイスが見つかりません．");
    }


    /// <summary>
    /// Monikerからビデオキャプチャデバイスを作成する
    /// </summary>
    internal void CreateCaptureDevice(IMoniker moniker) {
      // デバイスオブジェクトをBindする
      object capObj = null;
      try {
        Guid gbf = typeof(IBaseFilter).GUID;
        // Requests the IBaseFilter interface of the device object.
        moniker.BindToObject(null, null, ref gbf, out capObj);
        captureFilter = (IBaseFilter)capObj;
        specifyPropertyPages = (ISpecifyPropertyPages)capObj;
        // Cleared after both casts succeed so the finally block does not release the live filter;
        // if a cast throws, the bound object is released there.
        capObj = null;
      } finally {
        if (capObj != null) {
          Marshal.ReleaseComObject(capObj);
          capObj = null;
        }
      }
    }


    /// <summary>
    /// フィルターグラフ及びインターフェイスの削除
    /// </summary>
    public void Dispose() {
      // Release DirectShow interfaces
      if (captureGraphBuilder != null) {
        // The builder and graph are released before the capture filter, which is stopped first and
        // released last.
        Marshal.ReleaseComObject(captureGraphBuilder);
        captureGraphBuilder = null;
      }

      if (graphBuilder != null) {
        Marshal.ReleaseComObject(graphBuilder);
        graphBuilder = null;
      }

      // Release COM objects
      if (captureFilter != null) {
        this.captureFilter.Stop();
        Marshal.ReleaseComObject(captureFilter);
        captureFilter = null;
      }

      // Each device entry is disposed before the list is dropped.
      if (captureDevices != null) {
        for (int i = 0; i < captureDevices.Count; i++)
          captureDevices[i].Dispose();
        captureDevices = null;
      }

    }

    internal DsDevice GetDevice(int videoNum) {
      // No bounds check; an index outside the list throws ArgumentOutOfRangeException.
      return captureDevices[videoNum];
    }


    /// <summary>
    /// ビデオキャプチャデバイスの列挙を返す
    /// </summary>
    public DsDevice[] Devices {
      get { return captureDevices.ToArray(); }
    }


    /// <summary>
    /// ビデオキャプチャデバイスの個数を返す
    /// </summary>
    public int DeviceCount {
      get { return captureDevices.Count; }
    }


    /// <summary>
    /// キャプチャデバイスの詳細設定ページの表示
    /// </summary>
    public void ShowDetailPropertyPages(IntPtr whandle) {
      // プロパティページを取得
      DsCAUUID cauuid = new DsCAUUID();

      // Null until CreateCaptureDevice has bound a device.
      if (this.specifyPropertyPages == null) return;
      try {
        int hr = specifyPropertyPages.GetPages(out cauuid);
        if (hr != 0) Marshal.ThrowExceptionForHR(hr);

        // Put in an object variable because OleCreatePropertyFrame takes a ref to an array of
        // objects, here with one element.
        object deviceObj = specifyPropertyPages;

        // Display the graph's property page
        hr = OleCreatePropertyFrame(whandle, 30, 30, null,
          1, ref deviceObj, cauuid.cElems, cauuid.pElems, 0, 0, IntPtr.Zero);
      } finally {
        // メモリ解放
        if (cauuid.pElems != IntPtr.Zero)
          Marshal.FreeCoTaskMem(cauuid.pElems);
      }
    }

    /// <summary>
    /// オペレーティングサービスによるプロパティの表示
    /// </summary>
    [DllImport("olepro32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
    private static extern int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y,
      string lpszCaption, int cObjects,
      [In, MarshalAs(UnmanagedType.Interface)]
ref object ppUnk, int cPages, IntPtr pPageClsID, int lcid, int dwReserved, IntPtr pvReserved);


    public ICaptureGraphBuilder2 CaptureGraphBuilder {
      get { return captureGraphBuilder; }
    }

    public IBaseFilter CaptureFilter {
      get { return captureFilter; }
    }

    public IGraphBuilder GraphBuilder {
      get { return graphBuilder; }
    }


    /// <summary>
    /// 基本的なインターフェイスの作成
    /// </summary>
    internal void CreateInterfaces() {
      // フィルターグラフの作成
      Type comType = Type.GetTypeFromCLSID(Clsid.FilterGraph);
      if (comType == null)
        throw new NotImplementedException("DirectShowのFiterGraphオブジェクトが作成できません．");
      graphBuilder = (IGraphBuilder)Activator.CreateInstance(comType);

      // キャプチャグラフビルダーの取得
      comType = Type.GetTypeFromCLSID(Clsid.CaptureGraphBuilder2);
      captureGraphBuilder = (ICaptureGraphBuilder2)Activator.CreateInstance(comType);
    }

    /// <summary>
    /// フィルターグラフの作成
    /// </summary>
    internal void SetupGraph() {
      // キャプチャグラフビルダーにフィルターグラフを登録する
      int hr = captureGraphBuilder.SetFiltergraph(graphBuilder);
      if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

      // ビデオキャプチャデバイスをグラフに登録する
      hr = graphBuilder.AddFilter(captureFilter, "Video Capture Device");
      if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }
    }
  }
}
