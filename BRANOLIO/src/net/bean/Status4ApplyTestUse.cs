using BRANOLIO.bean;

namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Whether this user may start a trial; myFault tells why not.
    /// </summary>
    public class Status4ApplyTestUse
    {
        public bool canApply2TestUse { get; set; }

        public MyFault myFault { get; set; }
    }
}
