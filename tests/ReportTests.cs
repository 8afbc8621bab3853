using System;
using System.IO;
using BrasaTec;
using BrasaTec.Common.FileIO;
using Microsoft.Win32;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    public class ReportTests
    {
        [Fact]
        public void BatchRunWritesTimeFrameworksAndTls()
        {
            TestRegistry.Use();
            string ini = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            using (var full = Registry.LocalMachine.CreateSubKey(TestRegistry.Ndp + "\\v4\\Full"))
                full.SetValue("Release", 528040, RegistryValueKind.DWord);

            Assert.Equal(0, Program.Main(new[] { "--batch", "--ini=\"" + ini + "\"" }));

            Assert.Equal(DateTime.Now.Year, IniStatic.IniReadValue("Updated", "year", 0, ini));
            Assert.True(IniStatic.IniReadValue("OS", "480", false, ini));
            Assert.False(IniStatic.IniReadValue("OS", "481plus", true, ini));
            Assert.Equal(528040, IniStatic.IniReadValue("OS", "45releasekey", 0, ini));
            Assert.True(IniStatic.IniReadValue("TLS", "SecurityProtocolTypeHasTls12", false, ini));
        }
    }
}
