/*
 * Reports which .NET Framework versions the local-machine registry records as installed. Versions
 * 2.0 to 4.0 are found by matching subkey names under the NDP key. Version 4.5 and later are found
 * by reading the Release value under v4\Full and mapping it to a three-digit version number
 * through a descending threshold table. One shared instance is built by the static constructor,
 * and every property reads the registry again on each access. Failures return false or -1 and
 * leave the error text in LastException.
 */
using BrasaTec.Common.DotNet;
using Microsoft.Win32;
using System;

namespace BrasaTec
{
    ///<summary>
    /// Check HKLM .NET key values to see what versions are installed.
    ///</summary>
    public class DotNetVersion
    {
        /// <summary>
        /// Assigned in the static constructor, which runs before the type is first used, so
        /// Instance never returns null.
        /// </summary>
        internal static readonly DotNetVersion _instance;

        static DotNetVersion()
        {
            _instance = new DotNetVersion();
        }

        /// <summary>
        /// Holds the message and stack trace of the most recent caught exception. A later success
        /// does not clear it, and each new failure overwrites it.
        /// </summary>
        public string LastException { get; internal set; } = "";

        /// <summary>
        /// Internal, so code outside the assembly can only reach the one instance exposed by
        /// Instance.
        /// </summary>
        internal DotNetVersion()
        {}

        public static DotNetVersion Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Opens the NDP key read-only and returns true at the first subkey name that starts with
        /// "v" and also starts with targetVersion, ignoring case. Because this is prefix matching,
        /// "v2.0.50727" satisfies "v2.0", while a subkey named just "v4" does not satisfy "v4.0". A
        /// missing key returns false; an exception also returns false and sets LastException.
        /// </summary>
        internal bool HasVersion2To4FromRegistry(string targetVersion)
        {
            /// https://learn.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
            try
            {
                using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\", false))
                {
                    if (ndpKey != null) {
                        string[] subKeys = ndpKey.GetSubKeyNames();
                        foreach (string versionKeyName in subKeys)
                        {
                            if (versionKeyName.StartsWith("v"))
                            {
                                if (versionKeyName.StartsWith(targetVersion, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LastException = e.Message + "\r\n" + e.StackTrace;
            }
            return false;
        }

        /// <summary>
        /// Maps the Release value to a version number, then compares it. The comparison is exact
        /// when checkPlus is false and at-least when it is true. If the value maps to 472, Has470
        /// is false but Has470Plus is true. A missing Release value converts to 0, which maps to 0
        /// and fails every target.
        /// </summary>
        internal bool HasVersion45PlusFromRegistry(int targetVersion, bool checkPlus)
        {
            try
            {
                using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\", false))
                {
                    if (ndpKey != null) {

                        int release = Convert.ToInt32(ndpKey.GetValue("Release"));

                        if (checkPlus)
                        {
                            return (Check45PlusDotVersion(release) >= targetVersion);
                        }
                        else
                        {
                            return (Check45PlusDotVersion(release) == targetVersion);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LastException = e.Message + "\r\n" + e.StackTrace;
            }
            return false;
        }

        /// <summary>
        /// Tests thresholds from newest to oldest and returns the first one the key reaches, so the
        /// order must stay descending. In ascending order, every key at or above the 4.5 threshold
        /// would stop at 450. A key below every threshold gives 0.
        /// </summary>
        internal static int Check45PlusDotVersion(int releaseKey)
        {
            ///<summary>
            /// Checking the release key, see Get .NET Framework 4.5 from an installer for details:
            /// https://msdn.microsoft.com/en-us/library/hh925568%28v=vs.110%29.aspx
            ///</summary>
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey481) return 481; // .NET Framework 4.8.1
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey480) return 480; // .NET Framework 4.8
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey472) return 472; // .NET Framework 4.7.2
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey471) return 471; // .NET Framework 4.7.1
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey470) return 470; // .NET Framework 4.7
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey462) return 462; // .NET Framework 4.6.2
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey461) return 461; // .NET Framework 4.6.1
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey460) return 460; // .NET Framework 4.6
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey452) return 452; // .NET Framework 4.5.2
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey451) return 451; // .NET Framework 4.5.1
            if (releaseKey >= (int)DotNet45ReleaseKeys.ReleaseKey450) return 450; // .NET Framework 4.5
            return 0;
        }

