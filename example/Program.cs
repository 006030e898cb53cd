using System;
using PriveRia.Models;

namespace PriveRia.Example
{
    /// <summary>
    /// Writes the receipt QR code of an id to a PNG: arguments [id] [path]. A missing id gets a
    /// generated receipt code, a missing path the default qr.png in the current folder.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string id = args.Length > 0 ? args[0] : null;
            string path = args.Length > 1 ? args[1] : null;

            ReceiptCode code = Generator.QR(true, path, id);

            Console.WriteLine("Id: " + code.Id);
            Console.WriteLine("FilePath: " + code.FilePath);
        }
    }
}
