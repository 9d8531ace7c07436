/*
 * Holds a fault's code, string and detail as three text properties; LoginResult carries one in
 * myFault.
 */
namespace BRANOLIO.bean
{
    public class MyFault
    {
        public string faultCode
        {
            get;
            set;
        }

        public string faultString
        {
            get;
            set;
        }

        public string faultDetail
         {
             get;
             set;
         }
    }
}
