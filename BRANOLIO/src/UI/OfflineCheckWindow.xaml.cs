/*
 * Completes offline activation: the code passed in is drawn as a QR code for a phone to scan, and
 * the code the phone returns is typed in and checked by CheckCert4Trans.CheckOfflineCode. A check
 * runs from the button or from Enter in the code box, and a match sets DialogResult to true and
 * closes the window.
 */
using BRANOLIO.Logic;
using System;
using System.Windows;
using System.Windows.Input;
using ThoughtWorks.QRCode.Codec;
using BRANOLIO.common.util;
using System.Management;

namespace BRANOLIO.UI
{
    /// <summary>
    /// OfflineCheckWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OfflineCheckWindow : Window
    {
        /// <summary>
        /// Text encoded into the QR image; replaced by a fixed fallback in Window_Loaded when
        /// empty.
        /// </summary>
        private string _encryptCode = "";

        // 本地方法，释放图片资源，防止内存溢出  
        [System.Runtime.InteropServices.DllImport("gdi32.dll",SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public OfflineCheckWindow(string encryptCode)
        {
            InitializeComponent();

            _encryptCode = encryptCode;
        }

        private void Check_Click(object sender, RoutedEventArgs e)
        {
            doCheck();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter triggers the check only while the code box has focus.
            if (e.Key == Key.Return && CheckCodeBox.IsFocused)
            {
                doCheck();
            }
        }

        private void doCheck()
        {
            //根据激活信息判断是否激活
            if (string.IsNullOrEmpty(CheckCodeBox.Text))
            {
                MessageBox.Show("请输入手机端收到的验证码！", "提示");
                return;
            }

            // An empty box is rejected above, so this call always gets some text; on a mismatch
            // the window stays open for another try.
            bool isHave = CheckCert4Trans.Instance().CheckOfflineCode(CheckCodeBox.Text);
            if (isHave)
            {
                MessageBox.Show("验证成功，您可以正常使用软件了！", "软件授权");
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show("验证失败，请确认输入了正确的验证码！", "软件授权");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_encryptCode == "")
            {
                _encryptCode = "www.vendor.example";
            }

            // Scale 4 gives 4 pixels per module; a null bitmap from a failed encode leaves the
            // image empty.
            System.Drawing.Bitmap bitmap = Create_ImgCode(_encryptCode, 4);
            if (bitmap != null)
            {
                System.Windows.Media.ImageSource img = ChangeBitmapToImageSource(bitmap);
                if (bitmap != null)
                {
                    ewmImage.Source = img;
                }
            }
        }

        /// <summary>  
        /// 创建二维码图片  
        /// </summary>  
        /// <param name="codeNumber">二维码内容</param>
        public System.Drawing.Bitmap Create_ImgCode(string codeNumber, int size)
        {
            try
            {
                // Byte mode, fixed version 14 (73 by 73 modules) and level M error correction; any
                // exception from Encode returns null instead of propagating.
                QRCodeEncoder encoder = new QRCodeEncoder();
                encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                encoder.QRCodeScale = size;
                encoder.QRCodeVersion = 14;
                encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                System.Drawing.Bitmap bt = encoder.Encode(codeNumber);
                return bt;
            }
            catch (Exception)
            {
                return null;
            }
        }

        //Bitmap类型转化为ImageSource
        private System.Windows.Media.ImageSource ChangeBitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap allocates a GDI bitmap that the caller owns, so it is released with
            // DeleteObject after WPF has built its BitmapSource from it.
            IntPtr hBitmap = bitmap.GetHbitmap();

            System.Windows.Media.ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hBitmap);
            return wpfBitmap;
        }
    }
}
