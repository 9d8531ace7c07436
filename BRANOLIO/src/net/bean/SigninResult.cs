namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Answer to SoftUserRest.Signin; no caller reads it yet.
    /// </summary>
    public class SigninResult
    {
    }
}