        /// <summary>
        /// Returns the raw Release value. It returns -1 when the v4\Full key is missing or reading
        /// throws. It returns 0 when the key exists without a Release value, because
        /// Convert.ToInt32 turns null into 0.
        /// </summary>
        public int Version45ReleaseKeyFromRegistry()
        {
            try
            {
                using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\", false))
                {
                    if (ndpKey != null) {
                        return Convert.ToInt32(ndpKey.GetValue("Release"));
                    }
                }
            }
            catch (Exception e)
            {
                LastException = e.Message + "\r\n" + e.StackTrace;
            }
            return -1;
        }


        /// .NET 2.0, .NET 3.0 and .NET 3.5 are upgrades for Windows XP, and are partly built-in on Windows Vista and Windows 7+.
        public bool Has200     { get { return HasVersion2To4FromRegistry("v2.0"); }}
        /// <summary>
        /// Chains through the Plus properties. It is true when a v2.0, v3.0 or v3.5 subkey matches,
        /// since Has300Plus falls back to Has350Plus, which reads only Has350. Each step in the
        /// chain reads the registry again.
        /// </summary>
        public bool Has200Plus { get { if (Has200) return true; else return Has300Plus; }}

        public bool Has300 { get { return HasVersion2To4FromRegistry("v3.0"); }}
        public bool Has300Plus { get { if (Has300) return true; else return Has350Plus; }}

        public bool Has350 { get { return HasVersion2To4FromRegistry("v3.5"); }}
        public bool Has350Plus { get { return Has350; }}

        public bool Has400 { get { return HasVersion2To4FromRegistry("v4.0"); }}
        /// <summary>
        /// True when a v4.0 subkey matches, or otherwise when the Release value under v4\Full maps
        /// to 450 or more.
        /// </summary>
        public bool Has400Plus { get { if (Has400) return true; else return Has450Plus; }}

        /// 45 Family.

        public bool Has450 { get { return HasVersion45PlusFromRegistry(450, false); }}
        public bool Has451 { get { return HasVersion45PlusFromRegistry(451, false); }}
        public bool Has452 { get { return HasVersion45PlusFromRegistry(452, false); }}
        public bool Has460 { get { return HasVersion45PlusFromRegistry(460, false); }}
        public bool Has461 { get { return HasVersion45PlusFromRegistry(461, false); }}
        public bool Has462 { get { return HasVersion45PlusFromRegistry(462, false); }}
        public bool Has470 { get { return HasVersion45PlusFromRegistry(470, false); }}
        public bool Has471 { get { return HasVersion45PlusFromRegistry(471, false); }}
        public bool Has472 { get { return HasVersion45PlusFromRegistry(472, false); }}
        public bool Has480 { get { return HasVersion45PlusFromRegistry(480, false); }}
        public bool Has481 { get { return HasVersion45PlusFromRegistry(481, false); }}

        /// <summary>
        /// The Plus forms compare with &gt;=. For a Release value that maps to 472, Has450Plus
        /// through Has472Plus are true, while Has480Plus and Has481Plus are false. The exact forms
        /// above are true for at most one version per Release value.
        /// </summary>
        public bool Has450Plus { get { return HasVersion45PlusFromRegistry(450, true); }}
        public bool Has451Plus { get { return HasVersion45PlusFromRegistry(451, true); }}
        public bool Has452Plus { get { return HasVersion45PlusFromRegistry(452, true); }}
        public bool Has460Plus { get { return HasVersion45PlusFromRegistry(460, true); }}
        public bool Has461Plus { get { return HasVersion45PlusFromRegistry(461, true); }}
        public bool Has462Plus { get { return HasVersion45PlusFromRegistry(462, true); }}
        public bool Has470Plus { get { return HasVersion45PlusFromRegistry(470, true); }}
        public bool Has471Plus { get { return HasVersion45PlusFromRegistry(471, true); }}
        public bool Has472Plus { get { return HasVersion45PlusFromRegistry(472, true); }}
        public bool Has480Plus { get { return HasVersion45PlusFromRegistry(480, true); }}
        public bool Has481Plus { get { return HasVersion45PlusFromRegistry(481, true); }}

    }
}
