// Replacement for ThoughtWorks.QRCode's QRCodeEncoder, which is not served: the members the
// back-office's login and operator pages call (QRCodeVersion, Encode), drawing the code with
// ZXing.Net's QR writer.
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using ZXing;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        /// <summary>QR version 1..40; 0 lets the encoder pick the smallest that holds the text.</summary>
        public int QRCodeVersion { get; set; }

        /// <summary>Width in pixels of one module.</summary>
        public int QRCodeScale { get; set; }

        public QRCodeEncoder()
        {
            QRCodeScale = 4;
        }

        public Bitmap Encode(string content, Encoding encoding)
        {
            QrCodeEncodingOptions options = new QrCodeEncodingOptions
            {
                CharacterSet = encoding.WebName,
                ErrorCorrection = ErrorCorrectionLevel.M,
                Margin = 1
            };
            if (QRCodeVersion > 0)
            {
                options.Hints[EncodeHintType.QR_VERSION] = QRCodeVersion;
            }
            // Size follows the module count, as the original encoder's images do.
            ZXing.QrCode.Internal.QRCode code = ZXing.QrCode.Internal.Encoder.encode(content, ErrorCorrectionLevel.M, new Dictionary<EncodeHintType, object>(options.Hints));
            int side = (code.Version.DimensionForVersion + 2 * options.Margin) * QRCodeScale;
            options.Width = side;
            options.Height = side;
            BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = options };
            return writer.Write(content);
        }
    }
}
