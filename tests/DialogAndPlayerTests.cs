using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShow;
using Produire.DirectShow;
using Xunit;

public class DialogAndPlayerTests
{
  public DialogAndPlayerTests()
  {
    StandIn.Register();
    Environment.SetEnvironmentVariable("DSHOW_CAMERAS", "USB Camera=640x480");
  }

  [Fact]
  public void SettingsDialogShowsTheCapturePinsPage()
  {
    using (DirectShowカメラ camera = new DirectShowカメラ())
    {
      camera.開始();
      // This GUID is CapturePin.Page, so the dialog was shown for the capture pin's pages and not
      // the filter's.
      Assert.Contains("objects=1 pages={6a2c4a54-9e0b-4f7e-8d51-3c1d2b0e7a01}", NativeOutput(camera.設定を表示する));
    }
  }

  [Fact]
  public void DetailDialogShowsTheFiltersPage()
  {
    using (DirectShowカメラ camera = new DirectShowカメラ())
    {
      camera.開始();
      // This GUID is CaptureFilter.Page, the capture filter's own page.
      Assert.Contains("objects=1 pages={6a2c4a54-9e0b-4f7e-8d51-3c1d2b0e7a02}", NativeOutput(camera.詳細設定を表示する));
    }
  }

  [Fact]
  public void PlayerOpensPausesStopsAndCloses()
  {
    // GetTempFileName creates an empty file, so Open receives a path that exists.
    string file = Path.GetTempFileName();
    using (Form form = new Form())
    {
      Panel panel = new Panel();
      form.Controls.Add(panel);
      int live = CameraTests.Live();
      DSPlayer player = new DSPlayer(panel);
      Assert.True(player.IsActive);
      player.Open(file);
      Assert.Single(panel.Controls);
      player.Pause();
      player.Stop();
      player.ResizeVideoWindow();
      player.Close();
      Assert.Empty(panel.Controls);
      Assert.Equal(live, Com.Live);
    }
    File.Delete(file);
  }

  [Fact]
  public void PlayerOpeningAMissingFileThrows()
  {
    using (Form form = new Form())
    {
      Panel panel = new Panel();
      form.Controls.Add(panel);
      DSPlayer player = new DSPlayer(panel);
      Assert.Throws<FileNotFoundException>(() => player.Open(Path.Combine(Path.GetTempPath(), "missing.avi")));
      player.Close();
    }
  }

  [DllImport("libc")]
  static extern int dup(int fd);

  [DllImport("libc")]
  static extern int dup2(int fd, int fd2);

  /// <summary>What native code prints on standard output while the action runs.</summary>
  static string NativeOutput(Action action)
  {
    string path = Path.GetTempFileName();
    using (FileStream file = File.OpenWrite(path))
    {
      // dup keeps a copy of descriptor 1 for the finally block to restore, and dup2 points
      // descriptor 1 at the temporary file so that whatever native code writes to standard output
      // lands there.
      int stdout = dup(1);
      dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
      try
      {
        action();
      }
      finally
      {
        dup2(stdout, 1);
      }
    }
    // Read only after the using block has closed the file, so every write has been flushed.
    string output = File.ReadAllText(path);
    File.Delete(path);
    return output;
  }
}
