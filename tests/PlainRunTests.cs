/*
 * Runs a copy of the checker under mono with no other arguments, from its own folder and from the
 * folder above, then reads the INI beside the executable for the SHA256 of each DLL found.
 */
using System.Diagnostics;
using System.IO;
using BrasaTec;
using BrasaTec.Common.FileIO;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    [Collection("Registry")]
    public class PlainRunTests
    {
        [Fact]
        public void PlainRunChecksOwnFolderAndStartsOneChildPerInstall()
        {
            string root = TestHelpers.NewDir(), app = Path.Combine(root, "app");
            string exe = TestHelpers.CopyAssembly(Path.Combine(app, "BrasaTecDotNetCheck.exe"), typeof(Program));
            string a = TestHelpers.CopyAssembly(Path.Combine(app, "BrasaTec.A.dll"), typeof(PlainRunTests));
            string i686 = TestHelpers.CopyAssembly(Path.Combine(root, "i686-msoft-win32-ansi", "download", "bin", "BrasaTec.B.dll"), typeof(PlainRunTests));
            string x64 = TestHelpers.CopyAssembly(Path.Combine(root, "x64-msoft-win64-ansi", "download", "bin", "BrasaTec.B.dll"), typeof(FactAttribute));
            string ini = Path.Combine(app, "BrasaTecDotNetCheck.ini");

            // A DLL beside the executable is keyed by file name, one under a platform folder by
            // that folder, a bar and the file name; the two B.dll copies differ, so matching
            // hashes show each section read its own file.
            string[] sections = { "BrasaTec.A.dll", "i686-msoft-win32-ansi|BrasaTec.B.dll", "x64-msoft-win64-ansi|BrasaTec.B.dll" };
            string[] files = { a, i686, x64 };

            // Started in the folder that holds the .exe, and in another; the children have ended
            // when the run does.
            foreach (string workingDirectory in new[] { app, root })
            {
                // Deleting the INI first keeps the second run from passing on the first run's
                // values.
                File.Delete(ini);
                var start = new ProcessStartInfo("mono", exe) { WorkingDirectory = workingDirectory, UseShellExecute = false, RedirectStandardInput = true };
                using (var process = Process.Start(start)!)
                {
                    // Closing standard input gives the process end of input at once; the wait is
                    // capped at 60 seconds.
                    process.StandardInput.Close();
                    Assert.True(process.WaitForExit(60000));
                }
                for (int i = 0; i < sections.Length; i++)
                    Assert.Equal(TestHelpers.Sha256(files[i]), IniStatic.IniReadValue(sections[i], "SHA256", "", ini));
            }
        }
    }
}
