using System.Diagnostics;
using System.IO;
using System.Threading;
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

            var start = new ProcessStartInfo("mono", "BrasaTecDotNetCheck.exe") { WorkingDirectory = app, UseShellExecute = false, RedirectStandardInput = true };
            using (var process = Process.Start(start)!)
            {
                process.StandardInput.Close();
                Assert.True(process.WaitForExit(60000));
            }
            string[] sections = { "BrasaTec.A.dll", "i686-msoft-win32-ansi|BrasaTec.B.dll", "x64-msoft-win64-ansi|BrasaTec.B.dll" };
            string[] files = { a, i686, x64 };
            for (int tries = 0; tries < 600 && IniStatic.IniIsEmptyValue(sections[1], "SHA256", ini) | IniStatic.IniIsEmptyValue(sections[2], "SHA256", ini); tries++)
                Thread.Sleep(100);

            for (int i = 0; i < sections.Length; i++)
                Assert.Equal(TestHelpers.Sha256(files[i]), IniStatic.IniReadValue(sections[i], "SHA256", "", ini));
        }
    }
}
