/*
 * Hosts a DirectShow capture graph for one video input device, showing its live preview inside a
 * given panel and grabbing single frames as bitmaps on request. The constructor uses DSHelper to
 * enumerate devices and bind the chosen one. InitVideo then builds the graph in a fixed order:
 * graph objects, then the sample grabber wired to the capture pin with the preview pin rendered,
 * then the video window attached to the panel. Still arms the grabber callback and pumps messages
 * until BufferCB has copied a frame and OnCaptureDone, posted back to the form's thread, has
 * turned it into capturedBitmap. CloseInterfaces tears the graph down and is reached from Dispose,
 * the finalizer and the owning control.
 */
using DShowNET;
using DShowNET.Device;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;
using System.Windows.Forms;


namespace Produire.DirectShow {
	/// <summary>
  /// FilterGraphに関連するメソッド・プロパティ
	/// ※FilterGraphは1コンポーネントに1個が原則
	/// カメラからのビデオキャプチャのためのモジュールです
	/// </summary>
	public class DSCapture : System.Windows.Forms.Form, ISampleGrabberCB {

		// Variables
		private bool isActive;

		/// <summary>
		/// Set by BufferCB on the first frame after Still arms the callback, so any further
		/// callbacks before OnCaptureDone disarms it are ignored; Still resets it.
		/// </summary>
		private bool capturedFlag = false;  // ビットマップの取得完了
		/// <summary>
		/// Still's wait loop ends when this becomes true; OnCaptureDone sets it both after a
		/// successful conversion and when it rejects the frame size.
		/// </summary>
		private bool isStilled = false;		// ビットマップの取得中

		/// <summary>
		/// Owns the filter graph, capture graph builder and capture filter; the interfaces below
		/// are taken from helper.GraphBuilder, so they are only valid while helper is not disposed.
		/// </summary>
		private DSHelper helper;

		// DirectShow interfaces
		private IVideoWindow	videoWindow		= null;
		private IMediaControl	mediaControl	= null;
		private IMediaEventEx	mediaEvent		= null;
		private ISampleGrabber	sampleGrabber	= null;
    private IBaseFilter		grabFilter		= null;

		// frame and bitmap capture
		private VideoInfoHeader videoInfoHeader;
    /// <summary>
    /// Raw frame bytes filled by BufferCB; allocated lazily by Still and set back to null after
    /// each conversion, so each successful Still allocates a new buffer.
    /// </summary>
    private byte[] frameArray;
    private Bitmap capturedBitmap;

		// Win32 constants
		private const int WS_CHILD = 0x40000000;
		private const int WS_CLIPCHILDREN = 0x2000000;
		/// <summary>
		/// Private message number registered with SetNotifyWindow and matched in WndProc to receive
		/// filter graph events.
		/// </summary>
		private const int WM_GRAPHNOTIFY = 0x00008001;

		private Control videoPanel;  // ビデオウィンドウを表示するパネル
		/// <summary>
		/// Index into helper's device list; GetDevice indexes a List, so an out-of-range value
		/// throws ArgumentOutOfRangeException from the constructor.
		/// </summary>
		private int videoNum;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="panel">ビデオ描画のターゲットとなるパネル</param>
		public DSCapture(Control panel, int num) {
			isActive = false;
			videoPanel = panel;
			videoNum = num;

			// Check DirectX version (ver 8.1 or newer)
			if (!DsUtils.IsCorrectDirectXVersion())
				throw new InvalidOperationException("アプリケーションの動作にはDirectX 8.1以上が必要です");

			helper = new DSHelper();

			DsDevice device=helper.GetDevice(videoNum);
			// With no device the constructor returns with isActive false and no graph; Still then
			// returns null because sampleGrabber was never created.
			if (device==null) return;

			// isActive reflects only SetupVideoWindow's result; exceptions from the earlier
			// graph-building steps propagate out of the constructor instead.
			isActive = InitVideo(device.Mon);
		}



		/// <summary>
		/// デストラクタ
		/// </summary>
		~DSCapture() {
			CloseInterfaces();
		}



