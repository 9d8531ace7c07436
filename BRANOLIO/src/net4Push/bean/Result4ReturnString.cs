/*
 * Wraps a single string from the server; PatchRest returns its str as a download address.
 */
namespace BRANOLIO.net4Push.bean
{
    public class Result4ReturnString
    {
        /// <summary>
        /// 返回
        /// </summary>
        public string str { get; set; }

        private static string serverDomainName = HWCommonTool.PathTool.HWPathUtility.GetServerDomainAddress();
    }
}
