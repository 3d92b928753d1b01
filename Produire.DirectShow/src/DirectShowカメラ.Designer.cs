namespace Produire.DirectShow {
partial class DirectShowカメラ {
    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        if (disposing) {
            dsCapture1.CloseInterfaces();
        }
        base.Dispose(disposing);
    }

    #region コンポーネント デザイナで生成されたコード

    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
        this.videoPanel = new System.Windows.Forms.Panel();
        this.SuspendLayout();
        // 
        // videoPanel
        // 
        this.videoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.videoPanel.Location = new System.Drawing.Point(0, 0);
        this.videoPanel.Name = "videoPanel";
        this.videoPanel.Size = new System.Drawing.Size(234, 202);
        this.videoPanel.TabIndex = 1;
        // 
        // DirectShowカメラ
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.videoPanel);
        this.Size = new System.Drawing.Size(234, 202);
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Panel videoPanel;
}
}
