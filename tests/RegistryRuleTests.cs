/*
 * Checks how DotNetVersion turns NDP registry keys into its Has flags and how DotNetTls reads the
 * TLS switches, using the temporary registry TestHelpers points Mono at; the shared collection
 * keeps these tests from running in parallel with each other.
 */
using System;
using BrasaTec;
using BrasaTec.Common.DotNet;
using Microsoft.Win32;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    [Collection("Registry")]
    public class RegistryRuleTests
    {
        /// <summary>
        /// Reads, by reflection, the boolean property named "Has" plus the given suffix from the
        /// singleton, so each version can be checked by string.
        /// </summary>
        private static bool Has(string version) => (bool)typeof(DotNetVersion).GetProperty("Has" + version)!.GetValue(DotNetVersion.Instance)!;

        private static void SetRelease(int release)
        {
            using (var full = Registry.LocalMachine.CreateSubKey(TestHelpers.Ndp + "\\v4\\Full"))
                full.SetValue("Release", release, RegistryValueKind.DWord);
        }

        [Fact]
        public void ReleaseKeysMapToOneExactVersionAndEveryPlusBelowIt()
        {
            Registry.LocalMachine.DeleteSubKeyTree(TestHelpers.Ndp, false);
            // Enum names begin with "ReleaseKey", ten characters, so Substring(10) turns
            // ReleaseKey450 into "450".
            var keys = (DotNet45ReleaseKeys[])Enum.GetValues(typeof(DotNet45ReleaseKeys));
            foreach (var key in keys)
            {
                // A value one below a key's value must not count as that version.
                SetRelease((int)key - 1);
                Assert.False(Has(key.ToString().Substring(10)));
                SetRelease((int)key);
                // At the exact value only that version's own flag is true, and its Plus flag holds
                // for it and for every key of lower or equal value.
                foreach (var other in keys)
                {
                    Assert.Equal(other == key, Has(other.ToString().Substring(10)));
                    Assert.Equal(other <= key, Has(other.ToString().Substring(10) + "Plus"));
                }
            }

            // A value above every listed key still reports 481, both exactly and as Plus.
            SetRelease(533320);
            Assert.True(Has("481") && Has("481Plus"));

            // Below the 4.5 key nothing is claimed, not even 400Plus.
            SetRelease((int)DotNet45ReleaseKeys.ReleaseKey450 - 1);
            Assert.False(Has("450Plus") || Has("450") || Has("400Plus"));

            Registry.LocalMachine.DeleteSubKeyTree(TestHelpers.Ndp + "\\v4", false);
            // With the v4 key gone, the release key reads as -1.
            Assert.Equal(-1, DotNetVersion.Instance.Version45ReleaseKeyFromRegistry());
        }

        [Fact]
        public void OlderVersionsAreFoundByKeyNamePrefixAndChainUpward()
        {
            Registry.LocalMachine.DeleteSubKeyTree(TestHelpers.Ndp, false);
            // A v3.5 key alone gives 350 exactly and 300Plus and 200Plus, but not exactly 300 or
            // 200, and not 400Plus.
            Registry.LocalMachine.CreateSubKey(TestHelpers.Ndp + "\\v3.5")!.Close();
            Assert.True(Has("350") && Has("300Plus") && Has("200Plus"));
            Assert.False(Has("300") || Has("200") || Has("400Plus"));

            Registry.LocalMachine.DeleteSubKeyTree(TestHelpers.Ndp, false);
            // Full version key names count: v4.0.30319 and v2.0.50727 give 400 and 200 both
            // exactly and as Plus, yet 350Plus and 300Plus stay false even with 4.0 present.
            Registry.LocalMachine.CreateSubKey(TestHelpers.Ndp + "\\v4.0.30319")!.Close();
            Registry.LocalMachine.CreateSubKey(TestHelpers.Ndp + "\\v2.0.50727")!.Close();
            Assert.True(Has("400") && Has("400Plus") && Has("200") && Has("200Plus"));
            Assert.False(Has("350Plus") || Has("300Plus"));
        }

        [Fact]
        public void TlsSwitchesAreSetOnlyByAValueOtherThanZero()
        {
            const string framework = "SOFTWARE\\Microsoft\\.NETFramework\\v4.0.30319";
            const string client = "SYSTEM\\CurrentControlSet\\Control\\SecurityProviders\\SCHANNEL\\Protocols\\TLS 1.1\\Client";
            var tls = DotNetTls.Instance;
            // Clearing both trees means the first read finds no key and returns false.
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
            Registry.LocalMachine.DeleteSubKeyTree("SYSTEM", false);
            Assert.False(tls.RegistrySchUseStrongCrypto(false));

            // A value of 0 counts as not set and 1 as set; the WOW6432Node copy is read only when
            // asked for and holds the opposite values.
            using (var key = Registry.LocalMachine.CreateSubKey(framework))
            {
                key.SetValue("SchUseStrongCrypto", 0, RegistryValueKind.DWord);
                key.SetValue("SystemDefaultTlsVersions", 1, RegistryValueKind.DWord);
            }
            using (var key = Registry.LocalMachine.CreateSubKey(framework.Replace("SOFTWARE\\", "SOFTWARE\\WOW6432Node\\")))
                key.SetValue("SchUseStrongCrypto", 1, RegistryValueKind.DWord);
            using (var key = Registry.LocalMachine.CreateSubKey(client))
                key.SetValue("DisabledByDefault", 1, RegistryValueKind.DWord);

            Assert.False(tls.RegistrySchUseStrongCrypto(false));
            Assert.True(tls.RegistrySchUseStrongCrypto(true));
            Assert.True(tls.RegistrySystemDefaultTlsVersions(false));
            Assert.False(tls.RegistrySystemDefaultTlsVersions(true));
            // Enabled is absent under the TLS 1.1 client key and no TLS 1.2 key exists, so both
            // read as false.
            Assert.True(tls.RegistryKeyTlsClientDisabledByDefault("TLS 1.1"));
            Assert.False(tls.RegistryKeyTlsClientEnabled("TLS 1.1"));
            Assert.False(tls.RegistryKeyTlsClientDisabledByDefault("TLS 1.2"));
        }
    }
}
