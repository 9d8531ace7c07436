/*
 * Holds the login request fields: product id, account, password, computer name, hardware codes,
 * client version and user id.
 */
namespace BRANOLIO.bean
{
    public class ClientUserInfo
    {
        public int? productId { get; set; }

        public string account { get; set; }

        public string password { get; set; }

        public string computerName { get; set; }

        public string hardwareCodes { get; set; }
        
        public string clientVersion { get; set; }

        public string userId { get; set; }
    }
}
