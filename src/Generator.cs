using System;
using System.IO;
using PriveRia.Models;

using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;

using ZXing;
using ZXing.Common;

namespace PriveRia
{
    /// <summary>
    /// Public entry point that renders QR codes for receipt ids or links.
    /// </summary>
    public static class Generator
    {
        /// <summary>
        /// Always encodes the receipt link plus id at 300x300 and always writes the PNG to the
        /// default path.
        /// </summary>
        public static void GenerateQr(string id)
        {
            var code = Constants.PhTReceiptUrl + id;
            var height = 300;
            var width = 300;
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    Height = height,
                    Width = width
                }
            };

            var pixelData = writer.Write(code);

            // creating a bitmap from the raw pixel data; if only black and white colors are used it makes no difference 
            // that the pixel data ist BGRA oriented and the bitmap is initialized with RGB 
            string base64 = String.Empty;
            // Both sides are 300 here, so the order of the width and height arguments does not
            // matter.
            using (var image = Image.LoadPixelData<Rgba32>(pixelData.Pixels, height, width))
            {
                // save bytes as base64
                base64 = image.ToBase64String(PngFormat.Instance);
            }

            // save in image
            File.WriteAllBytes(Constants.ImageFilePath, Convert.FromBase64String(base64.Replace("data:image/png;base64,", "")));
        }

        /// <summary>
        /// Global generator
        /// </summary>
        /// <param name="code">Instance of Code</param>
        private static void GenerateQr(ref ReceiptCode code)
        {
            // URLs are encoded as given. Plain ids are appended to the receipt link.
            var text = code.IsURL ? code.Id : Constants.PhTReceiptUrl + code.Id;
            // Zero size means "not set" and falls back to 300 pixels.
            var height = code.Height == 0 ? 300 : code.Height;
            var width = code.Width == 0 ? 300 : code.Width;

            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    Height = height,
                    Width = width
                }
            };

            var pixelData = writer.Write(text);

            string base64 = String.Empty;

            // creating a bitmap from the raw pixel data; if only black and white colors are used it makes no difference 
            // that the pixel data ist BGRA oriented and the bitmap is initialized with RGB 
            using (var image = Image.LoadPixelData<Rgba32>(pixelData.Pixels, width, height))
            {
                // Image file
                code.QRImage = image.Clone();
                // save bytes as base64
                base64 = image.ToBase64String(PngFormat.Instance);
                // ToBase64String returns a data URI. The prefix is removed so the field holds bare
                // base64.
                code.Base64QRCode = base64.Replace("data:image/png;base64,", "");

                // files bytes
                using (MemoryStream ms = new MemoryStream())
                {
                    // ImageBytes holds BMP data, unlike the base64 field, which holds PNG.
                    image.Save(ms, new SixLabors.ImageSharp.Formats.Bmp.BmpEncoder());
                    code.ImageBytes = ms.ToArray();
                }
            }

            // save in image
            // The file is written only when Save is set. Its path comes from FilePath.
            if(code.Save)
                File.WriteAllBytes(code.FilePath, Convert.FromBase64String(base64.Replace("data:image/png;base64,", "")));
        }

        //----------------------
        // Setters
        //---------------------
        public static ReceiptCode QR(string id = null)
        {
            ReceiptCode code = new ReceiptCode();
            if(id != null) 
                code.Id = id;

            // Save is false on a new instance, so this overload never keeps a file path and never
            // writes.
            code.FilePath = code.Save ? code.FilePath : null;
           
            GenerateQr(ref code);

            return code;
        }
        public static ReceiptCode QR(bool IsURL, string id = null, bool Save = false)
        {
            ReceiptCode code = new ReceiptCode();
            if (id != null)
                code.Id = id;

            code.IsURL = IsURL;
            code.Save = Save;
            code.FilePath = code.Save ? code.FilePath : null;
            
            GenerateQr(ref code);

            return code;

        }
        public static ReceiptCode QR(bool IsURL,
            int Width, int Height=0,
            string id = null, bool Save = false)
        {
            ReceiptCode code = new ReceiptCode();

            if (id != null)
                code.Id = id;

            code.IsURL = IsURL;
            code.Save = Save;
            code.FilePath = code.Save ? code.FilePath : null;
            code.Width = Width;
            // A height of 0 makes the image square.
            code.Height = Height == 0 ? Width : Height;
            
            GenerateQr(ref code);

            return code;
        }
        public static ReceiptCode QR(bool Save, string id = null)
        {
            ReceiptCode code = new ReceiptCode();

            if (id != null)
                code.Id = id;

            code.Save = Save;
            code.FilePath = Save ? code.FilePath : null;

            GenerateQr(ref code);

            return code;
        }
        public static ReceiptCode QR(bool Save,string filepath, string id = null)
        {
            ReceiptCode code = new ReceiptCode();

            if (id != null)
                code.Id = id;

            code.Save = Save;
            // A null or empty path falls back to the default full path.
            code.FilePath = Save ? (filepath == null || filepath == "" ? code.FilePath : filepath) : null;

            GenerateQr(ref code);

            return code;
        }
    }
}
