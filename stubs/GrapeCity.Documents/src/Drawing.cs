// Stand-in for GrapeCity.Documents.Drawing (the maker's imaging library, not served): an image read
// from a PNG, JPEG or BMP file, decoded by PDFsharp so that the PDF stand-in can place it on a page.
using System;
using System.IO;
using PdfSharp.Drawing;

namespace GrapeCity.Documents.Drawing
{
    public class Image : IDisposable
    {
        private Image(XImage image)
        {
            XImage = image;
        }

        internal XImage XImage { get; }

        /// <summary>Width in pixels.</summary>
        public int Width => XImage.PixelWidth;

        /// <summary>Height in pixels.</summary>
        public int Height => XImage.PixelHeight;

        /// <summary>
        /// Reads the whole file at once, so the file is not held open and may be deleted while the
        /// image is in use.
        /// </summary>
        public static Image FromFile(string path)
        {
            return new Image(XImage.FromStream(new MemoryStream(File.ReadAllBytes(path))));
        }

        public void Dispose()
        {
            XImage.Dispose();
        }
    }
}
