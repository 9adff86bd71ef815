// Stand-in for SkiaSharp.Views.Forms: the canvas paints for real with SkiaSharp on a raster surface of the view's
// size (a 400 px square while the view has no size), when it is first placed in a page and on each
// InvalidateSurface, and keeps the last frame as a PNG file (LastFramePath).
using System;
using System.IO;
using System.Threading;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        static int counter;
        readonly int number = Interlocked.Increment(ref counter);

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public string LastFramePath { get; private set; }

        public void InvalidateSurface()
        {
            var width = Width > 0 ? (int)Width : 400;
            var height = Height > 0 ? (int)Height : 400;
            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                var path = Path.Combine(Path.GetTempPath(), $"canvas-{System.Diagnostics.Process.GetCurrentProcess().Id}-{number}.png");
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.Create(path))
                {
                    data.SaveTo(file);
                }
                LastFramePath = path;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null && LastFramePath == null)
                InvalidateSurface();
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }

        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
