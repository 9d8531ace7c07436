/*
 * Pairs a link name with its target; CommonRest receives these keyed by string.
 */
namespace BRANOLIO.bean
{
    public class URLLinkInfo
    {
        public string linkName { get; set; }

        public string linkTo { get; set; }
    }
}
