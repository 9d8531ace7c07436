using BRANOLIO.bean;

namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Answer to a trial application: the account and initial password, or myFault.
    /// </summary>
    public class Result4Apply2TestUse
    {
        public bool success { get; set; }

        public string mobile { get; set; }

        public string pw { get; set; }

        public string msg { get; set; }

        public MyFault myFault { get; set; }
    }
}
