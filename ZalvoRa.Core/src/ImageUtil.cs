/*
 * Turns a Bitmap into the bytes of a PNG image by saving it into a memory stream and copying that
 * stream out.
 */
namespace ZalvoRa.Core
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    /// <summary>
    /// 图片工具类
    /// </summary>
    public partial class ImageUtil
    {
        protected ImageUtil()
        {
        }

        /// <summary>
        /// 图片转为 PNG 字节
        /// </summary>
        public static byte[] BitmapToBytes(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                // ToArray copies the whole buffer whatever the stream position is, so no rewind is
                // needed after Save.
                return ms.ToArray();
            }
        }
    }
}
