/*
 * Drives IniFile and IniStatic against fresh files in temporary folders: typed reads and writes
 * with fallback defaults, the default-marker rules, minimum and default updates, and section
 * listing, clearing and blank-line spacing that keeps the file's encoding.
 */
using System.IO;
using System.Linq;
using System.Text;
using BrasaTec.Common.FileIO;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    public class IniTests
    {
        [Fact]
        public void IniFileWritesReadsAndDeletesTypedValues()
        {
            var ini = new IniFile(Path.Combine(TestHelpers.NewDir(), "v.ini"));
            // String, bool and int values go through the generic writer and are read back by
            // passing a fallback of the same type.
            ini.IniWriteValue("S", "name", "a b");
            ini.IniWriteValue("S", "flag", true);
            ini.IniWriteValue("S", "count", 42);
            ini.IniWriteValue("S", "mode", "<default>");

            Assert.Equal("a b", ini.IniReadValue("S", "name", "x"));
            Assert.True(ini.IniReadValue("S", "flag", false));
            Assert.Equal(42, ini.IniReadValue("S", "count", 0));
            // "a b" does not convert to an int, so the read falls back to the given 7 instead of
            // throwing.
            Assert.Equal(7, ini.IniReadValue("S", "name", 7));
            Assert.True(ini.IniIsDefaultValue("S", "mode"));
            Assert.False(ini.IniIsDefaultValue("S", "name") || ini.IniIsEmptyValue("S", "name"));

            ini.IniDeleteValue("S", "count");
            // After the delete the key counts as empty, and empty also satisfies the
            // default-or-empty check.
            Assert.Equal(-1, ini.IniReadValue("S", "count", -1));
            Assert.True(ini.IniIsEmptyValue("S", "count") && ini.IniIsDefaultOrEmptyValue("S", "count"));
        }

        [Fact]
        public void DefaultMarkersNullValuesAndMinimums()
        {
            string ini = Path.Combine(TestHelpers.NewDir(), "d.ini");
            IniStatic.IniWriteValue("S", "k", "v", ini);
            // Writing null removes the key, so the later read returns the fallback "gone".
            IniStatic.IniWriteValue<string?>("S", "k", null, ini);
            Assert.Equal("gone", IniStatic.IniReadValue("S", "k", "gone", ini));

            // "<default>" and "DEFAULT" both count as the default marker while "<Default>" does
            // not, so the match is not a plain case-insensitive compare.
            foreach (var (value, isDefault) in new[] { ("<default>", true), ("DEFAULT", true), ("<Default>", false) })
            {
                IniStatic.IniWriteValue("S", "d", value, ini);
                Assert.Equal(isDefault, IniStatic.IniIsDefaultValue("S", "d", ini));
            }

            IniStatic.IniWriteValue("M", "low", "100", ini);
            IniStatic.IniWriteValue("M", "high", "900", ini);
            // Against minimum 512, "100" is raised, "900" is kept and the missing key gets 512,
            // the same results GetMemoryMinimum gives for "100", "900" and an empty value.
            foreach (string key in new[] { "low", "high", "missing" })
                IniStatic.IniUpdateMinimumValue("M", key, "512", ini);
            Assert.Equal("512", IniStatic.IniReadValue("M", "low", "", ini));
            Assert.Equal("900", IniStatic.IniReadValue("M", "high", "", ini));
            Assert.Equal("512", IniStatic.IniReadValue("M", "missing", "", ini));

            // A default update only fills keys that have no value: "900" and the literal
            // "<Default>" stay, and only the new key gets "2".
            IniStatic.IniUpdateDefaultValue("M", "high", "1", ini);
            IniStatic.IniUpdateDefaultValue("S", "d", "1", ini);
            IniStatic.IniUpdateDefaultValue("S", "new", "2", ini);
            Assert.Equal("900", IniStatic.IniReadValue("M", "high", "", ini));
            Assert.Equal("<Default>", IniStatic.IniReadValue("S", "d", "", ini));
            Assert.Equal("2", IniStatic.IniReadValue("S", "new", "", ini));
        }

        [Fact]
        public void SectionsAreListedReadClearedAndSpaced()
        {
            string ini = Path.Combine(TestHelpers.NewDir(), "l.ini");
            File.WriteAllText(ini, "[A]\r\nx=1\r\n; note\r\ny=2\r\n[B]\r\nz=3\r\n");

            // Sections come back in file order, and looking up "b" finds "[B]", returning its
            // header and its lines.
            Assert.Equal(new[] { "A", "B" }, IniStatic.IniGetSections(ini));
            Assert.Equal("[B]\r\nz=3\r\n", IniStatic.IniGetSection("b", ini));

            // Clearing section A drops its key lines but keeps the header and the comment line.
            IniStatic.IniDeleteSectionContents("A", ini);
            Assert.Equal("[A]\r\n; note\r\n[B]\r\nz=3\r\n", File.ReadAllText(ini));

            // Spacing puts a blank line before each header after the first, and the earlier text
            // is saved under the same name with extension bak1.
            Assert.True(IniStatic.UpdateIniSpacing(ini));
            Assert.Equal("[A]\r\n; note\r\n\r\n[B]\r\nz=3\r\n", File.ReadAllText(ini));
            Assert.Equal("[A]\r\n; note\r\n[B]\r\nz=3\r\n", File.ReadAllText(Path.ChangeExtension(ini, "bak1")));

            // The rewrite keeps UTF-16 with its byte order mark and the non-ASCII character
            // intact.
            File.WriteAllText(ini, "[A]\r\nk=\u00e9\r\n[B]\r\n", Encoding.Unicode);
            Assert.True(IniStatic.UpdateIniSpacing(ini));
            Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("[A]\r\nk=\u00e9\r\n\r\n[B]\r\n")), File.ReadAllBytes(ini));
        }
    }
}
