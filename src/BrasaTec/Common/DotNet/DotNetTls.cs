using Microsoft.Win32;
using System;
using System.Net;

namespace BrasaTec.Common.DotNet
{
    ///<summary>
    /// Check which TLS protocols the running framework knows and accepts, and the HKLM TLS switches.
    ///</summary>
    public class DotNetTls
    {
        /// <summary>
        /// Single shared instance made in the static constructor; LastException keeps only the
        /// latest failure.
        /// </summary>
        internal static readonly DotNetTls _instance;

        static DotNetTls()
        {
            _instance = new DotNetTls();
        }

        /// <summary>
        /// Overwritten by each failing registry read; it is never cleared on success.
        /// </summary>
        public string LastException { get; internal set; } = "";

        internal DotNetTls()
        {}

        public static DotNetTls Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// True if the running framework's SecurityProtocolType has a member of that name.
        /// </summary>
        public bool SecurityProtocolTypeHas(string name)
        {
            return Enum.IsDefined(typeof(SecurityProtocolType), name);
        }

        /// <summary>
        /// Sets ServicePointManager.SecurityProtocol to the value and puts the previous value back;
        /// false if the runtime refused the value.
        /// </summary>
        public bool CanSetSecurityProtocol(int value)
        {
            SecurityProtocolType previous = ServicePointManager.SecurityProtocol;
            try
            {
                ServicePointManager.SecurityProtocol = (SecurityProtocolType)value;
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                ServicePointManager.SecurityProtocol = previous;
            }
        }

        /// <summary>
        /// True if the DWORD is there and not 0; a missing key or value gives false.
        /// </summary>
        internal bool RegistryDwordIsSet(string keyName, string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, false))
                {
                    if (key != null) {
                        return Convert.ToInt32(key.GetValue(valueName)) != 0;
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
        /// wow6432Node reads the 32-bit view of the key, under SOFTWARE\WOW6432Node.
        /// </summary>
        internal static string NetFrameworkKey(bool wow6432Node)
        {
            return "SOFTWARE\\" + (wow6432Node ? "WOW6432Node\\" : "") + "Microsoft\\.NETFramework\\v4.0.30319";
        }

        public bool RegistrySystemDefaultTlsVersions(bool wow6432Node)
        {
            return RegistryDwordIsSet(NetFrameworkKey(wow6432Node), "SystemDefaultTlsVersions");
        }

        public bool RegistrySchUseStrongCrypto(bool wow6432Node)
        {
            return RegistryDwordIsSet(NetFrameworkKey(wow6432Node), "SchUseStrongCrypto");
        }

        /// <summary>
        /// The protocol is the SCHANNEL subkey name, such as "TLS 1.2".
        /// </summary>
        public bool RegistryKeyTlsClientEnabled(string protocol)
        {
            return RegistryDwordIsSet("SYSTEM\\CurrentControlSet\\Control\\SecurityProviders\\SCHANNEL\\Protocols\\" + protocol + "\\Client", "Enabled");
        }

        public bool RegistryKeyTlsClientDisabledByDefault(string protocol)
        {
            return RegistryDwordIsSet("SYSTEM\\CurrentControlSet\\Control\\SecurityProviders\\SCHANNEL\\Protocols\\" + protocol + "\\Client", "DisabledByDefault");
        }
    }
}
