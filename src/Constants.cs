/*
 * Settable defaults for the receipt URL prefix and the QR image file name.
 */
namespace PriveRia
{
    internal static class Constants
    {
        public static string PhTReceiptUrl { get; set; } = "https://receipts.example/order?";
        public static string ImageFilePath { get; set; } = "qr.png";
    }
}
