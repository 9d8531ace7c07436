namespace BRANOLIO.net.bean
{
    /// <summary>
    /// A trial application of a user who has not registered.
    /// </summary>
    public class UserInfo4Apply2TestUse
    {
        public string realName { get; set; }

        public string mobile { get; set; }

        public string enterprise { get; set; }

        public string authCode { get; set; }

        public int productId { get; set; }

        public string computerName { get; set; }

        public string hardwareCode { get; set; }
    }
}
