using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DirectShow;
using DShowNET;
using DShowNET.Device;
using Microsoft.Win32;
using Produire.DirectShow;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CameraTests
{
  /// <summary>
  /// xunit makes a new instance for every test, so each test starts from these two cameras; a test
  /// that sets DSHOW_CAMERAS itself changes it only until the next constructor runs.
  /// </summary>
  public CameraTests()
  {
    StandIn.Register();
    Environment.SetEnvironmentVariable("DSHOW_CAMERAS", "USB Camera=640x480;Document Camera=320x240");
  }

  [Fact]
  public void ListsTheCamerasByName()
  {
    Assert.Equal(new[] { "USB Camera", "Document Camera" }, new DirectShowカメラデバイス().一覧);
  }

  [Fact]
  public void WithNoCameraTheListFailsAndNoCameraIsRead()
  {
    Environment.SetEnvironmentVariable("DSHOW_CAMERAS", ";");
    Assert.Throws<Exception>(() => new DirectShowカメラデバイス());
    Assert.Empty(DsCam.GetAvailableCameras());
  }

  [Fact]
  public void ReadsEachCamerasFormat()
  {
    List<DsCamera> cameras = DsCam.GetAvailableCameras();
    Assert.Equal(new[] { "USB Camera", "Document Camera" }, cameras.Select(c => c.Name));
    Assert.Equal(new[] { new Size(640, 480), new Size(320, 240) }, cameras.Select(c => c.ConfigCaps[0].InputSize));
  }

  [Fact]
  public void TakesAPictureOfTheCamerasSize()
  {
    using (DirectShowカメラ camera = new DirectShowカメラ())
    {
      camera.開始();
      Assert.Equal(new Size(640, 480), camera.撮影する().Size);
    }
  }

  [Fact]
  public void StopEndsThePreview()
  {
    using (Form form = new Form())
    using (DirectShowカメラ camera = new DirectShowカメラ())
    {
      form.Controls.Add(camera);
      form.Show();
      camera.開始();
      PictureBox preview = (PictureBox)camera.Controls[0].Controls[0];
      // While the preview runs, two reads 150 ms apart give different image objects; after 停止 they
      // give the same one.
      Assert.NotSame(Frame(preview), Frame(preview));
      camera.停止();
      Assert.Same(Frame(preview), Frame(preview));
    }
  }

  [Fact]
  public void CameraNumberChoosesTheCamera()
  {
    using (DirectShowカメラ camera = new DirectShowカメラ())
    {
      camera.カメラ番号 = 1;
      camera.開始();
      Assert.Equal(new Size(320, 240), camera.撮影する().Size);
      // With two cameras only numbers 0 and 1 are accepted.
      Assert.Throws<ArgumentOutOfRangeException>(() => camera.カメラ番号 = 2);
    }
  }

  [Theory]
  [InlineData("Tiny=16x16")]
  [InlineData("Odd width=322x240")]
  public void ACameraThatCannotBeCapturedGivesNoPicture(string cameras)
  {
    Environment.SetEnvironmentVariable("DSHOW_CAMERAS", cameras);
    // Starting from a non-null bitmap means that the null check proves 撮影する returned null.
    Image picture = new Bitmap(1, 1);
    // The work runs on its own thread with a 10-second Join, so a 撮影する that blocks fails the test
    // instead of hanging it.
    Thread host = new Thread(() =>
    {
      using (DirectShowカメラ camera = new DirectShowカメラ())
      {
        camera.開始();
        picture = camera.撮影する();
      }
    }) { IsBackground = true };
    host.Start();
    Assert.True(host.Join(10000), "撮影する never returned");
    Assert.Null(picture);
  }

  [Theory]
  [InlineData(true)]
  [InlineData(false)]
  public void DisposingTheControlReleasesItsGraph(bool throughIDisposable)
  {
    // Taken before the camera exists, so that disposing it by either path must bring Com.Live back
    // to exactly this number.
    int live = Live();
    DirectShowカメラ camera = new DirectShowカメラ();
    Control panel = camera.Controls[0];
    camera.開始();
    Assert.True(Com.Live > live);
    if (throughIDisposable)
      ((IDisposable)camera).Dispose();
    else
      camera.Dispose();
    Assert.Equal(live, Com.Live);
    Assert.Empty(panel.Controls);
    Assert.True(camera.IsDisposed);
  }

  [Fact]
  public void AnOlderDirectXIsRefused()
  {
    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\DirectX"))
      key.SetValue("Version", "4.08.00.0400");
    Assert.Throws<InvalidOperationException>(() => new DirectShowカメラ());
  }

  /// <summary>The stand-in objects still held, once the wrappers that nobody holds are gone.</summary>
  internal static int Live()
  {
    GC.Collect();
    GC.WaitForPendingFinalizers();
    return Com.Live;
  }

  /// <summary>The preview's frame a little later.</summary>
  static Image Frame(PictureBox preview)
  {
    Thread.Sleep(150);
    // DoEvents processes pending window messages on the test thread before the image is read.
    Application.DoEvents();
    return preview.Image;
  }
}
