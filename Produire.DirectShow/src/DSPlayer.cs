/*
 * Plays a media file through a DirectShow filter graph, drawing its video into a given panel. The
 * constructor creates the graph and runs it once; Open renders the file and attaches the video
 * window; Play, Pause and Stop drive the graph; Close tears it down. Graph events go to the
 * panel's parent form as WM_GRAPHNOTIFY, which is public, as is mediaEvent, so that form can match
 * the message and read the events itself.
 */
namespace Produire.DirectShow {
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;		// マーシャラ使用
	using DShowNET;

	/// <summary>
	/// DirectShow Player.
	/// </summary>
	public class DSPlayer {
		private const int WS_CHILD = 0x40000000;
		private const int WS_CLIPCHILDREN = 0x2000000;
		public const int WM_GRAPHNOTIFY = 0x00008001;

		private bool isActive;

		// DirectShow interfaces
		private IGraphBuilder			graphBuilder	= null;
		private IVideoWindow			videoWindow		= null;
		private IMediaControl			mediaControl	= null;
		/// <summary>
		/// Public so the owning form can read graph events after receiving WM_GRAPHNOTIFY.
		/// </summary>
		public	IMediaEventEx			mediaEvent		= null;

		private System.Windows.Forms.Panel videoPanel;

		/// <summary>
		/// Constructor
		/// </summary>
		public DSPlayer(System.Windows.Forms.Panel panel) {
			isActive = false;

			videoPanel = panel;

			// Check DirectX version (ver 8.1 or newer)
			if (!DsUtils.IsCorrectDirectXVersion())
				throw new InvalidOperationException("アプリケーションの動作にはDirectX 8.1以上が必要です");

			GetInterfaces();

			// The graph is run before any file is rendered; WaitForCompletion waits at most 1000
			// ms, and Run's result is checked only after that wait.
			int hr = mediaControl.Run();
			int evCode;
			mediaEvent.WaitForCompletion(1000, out evCode);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); return; }

			isActive = true;
		}



		/// <summary>
		/// デストラクタ
		/// </summary>
		~DSPlayer() {
			Close();
		}

		/// <summary>
		/// DirectSHowのインターフェイスを取得
		/// </summary>
		private void GetInterfaces() {
			Type            comType;
			object          comObj = null;

			// クリーンアップ
			try {
				// フィルターグラフの作成
				comType = Type.GetTypeFromCLSID(Clsid.FilterGraph);
				if (comType == null)	throw new NotImplementedException("DirectShowのFiterGraphオブジェクトが作成できません．");
				comObj = Activator.CreateInstance(comType);
				// Cleared once cast so the finally block does not release the graph now held in
				// graphBuilder.
				graphBuilder = (IGraphBuilder) comObj;  
				comObj = null;

				// IMediaControl、IVideoWindow等の取得
				mediaControl = (IMediaControl) graphBuilder;
				videoWindow = (IVideoWindow) graphBuilder;
				mediaEvent = (IMediaEventEx) graphBuilder;

			} finally {
				if (comObj != null)
					Marshal.ReleaseComObject(comObj); comObj = null;
			}
		}

		/// <summary>
		/// 動画ファイルの指定
		/// </summary>
		public void Open(string fileName) {
			// ビデオファイルを指定してグラフを作成
			int hr = graphBuilder.RenderFile(fileName, null);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }

			SetupVideoWindow();
		}

		/// <summary>
		/// ビデオウィンドウの作成
		/// </summary>
		private void SetupVideoWindow() {
			int hr;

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
			// Winodwメッセージを登録する
			hr = mediaEvent.SetNotifyWindow(videoPanel.FindForm().Handle, DSPlayer.WM_GRAPHNOTIFY, IntPtr.Zero);
			if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }
		}

		internal void Play() {
			if (mediaControl != null) {
				int hr = mediaControl.Run();
				if (hr < 0) { Marshal.ThrowExceptionForHR(hr); }
			}
		}

		public void Pause() {
			if (mediaControl != null)
				mediaControl.Pause();
		}

		public void Stop() {
			if (mediaControl != null)
				mediaControl.Stop();
		}

		/// <summary>
		/// ビデオウィンドウのサイズを調整する
		/// </summary>
		public void ResizeVideoWindow() {
			// Resize the video preview window to match owner window size
			if (videoWindow != null) {
				Rectangle rc = videoPanel.ClientRectangle;
				videoWindow.SetWindowPosition(0, 0, rc.Right, rc.Bottom);
			}
		}

		public void Close() {
			// Stops first, then unregisters notifications and detaches the window, and releases
			// the graph last because the other three interfaces are casts of it.
			if (mediaControl != null) {
				mediaControl.Stop();
				System.Threading.Thread.Sleep(100);	// ちょっとだけ待ってみる
				mediaControl = null;
			}

			if (mediaEvent != null) {
				mediaEvent.SetNotifyWindow(IntPtr.Zero, DSPlayer.WM_GRAPHNOTIFY, IntPtr.Zero);
				mediaEvent = null;
			}

			if (videoWindow != null) {
				videoWindow.put_Visible(DsHlp.OAFALSE);
				videoWindow.put_Owner(IntPtr.Zero);
				videoWindow = null;
			}

			if (graphBuilder != null) {
				Marshal.ReleaseComObject(graphBuilder);
				graphBuilder = null;
			}
		}

		public bool IsActive {
			get { return isActive; }

		}
	}
}
