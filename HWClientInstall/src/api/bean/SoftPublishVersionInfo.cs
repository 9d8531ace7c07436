/*
 * Carries one published version's title, content, version, file size, key and hash, plus its
 * supported Revit range and Windows platform; unlike in NewVersionInfo, the Revit bounds here are
 * strings.
 */
using System;

namespace HWClientInstall.api.bean
{
    class SoftPublishVersionInfo
    {
        public String title { get; set; }
        public String content { get; set; }
        public String version { get; set; }
        public long fileSize { get; set; }
        public String fileKey { get; set; }
        public String fileHash { get; set; }
        public String lowestRevitVersion2Support { get; set; }
        public String highestRevitVersion2Support { get; set; }
        public String winPlatform2Support { get; set; }
    }
}
