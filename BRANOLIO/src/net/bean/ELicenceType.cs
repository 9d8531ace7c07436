namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Values of MyAvailableLicence.licenceType.
    /// </summary>
    public class ELicenceType
    {
        /// <summary>
        /// 使用授权
        /// </summary>
        public const int Authorize = 1;
    }
}
