namespace BRANOLIO.net.bean
{
    /// <summary>
    /// One licence: licenceType 1 is a use licence, 2 an upgrade licence; endDate is in milliseconds.
    /// </summary>
    public class MyAvailableLicence
    {
        public int licenceType { get; set; }

        public string endDate { get; set; }

        public string timeUnit { get; set; }

        public int licenceLength { get; set; }

        public string allotSource { get; set; }
    }
}
