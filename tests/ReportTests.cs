/*
 * Calls Program.Main in batch mode with an --ini path and reads back what it wrote: the update
 * year, framework flags from a planted release key, the TLS findings, and one section for each
 * --check file that exists.
 */
using System;
using System.IO;
using BrasaTec;
using BrasaTec.Common.FileIO;
using Microsoft.Win32;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    [Collection("Registry")]
    public class ReportTests
    {
        [Fact]
        public void BatchRunWritesTimeFrameworksAndTls()
        {
            string ini = Path.Combine(TestHelpers.NewDir(), "r.ini");
            using (var full = Registry.LocalMachine.CreateSubKey(TestHelpers.Ndp + "\\v4\\Full"))
                full.SetValue("Release", 528040, RegistryValueKind.DWord);

            // Quotes around the --ini path are accepted, and a batch run returns 0.
            Assert.Equal(0, Program.Main(new[] { "--batch", "--ini=\"" + ini + "\"" }));

            Assert.Equal(DateTime.Now.Year, IniStatic.IniReadValue("Updated", "year", 0, ini));
            // Release 528040 reports 480 as true and 481plus as false, and the raw key value is
            // stored too.
            Assert.True(IniStatic.IniReadValue("OS", "480", false, ini));
            Assert.False(IniStatic.IniReadValue("OS", "481plus", true, ini));
            Assert.Equal(528040, IniStatic.IniReadValue("OS", "45releasekey", 0, ini));
            Assert.True(IniStatic.IniReadValue("TLS", "SecurityProtocolTypeHasTls12", false, ini));
        }

        [Fact]
        public void CheckWritesOneSectionPerExistingAssembly()
        {
            string dir = TestHelpers.NewDir(), ini = Path.Combine(dir, "r.ini");
            string dll = TestHelpers.CopyAssembly(Path.Combine(dir, "BrasaTec.A.dll"), typeof(ReportTests));
            string x64 = TestHelpers.CopyAssembly(Path.Combine(dir, "x64-msoft-win64-ansi", "download", "bin", "BrasaTec.B.dll"), typeof(Program));

            // The --check paths come quoted, missing and with backslashes; the missing file gets
            // no section, and the x64 file still gets its platform prefix.
            Program.Main(new[] { "--batch", "--ini=" + ini, "--check=\"" + dll + "\"", "--check=" + Path.Combine(dir, "BrasaTec.None.dll"), "--check=" + x64.Replace('/', '\\') });

            Assert.Equal(new[] { "Updated", "OS", "TLS", "BrasaTec.A.dll", "x64-msoft-win64-ansi|BrasaTec.B.dll" }, IniStatic.IniGetSections(ini));
            Assert.Equal("1.0.0.0", IniStatic.IniReadValue("BrasaTec.A.dll", "AssemblyVersion", "", ini));
            Assert.Equal(".NET Framework 4.8", IniStatic.IniReadValue("BrasaTec.A.dll", "TargetFramework", "", ini));
            Assert.Equal(TestHelpers.Sha256(dll), IniStatic.IniReadValue("BrasaTec.A.dll", "SHA256", "", ini));
            Assert.Equal(TestHelpers.Sha256(x64), IniStatic.IniReadValue("x64-msoft-win64-ansi|BrasaTec.B.dll", "SHA256", "", ini));
        }
    }
}
