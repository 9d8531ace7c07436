/*
 * Wraps a single string value in the settable str property.
 */
namespace HWClientInstall.api.bean
{
    class Result4ReturnString
    {
        public string str { get; set; }
    }
}
