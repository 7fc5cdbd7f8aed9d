/*
 * Reports a rooted device when any one of a fixed list of su binary or Superuser.apk paths exists.
 */
using System.IO;
using System.Linq;

namespace Dordevel.Util
{
    public static class RootChecker
    {
        private static readonly string[] SuPaths =
        {
            "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su",
            "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su"
        };

        public static bool IsRootedDevice()
        {
            return SuPaths.Any(File.Exists);
        }
    }
}
