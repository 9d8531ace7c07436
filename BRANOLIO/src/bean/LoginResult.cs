/*
 * Holds a login reply: success flag, user id, public key, login time, client sign key, and a
 * MyFault.
 */
namespace BRANOLIO.bean
{
    public class LoginResult
    {
        public bool success { get; set; }

        public string userId {get;set;}

        public string publicKey {get;set;}

        public string loginTime { get; set; }

        public string signKey4Client { get; set; }

        public MyFault myFault { get; set; }
    }
}
