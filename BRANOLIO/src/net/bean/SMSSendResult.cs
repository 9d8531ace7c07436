namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Answer to a request for an SMS code.
    /// </summary>
    public class SMSSendResult
    {
        public bool success { get; set; }

        public string msg { get; set; }
    }
}
