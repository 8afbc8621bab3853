/*
 * Copies a file to the first free numbered backup name beside it, and retries the copy before
 * reporting failure.
 */
using System.IO;
using System.Threading;

namespace BrasaTec.Common.Extension
{
    public static class IoUtilExtensions
    {
        public static bool CreateBackup(this string path)
        {
            var fullName = Path.GetFullPath(path);
            var newName = fullName;
            // Tries bak1 to bak98, so report.txt becomes report.bak1 when that is free; if all
            // exist, newName stays bak98 and every copy throws.
            for (var i = 1; i < 99; i++)
            {
                newName = Path.ChangeExtension(fullName, $"bak{i}");
                if (!CheckExistsFile(newName))
                    break;
            }

            // Makes five attempts, 100 ms apart; any exception counts as a failed try.
            for (var i = 0; i < 5; i++)
            {
                try
                {
                    File.Copy(fullName, newName);
                    return true;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }

            return false;
        }

        public static bool CheckExistsFile(this string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            try { return File.Exists(path); } catch { }
            return false;
        }

    }
}
