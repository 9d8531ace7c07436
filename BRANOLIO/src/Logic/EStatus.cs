namespace BRANOLIO.Logic
{
    /// <summary>
    /// 登录状态
    /// </summary>
    public enum EStatus
    {
        /// <summary>
        /// Zero, so default(EStatus) reads as signed out.
        /// </summary>
        eUnLogin = 0, //未登录
        eOnlineLogin, //在线登录
        eOfflineLogin, //离线登录
    }
}
