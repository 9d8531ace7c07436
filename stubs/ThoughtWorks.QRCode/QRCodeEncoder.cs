// Stand-in of ThoughtWorks.QRCode (no registry serves it here): only the members that
// OfflineCheckWindow sets; the encoding itself is handed on to the served QRCoder package.
using QRCoder;
using System;
using System.Drawing;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE
        {
            BYTE
        }

        public enum ERROR_CORRECTION
        {
            M
        }

        /// <summary>
        /// QRCoder picks the mode from the text; a URL is encoded as bytes.
        /// </summary>
        public ENCODE_MODE QRCodeEncodeMode { get; set; }

        public int QRCodeScale { get; set; }

        public int QRCodeVersion { get; set; }

        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; }

        public Bitmap Encode(string content)
        {
            QRCodeGenerator.ECCLevel eccLevel = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, eccLevel, false, false, QRCodeGenerator.EciMode.Default, QRCodeVersion))
            {
                return new QRCoder.QRCode(data).GetGraphic(QRCodeScale);
            }
        }
    }
}