		/// <summary>
		/// デバイスのMonikerを引数としてビデオキャプチャを設定する
		/// </summary>
		private bool InitVideo(IMoniker moniker) {
      // デバイスオブジェクトを作成する
      helper.CreateCaptureDevice(moniker);

      // フィルターグラフにインターフェイスを作成する
      CreateInterfaces();

      // フィルターグラフを作成する
      SetupGraph();

      // 出力先ビデオウィンドウを決める
      return SetupVideoWindow();
    }



		/// <summary>
		/// フィルターグラフにインターフェイスを作成する
		/// </summary>
		private void CreateInterfaces() {
      // フィルターグラフマネージャの作成
      helper.CreateInterfaces();

			// サンプラオブジェクトの取得
			Type comType = Type.GetTypeFromCLSID(Clsid.SampleGrabber);
			if (comType == null)
				throw new NotImplementedException("DirectShowのSampleGrabberオブジェクトが作成できません．");
			// The grabber is a standalone COM object; grabFilter is the same object cast to
			// IBaseFilter so it can be added to the graph.
			sampleGrabber = (ISampleGrabber)Activator.CreateInstance(comType);

			// 各インターフェイスの取得
			mediaControl = (IMediaControl)helper.GraphBuilder;
			// These three are casts of the one graph object, so they share its lifetime; the graph
			// itself is released only in helper.Dispose.
			videoWindow = (IVideoWindow)helper.GraphBuilder;
			mediaEvent = (IMediaEventEx)helper.GraphBuilder;
			grabFilter = (IBaseFilter)sampleGrabber;
		}



		/// <summary>
		/// フィルターグラフを作成する
		/// </summary>
		private void SetupGraph() {
			// キャプチャデバイスをフィルターグラフに登録する
			helper.SetupGraph();

			// サンプルグラバのメディアタイプ（RGB24）を指定する
			AMMediaType media = new AMMediaType();
			// Only major and sub type are set, with no format block, so the grabber accepts RGB24
			// video of any size; OnCaptureDone relies on this when it treats the bytes as
			// Format24bppRgb.
			media.majorType = MediaType.Video;
			media.subType = MediaSubType.RGB24;
			media.formatType = FormatType.VideoInfo;
			int hr = sampleGrabber.SetMediaType(media);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

			// サンプルグラバをフィルターグラフに登録する
			hr = helper.GraphBuilder.AddFilter(grabFilter, "Frame Grab Filter");
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

			// キャプチャピンをサンプルグラバに接続する
			Guid category = PinCategory.Capture;
			Guid mediaType = MediaType.Video;
			// Connects the device's capture pin to the grabber as the sink; the grabber's output
			// pin is left unconnected.
			hr = helper.CaptureGraphBuilder.RenderStream(ref category, ref mediaType, helper.CaptureFilter, null, grabFilter);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

			// プレビューピンをレンダリングする
			category = PinCategory.Preview;
			mediaType = MediaType.Video;
			// The preview pin goes to a default renderer, which supplies the IVideoWindow used to
			// show the picture in the panel.
			hr = helper.CaptureGraphBuilder.RenderStream(ref category, ref mediaType, helper.CaptureFilter, null, null);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

			// 接続されたメディアタイプからビデオ情報を取得する
			media = new AMMediaType();
			// Asked only after connection, because the frame size is fixed only then; the header
			// is copied out and the format block freed right away.
			hr = sampleGrabber.GetConnectedMediaType(media);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }
			if (media.formatType != FormatType.VideoInfo || media.formatPtr == IntPtr.Zero)
				throw new NotSupportedException("キャプチャ(Grab)できないメディアフォーマットです．");

			videoInfoHeader = (VideoInfoHeader)Marshal.PtrToStructure(media.formatPtr, typeof(VideoInfoHeader));
			Marshal.FreeCoTaskMem(media.formatPtr);
			media.formatPtr = IntPtr.Zero;

