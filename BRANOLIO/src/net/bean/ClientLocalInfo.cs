namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Body of SoftUserRest.Signin; no caller sets it yet.
    /// </summary>
    public class ClientLocalInfo
    {
    }
}
