using System;
using System.IO;

namespace BRANOLIO.Logic
{
    /// <summary>
    /// The remembered account, in a file of the user's, so that the next CheckCert signs in by
    /// itself. Its lines: account, userId, password MD5 (kept only when remembered), remember (1/0).
    /// </summary>
    public class LoginTool
    {
        /// <summary>
        /// Per-user application data folder; the directory is created on the first write.
        /// </summary>
        private static string _accountFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HongWaSoft", "account.txt");

        public static void GetAccountInfoFromFile(out string account, out string passwordMd5, out bool bRemember)
        {
            account = "";
            passwordMd5 = "";
            bRemember = false;
            if (!File.Exists(_accountFilePath))
            {
                return;
            }
            string[] lines = File.ReadAllLines(_accountFilePath);
            // A file with fewer than four lines counts as no record and leaves the empty defaults.
            if (lines.Length < 4)
            {
                return;
            }
            account = lines[0];
            passwordMd5 = lines[2];
            bRemember = lines[3] == "1";
        }

        public static void RecordAccountInfo(string account, string userId, string passwordMd5, bool bRemember)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_accountFilePath));
            // Overwrites the whole file; with bRemember false the password line is written empty.
            File.WriteAllLines(_accountFilePath, new string[] { account, userId, bRemember ? passwordMd5 : "", bRemember ? "1" : "0" });
        }

        //退出登录后，不再自动登录：只清除密码，保留账号
        public static void ClearAccountInfoPassword()
        {
            if (!File.Exists(_accountFilePath))
            {
                return;
            }
            string[] lines = File.ReadAllLines(_accountFilePath);
            if (lines.Length < 4)
            {
                return;
            }
            lines[2] = "";
            File.WriteAllLines(_accountFilePath, lines);
        }
    }
}
