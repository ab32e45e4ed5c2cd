/*
 * Encodes a blank bitmap of the given size as JPEG in memory, passes it through
 * ImageUtil.MakeThumNail, and checks the thumbnail's pixel size and that it is still JPEG.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebSystemAndMasterDataTests
{
    /// <summary>
    /// The item picture's thumbnail sizes that ShowPictureController asks ImageUtil.MakeThumNail for.
    /// </summary>
    public class ShowPictureTests
    {
        /// <summary>
        /// A zero target side follows from the other side: 300x150 to width 108 gives height 54,
        /// and 150x300 to height 110 gives width 55. For 1000x500 boxed in 500x400, the ratio keeps
        /// it at 500x250.
        /// </summary>
        [Theory]
        [InlineData(300, 150, 108, 0, ImageTrimMode.MaintainImageAspectRatio, 108, 54)]
        [InlineData(150, 300, 0, 110, ImageTrimMode.Custom, 55, 110)]
        [InlineData(1000, 500, 500, 400, ImageTrimMode.MaintainImageAspectRatio, 500, 250)]
        public void MakeThumNail_ScalesBySideAndMode(int w, int h, int tw, int th, ImageTrimMode mode, int ew, int eh)
        {
            byte[] src;
            using (Bitmap bmp = new Bitmap(w, h))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Jpeg);
                src = ms.ToArray();
            }
            using (Image thumb = Image.FromStream(new MemoryStream(ImageUtil.MakeThumNail(src, tw, th, mode))))
            {
                Assert.Equal(new Size(ew, eh), thumb.Size);
                // Formats are compared by Guid, because a decoded image's RawFormat need not be
                // the same ImageFormat instance.
                Assert.Equal(ImageFormat.Jpeg.Guid, thumb.RawFormat.Guid);
            }
        }
    }
}
