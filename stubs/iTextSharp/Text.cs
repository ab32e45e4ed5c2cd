// Stand-in for iTextSharp (iText 5): Document, Rectangle, Image and PdfWriter as PelmeRa.Web
// calls them (one page per NewPage, images drawn at their scaled size from the top left),
// written as a PDF by PDFsharp.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace iTextSharp.text
{
    public class Rectangle
    {
        public Rectangle(float width, float height) { Width = width; Height = height; }
        public float Width { get; private set; }
        public float Height { get; private set; }
    }

    public class Image
    {
        internal byte[] Bytes;
        public float ScaledWidth { get; private set; }
        public float ScaledHeight { get; private set; }

        /// <summary>The image encoded in the given format (PNG for the chart exports).</summary>
        public static Image GetInstance(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                return new Image { Bytes = ms.ToArray(), ScaledWidth = image.Width, ScaledHeight = image.Height };
            }
        }

        /// <summary>Scales to fit in the box, keeping the aspect ratio.</summary>
        public void ScaleToFit(float fitWidth, float fitHeight)
        {
            float ratio = System.Math.Min(fitWidth / ScaledWidth, fitHeight / ScaledHeight);
            ScaledWidth *= ratio;
            ScaledHeight *= ratio;
        }
    }

    public class Document
    {
        private readonly Rectangle pageSize;
        internal readonly List<List<Image>> Pages = new List<List<Image>>();
        internal pdf.PdfWriter Writer;
        private bool open;

        public Document(Rectangle pageSize) { this.pageSize = pageSize; }

        public void SetMargins(float left, float right, float top, float bottom) { }

        public void Open() { open = true; Pages.Add(new List<Image>()); }

        /// <summary>Starts a new page unless the current one is still empty.</summary>
        public bool NewPage()
        {
            if (Pages.Count == 0 || Pages[Pages.Count - 1].Count > 0)
            {
                Pages.Add(new List<Image>());
            }
            return true;
        }

        public bool Add(Image image) { Pages[Pages.Count - 1].Add(image); return true; }

        /// <summary>Writes the PDF to the writer's stream (once).</summary>
        public void Close()
        {
            if (!open || Writer == null)
            {
                return;
            }
            open = false;
            using (PdfDocument pdf = new PdfDocument())
            {
                foreach (List<Image> images in Pages)
                {
                    PdfPage page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(pageSize.Width);
                    page.Height = XUnit.FromPoint(pageSize.Height);
                    using (XGraphics g = XGraphics.FromPdfPage(page))
                    {
                        foreach (Image image in images)
                        {
                            using (XImage x = XImage.FromStream(new MemoryStream(image.Bytes)))
                            {
                                g.DrawImage(x, 0, 0, image.ScaledWidth, image.ScaledHeight);
                            }
                        }
                    }
                }
                pdf.Save(Writer.Stream, false);
            }
        }
    }
}

namespace iTextSharp.text.pdf
{
    public class PdfWriter
    {
        internal Stream Stream;

        public static PdfWriter GetInstance(Document document, Stream os)
        {
            PdfWriter w = new PdfWriter { Stream = os };
            document.Writer = w;
            return w;
        }

        public void Close() { }
    }
}
