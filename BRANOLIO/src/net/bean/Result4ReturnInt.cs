namespace BRANOLIO.net.bean
{
    /// <summary>
    /// Wrapper for a server reply that carries a single number.
    /// </summary>
    public class Result4ReturnInt
    {
        public int myInt { get; set; }
    }
}
