/*
 * Holds one QR request's options and the image, Base64 text and bytes made from it; each new
 * instance resolves ImageFilePath to a full path and draws an Id from RGenerator.Code.
 */
using System.IO;

using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace PriveRia.Models
{
    public class ReceiptCode
    {
        public Image<Rgba32> QRImage { get; set; }
        public string Base64QRCode { get; set; }
        public byte[] ImageBytes { get; set; }
        public bool Save { get; set; }
        public string Id { get; set; } = RGenerator.Code();
        public string FilePath { get; set; } = Path.GetFullPath(Constants.ImageFilePath);
        public bool IsURL { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
