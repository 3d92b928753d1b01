/*
 * User control exposing a camera to the Produire language: it wraps a DSCapture that draws into
 * its docked panel and offers attribute-tagged methods to take a still, show settings, and start
 * or stop the graph. Setting カメラ番号 rebuilds the capture through Init, which closes the previous
 * graph first.
 */
namespace Produire.DirectShow {
	using DShowNET;
	using DShowNET.Device;
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices.ComTypes;
	using Microsoft.Win32;
	using System.Windows.Forms;

	public partial class DirectShowカメラ : System.Windows.Forms.UserControl, IDisposable, IProduireClass {

		private DSCapture			dsCapture1;
		private int videoNum;
		public DirectShowカメラ() {
			InitializeComponent();
			// Builds the capture for device 0 right away, so constructing the control throws if
			// the DirectX check or device enumeration fails.
			Init();
		}

		private void Init() {
			if (dsCapture1 != null)
				dsCapture1.CloseInterfaces();
			// The old graph is closed before being replaced so two graphs do not share the panel.
			dsCapture1 = new DSCapture(this.videoPanel, this.videoNum);
		}

		~DirectShowカメラ() {
			if (dsCapture1 == null) return;
			dsCapture1.CloseInterfaces(); // Destroy the Capture Graph
		}

		[自分("で")]
		public Image 撮影する() {
			if (dsCapture1 == null)	return (null);
			return (dsCapture1.Still());
		}

		[自分("について")]
		public void 設定を表示する() { if (dsCapture1 == null) return; dsCapture1.ShowPropertyPages(); }

		[自分("について")]
		public void 詳細設定を表示する() { if (dsCapture1 == null) return; dsCapture1.ShowDetailPropertyPages(); }

		[自分("を")]
		public void 開始() {
			// Init runs only while no capture exists.
			if (dsCapture1 == null) Init();
			dsCapture1.Start();
		}

		[自分("を")]
		public void 停止() { if (dsCapture1 == null) return; dsCapture1.Stop(); }

		/// <summary>
		/// Every assignment rebuilds the graph, even when the value is unchanged.
		/// </summary>
		public int カメラ番号 { get => videoNum; set { videoNum = value; Init(); } }

		protected override void OnSizeChanged(System.EventArgs e) {
			base.OnSizeChanged(e);
			if (dsCapture1 != null) {	dsCapture1.ResizeVideoWindow(); }
		}

    /// <summary>
    /// Forwards to Component.Dispose, which reaches the designer's Dispose(bool) and closes the
    /// capture interfaces.
    /// </summary>
    void IDisposable.Dispose() {
      this.Dispose();
    }
  }
}
