namespace BRANOLIO.Logic
{
    /// <summary>
    /// 登录登出事件观察子: the product that calls this module implements it and registers it with
    /// CheckCert4Trans.RegisterObserver.
    /// </summary>
    public interface IUserLoginoutEventObserver
    {
        void DoWhenLogin();

        void DoWhenLogout();
    }
}
