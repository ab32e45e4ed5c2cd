/*
 * Makes a thumbnail from image bytes: it works out the target size from the requested width,
 * height and mode, draws the source onto a white canvas of that size with high-quality bicubic
 * scaling, and encodes the result in the source's own format, switching to PNG for in-memory
 * bitmaps and icons.
 */
namespace ZalvoRa.Core
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;

    /// <summary>
    /// 图片工具类：缩略图(商品图片显示 ShowPictureController 所用)
    /// </summary>
    public partial class ImageUtil
    {
        /// <summary>
        /// 生成缩略图，按原图格式返回字节(无编码器的格式转为 PNG)
        /// </summary>
        /// <param name="data">原图字节</param>
        /// <param name="width">宽度，0 为按比例</param>
        /// <param name="height">高度，0 为按比例</param>
        /// <param name="mode">MaintainImageAspectRatio 或 Custom</param>
        public static byte[] MakeThumNail(byte[] data, int width, int height, ImageTrimMode mode)
        {
            using (Image src = Image.FromStream(new MemoryStream(data)))
            {
                int w = width, h = height;
                switch (mode)
                {
                    case ImageTrimMode.MaintainImageAspectRatio:
                        // With both sides given, one scale factor fits the whole image inside the
                        // box; 800x600 into 200x200 gives scale 0.25 and 200x150.
                        if (width > 0 && height > 0)
                        {
                            double scale = Math.Min((double)width / src.Width, (double)height / src.Height);
                            w = (int)Math.Round(src.Width * scale);
                            h = (int)Math.Round(src.Height * scale);
                        }
                        break;
                    // Custom keeps width and height as passed, so the image is stretched to them.
                    case ImageTrimMode.Custom:
                        break;
                    default:
                        throw new NotSupportedException(mode.ToString());
                }
                // A size of zero or less means unset: with neither set the source size is kept,
                // and with one set the other follows the source's aspect ratio, so 800x600 at
                // width 200 gives height 150.
                if (w <= 0 && h <= 0)
                {
                    w = src.Width;
                    h = src.Height;
                }
                else if (w <= 0)
                {
                    w = (int)Math.Round((double)src.Width * h / src.Height);
                }
                else if (h <= 0)
                {
                    h = (int)Math.Round((double)src.Height * w / src.Width);
                }

                // Math.Max keeps a side that rounded down to 0 at 1 pixel, since a Bitmap cannot
                // have a zero dimension.
                using (Bitmap thumb = new Bitmap(Math.Max(w, 1), Math.Max(h, 1)))
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Graphics g = Graphics.FromImage(thumb))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        // The white fill shows through any transparent areas of the source.
                        g.Clear(Color.White);
                        g.DrawImage(src, new Rectangle(0, 0, thumb.Width, thumb.Height), 0, 0, src.Width, src.Height, GraphicsUnit.Pixel);
                    }
                    ImageFormat format = src.RawFormat;
                    // GDI+ has no encoder for MemoryBmp or Icon, so saving in those formats would
                    // fail.
                    if (format.Guid == ImageFormat.MemoryBmp.Guid || format.Guid == ImageFormat.Icon.Guid)
                    {
                        format = ImageFormat.Png;
                    }
                    thumb.Save(ms, format);
                    return ms.ToArray();
                }
            }
        }
    }
}
