// Replacement for BarcodeLib (Barcode, TYPE, LabelPositions), which is not served: the members
// that ScaleTool calls, drawing the bars with ZXing.Net's Code128 writer.
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.OneD;

namespace BarcodeLib
{
    public enum TYPE { CODE128 }

    public enum LabelPositions { BOTTOMCENTER }

    public class Barcode
    {
        public bool IncludeLabel { get; set; }
        public RotateFlipType RotateFlipType { get; set; }
        public LabelPositions LabelPosition { get; set; }

        /// <summary>
        /// This stub never reads type or LabelPosition: the bars are always Code 128 and the label
        /// is always centred below them, whereas BarcodeLib honours both.
        /// </summary>
        public Image Encode(TYPE type, string data, Color foreColor, Color backColor, int width, int height)
        {
            Font font = new Font(FontFamily.GenericMonospace, 10);
            int barHeight = IncludeLabel ? height - font.Height : height;
            BitMatrix bars = new Code128Writer().encode(data, BarcodeFormat.CODE_128, width, barHeight);
            Bitmap img = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(img))
            using (Brush fore = new SolidBrush(foreColor))
            {
                g.Clear(backColor);
                for (int x = 0; x < bars.Width; x++)
                    if (bars[x, 0]) g.FillRectangle(fore, x, 0, 1, barHeight);
                if (IncludeLabel)
                {
                    SizeF size = g.MeasureString(data, font);
                    g.DrawString(data, font, fore, (width - size.Width) / 2, barHeight);
                }
            }
            img.RotateFlip(RotateFlipType);
            return img;
        }
    }
}
