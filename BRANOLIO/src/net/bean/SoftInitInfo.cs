using System.Collections.Generic;

namespace BRANOLIO.net.bean
{
    /// <summary>
    /// The licence server's answer to /client/ct/init: the licences of the signed-in user.
    /// </summary>
    public class SoftInitInfo
    {
        public string maxVersionCanUse { get; set; }

        public List<MyAvailableLicence> myAvailableLicences { get; set; }

        public Status4ApplyTestUse status4ApplyTestUse { get; set; }
    }
}
