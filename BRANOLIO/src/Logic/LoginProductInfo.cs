namespace BRANOLIO.Logic
{
    /// <summary>
    /// 本地产品信息，由 CheckCert4Trans.InitLocalProductInfo 设置
    /// </summary>
    public class LoginProductInfo
    {
        public int _iProductId = 0;
        public string _productVersion = "";
    }
}
