/*
 * Builds real QR pictures with ZXing and SkiaSharp and feeds them to the QR tab through the
 * session's scan command. It checks three cases: a known entry's code shows that entry and marks
 * it consumed on the server; an unknown code shows the server's refusal; and a scan after the
 * server is stopped shows an alert.
 */
using System.IO;
using System.Linq;
using SkiaSharp;
using Xunit;
using ZXing;
using ZXing.Common;

namespace SellerApp.Tests
{
    public class QrTests
    {
        /// <summary>A PNG picture of a QR code holding the text.</summary>
        static string picture(string text)
        {
            // The writer gives 4 bytes per pixel. They are copied unchanged into a Bgra8888 bitmap
            // of the same 300×300 size, so the byte counts match.
            var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 300, Height = 300 } }.Write(text);
            // The file name comes from the text, so the same code reuses the same file.
            var path = Path.Combine(Path.GetTempPath(), $"qr-{text}.png");
            using (var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888)))
            {
                System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(path, data.ToArray());
            }
            return path;
        }

        [Fact]
        public void ScanningAnEntrysCodeShowsItAndAnUnknownCodeShowsAnAlert()
        {
            using (var session = new Session(signedIn: true))
            {
                session.Tab("QR");
                // No queue entry holds this code. The server answers qr_invalid with its message,
                // and the app shows that message as an alert.
                var unknown = session.Do($"scan {picture("Q9-999-XXXX")}");
                Assert.Contains("ALERT ¡Ops!: El código QR no corresponde a ninguna cita de esta tienda.", unknown);

                // This is the QR text of entry 101 (Ana). A valid scan sets is_consumed on the
                // server and returns the entry without its qr field.
                var read = session.Do("tap 1", $"scan {picture("Q7-101-KD82")}");
                Assert.Contains("Ana Pérez", read);
                Assert.Contains("C-2231", read);
                Assert.Contains("image club-gold.png", read);
                Assert.Contains("image whatsapp.png", read);
                Assert.Equal(1, (int)session.Server.Queue.First(e => (int)e["ID"] == 101)["is_consumed"]);

                // Closing the listener makes the next request fail, so the same code now brings
                // only an alert.
                session.Server.Dispose();
                Assert.Contains("ALERT ¡Ops!:", session.Do($"scan {picture("Q7-101-KD82")}"));
            }
        }
    }
}
