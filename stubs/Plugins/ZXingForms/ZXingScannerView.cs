// Stand-in for ZXing.Net.Mobile.Forms' scanner view. The camera is a picture file the phone hands it (Show):
// while scanning and analysing, ZXing.Net decodes the picture (read with SkiaSharp) and a found code raises
// OnScanResult; no code, no result.
using SkiaSharp;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; }

        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// The camera sees the picture; returns the decoded result, or null when nothing was read.
        /// </summary>
        public Result Show(string pictureFile)
        {
            if (!IsScanning || !IsAnalyzing)
                return null;
            using (var picture = SKBitmap.Decode(pictureFile))
            using (var bitmap = picture?.Copy(SKColorType.Rgba8888))
            {
                if (bitmap == null)
                    return null;
                var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                var result = new BarcodeReaderGeneric { Options = { TryHarder = true } }.Decode(source);
                if (result != null)
                    OnScanResult?.Invoke(result);
                return result;
            }
        }
    }
}
