using BRANOLIO.net.bean;
using BRANOLIO.net.rest;

namespace BRANOLIO.Logic
{
    /// <summary>
    /// 用户登录状态与在线可用证书
    /// </summary>
    public class UserCertInfo
    {
        private EStatus _status = EStatus.eUnLogin;
        public string _userId = "";
        public SoftInitInfo _onlineCanUseCertInfo = null;

        public EStatus LoginStatus()
        {
            return _status;
        }

        /// <summary>
        /// Leaves _onlineCanUseCertInfo untouched; callers set it separately.
        /// </summary>
        public void Login(EStatus status, string userId)
        {
            _status = status;
            _userId = userId;
        }

        //登出：清空用户信息和服务器会话
        public void Logout()
        {
            _status = EStatus.eUnLogin;
            _userId = "";
            _onlineCanUseCertInfo = null;
            SoftUserRest.Logout();
        }

        //断网时，在线登录转为离线登录
        public void SwitchOnline2Offline()
        {
            // Keeps _userId and the cached certificate info, unlike Logout.
            _status = EStatus.eOfflineLogin;
        }
    }
}
