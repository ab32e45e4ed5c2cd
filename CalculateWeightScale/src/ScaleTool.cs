/*
 * Renders codes as images. A Code 128 barcode is drawn with BarcodeLib, with optional text below
 * it, and a QR code is drawn with ZXing at the requested pixel size.
 */
using System.Drawing;
using BarcodeLib;
using ZXing.QrCode;
using ZXing;

namespace CalculateWeightScale
{
    public  class ScaleTool
    {
        /// <summary>
        /// 一维码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="showText"></param>
        /// <returns></returns>
        public Image CreateBarcodeImage(string code, int width, int height, bool showText=true)
		{
			Barcode barcode = new Barcode();
			barcode.IncludeLabel = showText;
            barcode.RotateFlipType = RotateFlipType.RotateNoneFlipNone;   
            barcode.LabelPosition = LabelPositions.BOTTOMCENTER;
            // Draws black bars on white at the given width and height.
            return barcode.Encode(TYPE.CODE128,code , System.Drawing.Color.Black, System.Drawing.Color.White, width, height);
        }      

        /// <summary>
        /// 二维码
        /// </summary>
        public Bitmap CreateQRCodeImage(string code, int width, int height)
        {
            // DisableECI leaves the character-set marker out of the symbol, while the text is
            // still encoded as UTF-8.
            var options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = width,
                Height = height
            };
            var writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            return writer.Write(code);
        }

    }
}