			// サンプルグラバの動作を設定する
			hr = sampleGrabber.SetBufferSamples(false);
			if (hr == 0)
				hr = sampleGrabber.SetOneShot(false);
			if (hr == 0)
				hr = sampleGrabber.SetCallback(null, 0);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }
		}



		/// <summary>
		/// ビデオウィンドウを作成
		/// </summary>
		private bool SetupVideoWindow() {
			int hr = 0;

			try {
				// ビデオの出力先を指定
				hr = videoWindow.put_Owner(videoPanel.Handle);
				if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

				// Video Window
				hr = videoWindow.put_WindowStyle(WS_CHILD | WS_CLIPCHILDREN);
				if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

				// ビデオの大きさを再指定する
				ResizeVideoWindow();

				// ビデオ表示
				hr = videoWindow.put_Visible(DsHlp.OATRUE);
				if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

				// FilterGraphで発生したイベントをプログラムに通知するための
				// Windowメッセージを登録する
				hr = mediaEvent.SetNotifyWindow(Handle, WM_GRAPHNOTIFY, IntPtr.Zero);
				if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

				return true;

			} catch (Exception e) {
				// Failures are reported in a message box and as a false return, not thrown.
				MessageBox.Show("ビデオウインドウ（表示領域）の初期化に失敗しました．\r\n" + e.ToString());
				return false;
			}
		}



		/// <summary>
		/// ビデオウィンドウのサイズを調整する
		/// </summary>
		internal void ResizeVideoWindow() {
			// Resize the video preview window to match owner window size
			if (videoWindow != null) {
				Rectangle rc = videoPanel.ClientRectangle;
				// Left and Top of a client rectangle are 0, so Right and Bottom are the panel's
				// width and height.
				videoWindow.SetWindowPosition(0, 0, rc.Right, rc.Bottom);
			}
		}


		/// <summary>
		/// 静止画を取得する
		/// </summary>
		/// <returns>Bitmapオブジェクト</returns>
		public Image Still() {

			if (sampleGrabber==null) return null;

			// ビットマップ保存用の構造体を初期化する
			if (frameArray == null) {
				// ビットマップ保存用の構造体を初期化する
				int size = videoInfoHeader.BmiHeader.ImageSize;
				// ImageSize must be 1000 to 16,000,000 bytes; e.g. 640x480 RGB24 is 921,600 bytes
				// and gets a 985,600-byte buffer, the extra 64,000 letting BufferCB accept
				// slightly larger buffers.
				if (size < 1000 || size > 16000000) return null;
				frameArray = new byte[size + 64000];
			}

			capturedFlag = false; // ビットマップの取得完了
			// Mode 1 selects BufferCB rather than SampleCB.
			sampleGrabber.SetCallback(this, 1);
			capturedBitmap = null;
			isStilled = false; // ビットマップの取得中
												 // 静止画取得終了待ち
			while (!isStilled)
				Application.DoEvents();
			// Null when OnCaptureDone rejected the frame size.
			return capturedBitmap;
		}



		/// <summary>
		/// Win32 メッセージ処理プロシージャ
		/// </summary>
		protected override void WndProc(ref Message m) {
			switch (m.Msg) {
				// DirectShow Filter GraphからのWindowメッセージ
				// DirectShowのFilter Grpahの状態が変化すると、
				// このメッセージが発生し、イベント処理を行う
				case WM_GRAPHNOTIFY:
					if (mediaEvent != null) {
            this.OnGraphNotify();
					}
					// Returning without calling base consumes the graph message.
					return;

			}
			base.WndProc(ref m);
		}


		/// <summary>
		/// change graph status notify
		/// </summary>
		public void OnGraphNotify() {
			DsEvCode evCode;
			int evParam1, evParam2;
			int hr = 0;

			// Drains every queued event with a zero timeout; GetEvent returns an error once the
			// queue is empty, and the events are only freed, not acted on.
			while (hr == 0) {
				hr = this.mediaEvent.GetEvent(out evCode, out evParam1, out evParam2, 0);
				if (hr < 0) return;
				hr = this.mediaEvent.FreeEventParams(evCode, evParam1, evParam2);
			}
		}


		/// <summary>
		/// サンプル受信のコールバック（使用しない）
		/// </summary>
		int ISampleGrabberCB.SampleCB(Double SampleTime, IMediaSample pSample) { return 0; }


		/// <summary>
		/// キャプチャ終了のコールバック
		/// </summary>
		int ISampleGrabberCB.BufferCB(Double SampleTime, IntPtr pBuffer, int BufferLength) {
			// Runs on the streaming thread; only the first frame after arming is taken.
			if (capturedFlag || frameArray == null) return 0;

			// フレームデータの取得
			capturedFlag = true;
			// If the length is out of range nothing is copied and the bitmap is built from the
			// unfilled buffer.
			if (pBuffer != IntPtr.Zero && BufferLength > 1000 && BufferLength <= frameArray.Length)
				Marshal.Copy(pBuffer, frameArray, 0, BufferLength);

			// BeginInvoke posts to the form's thread without waiting, so the streaming thread is
			// not held up by the conversion.
			this.BeginInvoke(new CaptureDone(this.OnCaptureDone));
			return 0;
		}


		delegate void CaptureDone(); // 取得終了

    /// <summary>
    /// 取得終了
    /// </summary>
		private void OnCaptureDone() {
			if (sampleGrabber == null) return;
			// Disarms the callback so no further frames reach BufferCB.
			sampleGrabber.SetCallback(null, 0);

			// 画像のサイズを調べる
			int width	= videoInfoHeader.BmiHeader.Width;
			int height = videoInfoHeader.BmiHeader.Height;
			// Width must be a multiple of 4 so that stride width*3 is too, e.g. 640 gives 1920;
			// 642 would be rejected. On rejection capturedBitmap stays null and frameArray is
			// kept.
			if ((width & 3) != 0 || width < 32 || width > 4096 || height < 32 || height > 4096) {
				isStilled = true;
				return;
			}

      // ビットマップを色形式を合わせて作成する
      int stride = width * 3;
      GCHandle pinnedArray = GCHandle.Alloc(frameArray, GCHandleType.Pinned);
      long scan0 = (long)pinnedArray.AddrOfPinnedObject();
      // RGB frames are stored bottom-up, so scan0 starts at the last row and the stride is
      // negative; for 640x480 the offset is 479*1920 = 919,680 bytes.
      scan0 += (height - 1) * stride;
      Bitmap pinnedBitmap = new Bitmap(width, height, -stride,
        PixelFormat.Format24bppRgb, (IntPtr)scan0);
      // The copy owns its pixels, so the pinned wrapper can be disposed and the array unpinned
      // afterwards.
      capturedBitmap = new Bitmap(pinnedBitmap);
      pinnedBitmap.Dispose();

      pinnedArray.Free();
      frameArray = null;
      isStilled = true;
		}



		public bool IsActive {
			get { return isActive; }
		}


		/// <summary>
		/// キャプチャしたビットマップを返す
		/// </summary>
		public Bitmap CapturedBitmap {
			get { return capturedBitmap; }
		}


		protected override void Dispose(bool disposing) {
			CloseInterfaces();
			base.Dispose(disposing);
		}


		/// <summary>
		/// DirectShowインタフェースを解放する
		/// </summary>
		public void CloseInterfaces() {
			if (mediaControl != null) {
				mediaControl.Stop();
				System.Threading.Thread.Sleep(100);	// ちょっとだけ待ってみる
				mediaControl = null;
			}

			if (mediaEvent != null) {
				mediaEvent.SetNotifyWindow(IntPtr.Zero, WM_GRAPHNOTIFY, IntPtr.Zero);
				mediaEvent = null;
			}

			if (videoWindow != null) {
				videoWindow.put_Visible(DsHlp.OAFALSE);
				videoWindow.put_Owner(IntPtr.Zero);
				videoWindow = null;
			}

			// grabFilter is the same COM object as sampleGrabber, so it is only cleared here and
			// released once below.
			if (grabFilter!=null) {
				grabFilter = null;
			}

			if (sampleGrabber!=null) {
				Marshal.ReleaseComObject(sampleGrabber);
				sampleGrabber = null;
			}

			// helper.Dispose nulls its own fields, so repeated CloseInterfaces calls do little;
			// any exception is swallowed.
			try {
				helper.Dispose();
			} catch (Exception) { }
		}

    public void ShowPropertyPages() {
      // ピンの詳細設定ページの表示
      DsUtils.ShowCapPinDialog(helper.CaptureGraphBuilder,
        helper.CaptureFilter, this.Handle);
    }

    internal void ShowDetailPropertyPages() {
      // キャプチャフィルタの詳細設定ページの表示
      helper.ShowDetailPropertyPages(this.Handle);
    }

    internal void Start() {
      // Needs a built graph; with no device mediaControl is null and this throws.
      int hr = mediaControl.Run();
      if (hr < 0) Marshal.ThrowExceptionForHR(hr);
    }

    internal void Stop() {
      if (mediaControl != null) {
        mediaControl.Stop();
      }
    }
  }
}
