namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Wrapper for a server reply that carries a single flag.
    /// </summary>
    public class Result4ReturnBool
    {
        public bool success { get; set; }
    }
}
