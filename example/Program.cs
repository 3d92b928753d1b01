// Plays the host's part: lists the cameras, shows a DirectShowカメラ on a form and starts it.
// Usage: Example.exe [camera number] [picture.png]. With a file it takes a picture, saves it as
// PNG, prints its size and exits; without one it shows the preview until the window is closed.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Produire.DirectShow;

static class Program
{
  [STAThread]
  static void Main(string[] args)
  {
    DirectShow.StandIn.Register();
    foreach (string name in new DirectShowカメラデバイス().一覧)
      Console.WriteLine(name);

    Form form = new Form { Text = "DirectShowカメラ", ClientSize = new Size(640, 480) };
    DirectShowカメラ camera = new DirectShowカメラ { Dock = DockStyle.Fill };
    form.Controls.Add(camera);
    if (args.Length > 0)
      camera.カメラ番号 = int.Parse(args[0]);
    form.Shown += (sender, e) =>
    {
      camera.開始();
      if (args.Length < 2)
        return;
      Image picture = camera.撮影する();
      picture.Save(args[1], ImageFormat.Png);
      Console.WriteLine("{0}x{1}", picture.Width, picture.Height);
      camera.停止();
      form.Close();
    };
    Application.Run(form);
    ((IDisposable)camera).Dispose();
  }
}
