namespace BRANOLIO.net.bean
{
    /// <summary>
    /// The signed-in user's details.
    /// </summary>
    public class User
    {
        /// <summary>
        /// A string, like UserCertInfo._userId and the userId line LoginTool records.
        /// </summary>
        public string userId { get; set; }

        public string mobile { get; set; }

        public string realName { get; set; }

        public string enterprise { get; set; }

        public string department { get; set; }

        public string QQ { get; set; }
    }
}
