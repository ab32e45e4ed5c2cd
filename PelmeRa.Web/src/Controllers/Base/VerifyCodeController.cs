/*
 * Produces an image check code: GetVerifyCode picks four characters, saves their lower-cased form
 * in _SysSetting.VerifyCodeStr, draws them with three noise lines onto an 80 by 26 PNG and returns
 * the image bytes. GetImageString wraps those bytes as Base64 for a POST caller. Each call assigns
 * a new stored code.
 */
using PelmeRa.Web.App_Start;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Base
{
    public class VerifyCodeController : ApiController
    {
        [HttpPost]
        public object GetImageString()
        {
            return new { Obj = Convert.ToBase64String(GetVerifyCode()) };
        }
        /// <summary>
        /// 生成验证码
        /// </summary>
        public byte[] GetVerifyCode()
        {
            // 页面生成的尺寸有点小 修改为自己习惯的大小  

            int iWidth = 80;
            int iHeight = 26;
            int iCodeNum = 16;
            string VNum = string.Empty;
            //颜色列表  
            Color[] colors = new Color[] { Color.Black, Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Brown, Color.Brown, Color.DarkBlue };
            //字体列表  
            string[] fonts = new[] { "Times New Roman" };
            //验证码的字符集  
            char[] character = new char[] {'1','2','3','4','5','6','7','8','9',
      'a','b','d','e','f','h','k','m','n','r','x','y',
     'A','B','C','D','E','F','G','H','J','K','L','M','N','P','R','S','T','W','X','Y' };
            Random rnd = new Random();
            RandomNumberGenerator secureRnd = RandomNumberGenerator.Create();
            //生成验证码字符串
            for (int i = 0; i < 4; i++)
            {
                // Characters come from the cryptographic generator. The plain Random only chooses
                // line positions, colors and fonts.
                VNum += character[NextSecure(secureRnd, character.Length)].ToString();
            }
            // The image keeps each character's original case, while the stored copy is
            // lower-cased.
            _SysSetting.VerifyCodeStr = VNum.ToLower();

            Bitmap bitmap = new Bitmap(iWidth, iHeight);
            Graphics g = Graphics.FromImage(bitmap);
            g.Clear(Color.White);
            //画干扰线   
            for (int i = 0; i < 3; i++)
            {
                int x1 = rnd.Next(iWidth);
                int y1 = rnd.Next(iHeight);
                int x2 = rnd.Next(iWidth);
                int y2 = rnd.Next(iHeight);
                Color clr = colors[rnd.Next(colors.Length)];
                g.DrawLine(new Pen(clr), x1, y1, x2, y2);
            }
            //画验证码字符串   

            for (int i = 0; i < VNum.Length; i++)
            {
                Font f = new Font(fonts[rnd.Next(fonts.Length)], iCodeNum);
                Color clr = colors[rnd.Next(colors.Length)];
                // Each character starts 18 pixels to the right of the previous one, at x = 0, 18,
                // 36 and 54, all at the top edge.
                g.DrawString(VNum[i].ToString(), f, new SolidBrush(clr), i * 18, 0);
            }
            //  把生成的图片发到客户端  
            MemoryStream ms = new MemoryStream();
            try
            {
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                // Runs after the PNG bytes are taken and frees the drawing surface and the bitmap
                // whether saving succeeded or not.
                g.Dispose();
                bitmap.Dispose();
            }
        }

        /// <summary>
        /// Reads four random bytes as an unsigned integer and takes the remainder by max, giving an
        /// index from 0 to max minus 1. With the 41-character set, a raw value of 100 gives index
        /// 18.
        /// </summary>
        private static int NextSecure(RandomNumberGenerator rng, int max)
        {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }
    }

    public class CodeInfo
    {
        public string CodeStr { get; set; }
    }
}
