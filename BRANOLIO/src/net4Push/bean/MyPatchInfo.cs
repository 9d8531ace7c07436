namespace BRANOLIO.net4Push.bean
{
    /// <summary>
    /// One patch entry as deserialized from the patch list JSON; property names stay lowercase so
    /// they line up with the server's field names.
    /// </summary>
    public class MyPatchInfo
    {
        /// <summary>
        /// 补丁版本号
        /// </summary>
        public int patchVersion { get; set; }

        /// <summary>
        /// HASH
        /// </summary>
        public string hash { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public int fileSize { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string filename { get; set; }

        /// <summary>
        /// 兑换CODE
        /// </summary>
        public string key { get; set; }
    }
}
