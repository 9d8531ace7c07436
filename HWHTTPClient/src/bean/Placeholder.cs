namespace HWHTTPClient.bean
{
    /// <summary>
    /// Fills the slot {name} of a resource, in its path or its query, with value (URL-escaped).
    /// </summary>
    public class Placeholder
    {
        public string name { get; set; }

        public string value { get; set; }
    }
}
