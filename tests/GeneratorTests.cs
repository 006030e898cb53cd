/*
 * Builds receipt QR codes through Generator, then reads them back with ZXing to check the encoded
 * link, the image size, the byte formats and where the file was saved. The encoded link is always
 * Constants.PhTReceiptUrl followed by the id, except when a URL is passed as it is. Several tests
 * share the default qr.png in the working folder, so each deletes it first. The later checks on
 * the file then prove that the call under test wrote it.
 */
using System;
using System.IO;
using PriveRia.Models;

using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

using Xunit;
using ZXing;

namespace PriveRia.Tests
{
    /// <summary>
    /// One test a public job. All tests that write the default qr.png stay in this class, so
    /// xunit never runs two of them at once.
    /// </summary>
    public class GeneratorTests
    {
        /// <summary>
        /// Copies the pixels into a byte array of 4 bytes a pixel, to match the RGBA32 format that
        /// is given to the luminance source. Returns null when ZXing finds no code.
        /// </summary>
        private static string Decode(Image<Rgba32> image)
        {
            var pixels = new byte[image.Width * image.Height * 4];
            image.CopyPixelDataTo(pixels);
            var source = new RGBLuminanceSource(pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
            // The images hold only the code and its margin, so they are read as pure barcodes; the
            // general finder misses a few valid codes.
            return new BarcodeReaderGeneric { Options = { PureBarcode = true } }.Decode(source)?.Text;
        }

        /// <summary>
        /// The using block releases the loaded image once its text has been read.
        /// </summary>
        private static string DecodeFile(string path)
        {
            using (var image = Image.Load<Rgba32>(path))
            {
                return Decode(image);
            }
        }

        [Fact]
        public void GenerateQrWritesReceiptLinkToDefaultFile()
        {
            // File.Delete does not throw when the file is missing, so this is a safe first step on
            // a clean folder.
            File.Delete("qr.png");

            Generator.GenerateQr("A1B2C3");

            using (var image = Image.Load<Rgba32>("qr.png"))
            {
                Assert.Equal(300, image.Width);
                Assert.Equal(300, image.Height);
                Assert.Equal(Constants.PhTReceiptUrl + "A1B2C3", Decode(image));
            }
        }

        [Fact]
        public void QrWithIdStaysInMemory()
        {
            File.Delete("qr.png");

            // This overload only builds the code in memory, so no file path is set and no file is
            // written.
            ReceiptCode code = Generator.QR("A1B2C3");

            string link = Constants.PhTReceiptUrl + "A1B2C3";
            Assert.Equal("A1B2C3", code.Id);
            Assert.Null(code.FilePath);
            Assert.False(File.Exists("qr.png"));
            Assert.Equal(link, Decode(code.QRImage));
            using (var png = Image.Load<Rgba32>(Convert.FromBase64String(code.Base64QRCode)))
            {
                Assert.Equal(link, Decode(png));
            }
            // "BM" is the signature of the bitmap format, which tells ImageBytes apart from the
            // PNG behind Base64QRCode.
            Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(code.ImageBytes, 0, 2));
            using (var bmp = Image.Load<Rgba32>(code.ImageBytes))
            {
                Assert.Equal(link, Decode(bmp));
            }
        }

        [Fact]
        public void QrWithoutIdGeneratesReceiptCode()
        {
            // Two calls in a row must give two distinct generated ids.
            ReceiptCode first = Generator.QR();
            ReceiptCode second = Generator.QR();

            Assert.NotEqual(first.Id, second.Id);
            foreach (ReceiptCode code in new[] { first, second })
            {
                Assert.NotEmpty(code.Id);
                // Codes close to startup stay in lowercase hex, so the alphabet is checked in upper case.
                Assert.All(code.Id.ToUpperInvariant(), c => Assert.Contains(c, ConverterBase.Base));
                Assert.Equal(Constants.PhTReceiptUrl + code.Id, Decode(code.QRImage));
            }
        }

        [Fact]
        public void QrOfUrlEncodesItAsGiven()
        {
            // With false as the last argument, the string is encoded as it is, not added to the
            // receipt link.
            ReceiptCode code = Generator.QR(true, "https://example.org/r/42", false);

            Assert.Equal("https://example.org/r/42", Decode(code.QRImage));
            Assert.Null(code.FilePath);
        }

        [Fact]
        public void QrTakesWidthAndHeightAndSquaresAZeroHeight()
        {
            ReceiptCode wide = Generator.QR(false, 420, 330, "A1B2C3");
            // Giving only one size makes the height equal to the width.
            ReceiptCode square = Generator.QR(false, 350);

            Assert.Equal(new Size(420, 330), wide.QRImage.Size());
            Assert.Equal(Constants.PhTReceiptUrl + "A1B2C3", Decode(wide.QRImage));
            Assert.Equal(new Size(350, 350), square.QRImage.Size());
        }

        [Fact]
        public void QrSavesToDefaultOrGivenPath()
        {
            string link = Constants.PhTReceiptUrl + "A1B2C3";
            // A Guid name in the temp folder keeps this file apart from qr.png and from other
            // runs.
            string given = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            File.Delete("qr.png");

            ReceiptCode notSaved = Generator.QR(false, "A1B2C3");
            Assert.Null(notSaved.FilePath);
            Assert.False(File.Exists("qr.png"));

            ReceiptCode saved = Generator.QR(true, "A1B2C3");
            // When no path is given, the saved code reports the full path of the default file.
            Assert.Equal(Path.GetFullPath("qr.png"), saved.FilePath);
            Assert.Equal(link, DecodeFile("qr.png"));

            ReceiptCode toPath = Generator.QR(true, given, "A1B2C3");
            Assert.Equal(given, toPath.FilePath);
            Assert.Equal(link, DecodeFile(given));
            File.Delete(given);

            // This delete makes sure the next check reads a file written by the empty-path call.
            File.Delete("qr.png");
            // An empty path falls back to the default qr.png, just as a missing path does.
            ReceiptCode emptyPath = Generator.QR(true, "", "A1B2C3");
            Assert.Equal(Path.GetFullPath("qr.png"), emptyPath.FilePath);
            Assert.Equal(link, DecodeFile("qr.png"));
        }
    }
}
