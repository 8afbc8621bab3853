/*
 * Console tool that records the machine's .NET Framework and TLS state, plus the version details
 * and hashes of chosen DLLs, into one INI file. Run parses flags, resolves the INI path, and
 * writes the Updated, OS and TLS sections. It then passes each --check= path to WriteVersionInfo,
 * which writes one section per file. A bare run builds its own check list from the executable's
 * directory and also starts the same executable for the i686 and x64 install trees, one after the
 * other. Those child processes write into the same INI file by default.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaTec.Common.Crypto.Hash;
using BrasaTec.Common.Extension;
using BrasaTec.Common.FileIO;
using BrasaTec.Common.DotNet;

namespace BrasaTec
{

    public class Program
    {
        ///<summary>
        /// Gets run when app starts.
        /// https://msdn.microsoft.com/en-us/library/acy3edy3.aspx
        /// </summary>
        public static int Main(string[] args)
        {
            // Run returns 0 on every path, so the exit code says nothing about what was found.
            BrasaTecDotNetCheck c = new BrasaTecDotNetCheck();
            return c.Run(args);
        }

    }

    /// <summary>
    /// Keeps no fields; each process starts with nothing but its arguments and the files on disk.
    /// </summary>
    internal class BrasaTecDotNetCheck
    {
        /// <summary>
        /// Install-tree names used both to locate the sibling trees and to prefix INI section
        /// names, so they must match the directory names on disk.
        /// </summary>
        private const string I686 = "i686-msoft-win32-ansi";
        private const string X64  = "x64-msoft-win64-ansi";

        ///<summary>
        /// Write version information and checksums of an assembly file to the ini file.
        ///</summary>
        private static void WriteVersionInfo(string path, string iniPath)
        {
            ///<summary>
            /// Check exists assembly file.
            /// Assemblies expected to be .exe, .dll.
            ///</summary>
            if (!IoUtil.CheckExistsFile(path))
            {
                // A missing path writes nothing, leaving any earlier section for that file as it
                // was.
                return;
            }

            try
            {
                ///<summary>Get file name.</summary>
                string fileName = System.IO.Path.GetFileName(path);

                ///<summary>Check if BrasaTec x64 or i686.</summary>
                string brasatec = "";
                // Slashes are normalized first, so a path written with forward slashes still ends
                // with the backslash suffix built here. A file outside both trees keeps the empty
                // prefix.
                if ( path.Replace('/', '\\').EndsWithI(I686 + "\\download\\bin\\" + fileName) )
                {
                    brasatec = I686;
                }
                if ( path.Replace('/', '\\').EndsWithI(X64 + "\\download\\bin\\" + fileName) )
                {
                    brasatec = X64;
                }

                ///<summary>Write IDLLVersion to ini file.</summary>
                BrasaTec.Common.DotNet.DotNetDLLVersion dotnet = new BrasaTec.Common.DotNet.DotNetDLLVersion();

                // Each getter loads or reads the file separately and returns empty on failure. A
                // native DLL therefore still gets a section, with the file and product versions
                // filled in and the managed keys empty.
                string AssemblyVersion = dotnet.AssemblyVersion(path);
                string AssemblyImageRuntimeVersion = dotnet.AssemblyImageRuntimeVersion(path);
                string AssemblyTargetFramework = dotnet.AssemblyTargetFramework(path);
                string AssemblyFileVersion = dotnet.FileVersion(path);
                string AssemblyProductVersion = dotnet.ProductVersion(path);

                // Sections are prefixed with the install name so the same BrasaTec.X.dll from the
                // i686 and x64 trees lands in separate sections, for example
                // "x64-msoft-win64-ansi|BrasaTec.X.dll".
                string assemblySection = fileName;
                // With an empty prefix, a file A.dll from any other directory writes to section
                // "A.dll". Two same-named files outside the trees therefore share one section, and
                // the later write wins.
                if (brasatec.Length > 0)
                {
                    assemblySection = brasatec + "|" + fileName;
                }

                // The key names differ from the getters in one place: the product version is
                // stored under AssemblyInformationalVersion.
                IniStatic.IniWriteValue(assemblySection, "AssemblyVersion", AssemblyVersion, iniPath);
                IniStatic.IniWriteValue(assemblySection, "AssemblyFileVersion", AssemblyFileVersion, iniPath);
                IniStatic.IniWriteValue(assemblySection, "AssemblyInformationalVersion", AssemblyProductVersion, iniPath);
                IniStatic.IniWriteValue(assemblySection, "TargetFramework", AssemblyTargetFramework, iniPath);
                IniStatic.IniWriteValue(assemblySection, "ImageRuntimeVersion", AssemblyImageRuntimeVersion, iniPath);

                // Hashes are written after the version keys. Because the catch below is empty, a
                // failure part way through leaves the keys already written in place.
                IniStatic.IniWriteValue(assemblySection, "SHA1", HashUtil.DoSHA1(path), iniPath);
                IniStatic.IniWriteValue(assemblySection, "SHA256", HashUtil.DoSHA256(path), iniPath);
            }
            catch {}
        }

        public int Run(string[] args)
        {

            ///<summary>Set isBatch flag, change --ini value.</summary>
            bool isBatch = false;
            // Set only by --child; its only effect is to stop this process from starting children
            // of its own.
            bool isChild = false;

            string argIni = "";

            foreach(string arg in args)
            {
                // Flags are matched by prefix, so "--batchX" also sets isBatch. When --ini=
                // appears more than once, the last one wins.
                if (arg.StartsWithI("--batch"))
                {
                    isBatch = true;
                }

                if (arg.StartsWithI("--child"))
                {
                    isChild = true;
                }

                if (arg.StartsWithI("--ini="))
                {
                    // Only the outer quotes are trimmed, so --ini="C:\a b\x.ini" yields C:\a
                    // b\x.ini.
                    argIni = arg.Substring("--ini=".Length).Trim(new char[]{'"'});
                }
            }

            ///<summary>Get full path executable (x64/i686/BrasaTecDotNetCheck.exe).</summary>
            string fileExecutable = ApplicationX.ExecutablePath;

            ///<summary>Get ../../BrasaTecDotNetCheck/ directory path.</summary>
            string dirPath = IoUtil.GetParentDirectory(fileExecutable); /// Example: x64-msoft-win64-ansi/download/bin/x64/

            ///<summary>Calculate "BrasaTecDotNetCheck.ini" path.</summary>
            string iniPath = IoUtil.GetChildPath(dirPath, "BrasaTecDotNetCheck.ini"); // Example: x64-msoft-win64-ansi/download/bin/BrasaTecDotNetCheck.ini

            // A bare --ini= leaves argIni empty and keeps the default path beside the executable.
            if (!string.IsNullOrEmpty(argIni))
            {
                iniPath = argIni;
            }

            /// Write datetime information.
            // DateTime.Now is read once, so every field, the timestamp too, is from one moment.
            System.DateTime now = System.DateTime.Now;
            // The date parts are stored as separate integer keys, alongside the formatted
            // timestamp written below.
            IniStatic.IniWriteValue<int>("Updated", "year", now.Year, iniPath);
            IniStatic.IniWriteValue<int>("Updated", "month", now.Month, iniPath);
            IniStatic.IniWriteValue<int>("Updated", "day", now.Day, iniPath);
            IniStatic.IniWriteValue<int>("Updated", "hour", now.Hour, iniPath);
            IniStatic.IniWriteValue<int>("Updated", "minute", now.Minute, iniPath);
            IniStatic.IniWriteValue<int>("Updated", "second", now.Second, iniPath);

            /// Write date timestamp.
            IniStatic.IniWriteValue("Updated", "timestamp", now.ToString("yyyy-MM-dd HH:mm:ss"), iniPath);

            #region Has45PlusSearch
            /// 200
            IniStatic.IniWriteValue<bool>("OS", "200", DotNetVersion.Instance.Has200, iniPath);
            // Every OS value comes from a fresh registry read at the moment it is written. A
            // failed read is recorded as false, or as -1 for the release key.
            IniStatic.IniWriteValue<bool>("OS", "200plus", DotNetVersion.Instance.Has200Plus, iniPath);

            /// 300
            IniStatic.IniWriteValue<bool>("OS", "300", DotNetVersion.Instance.Has300, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "300plus", DotNetVersion.Instance.Has300Plus, iniPath);

            /// 350
            IniStatic.IniWriteValue<bool>("OS", "350", DotNetVersion.Instance.Has350, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "350plus", DotNetVersion.Instance.Has350Plus, iniPath);

            /// 400
            IniStatic.IniWriteValue<bool>("OS", "400", DotNetVersion.Instance.Has400, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "400plus", DotNetVersion.Instance.Has400Plus, iniPath);

            /// 450
            IniStatic.IniWriteValue<bool>("OS", "450", DotNetVersion.Instance.Has450, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "451", DotNetVersion.Instance.Has451, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "452", DotNetVersion.Instance.Has452, iniPath);

            IniStatic.IniWriteValue<bool>("OS", "450plus", DotNetVersion.Instance.Has450Plus, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "451plus", DotNetVersion.Instance.Has451Plus, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "452plus", DotNetVersion.Instance.Has452Plus, iniPath);

            /// 460
            IniStatic.IniWriteValue<bool>("OS", "460", DotNetVersion.Instance.Has460, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "461", DotNetVersion.Instance.Has461, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "462", DotNetVersion.Instance.Has462, iniPath);

            IniStatic.IniWriteValue<bool>("OS", "460plus", DotNetVersion.Instance.Has460Plus, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "461plus", DotNetVersion.Instance.Has461Plus, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "462plus", DotNetVersion.Instance.Has462Plus, iniPath);

            /// 470
            IniStatic.IniWriteValue<bool>("OS", "470", DotNetVersion.Instance.Has470, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "471", DotNetVersion.Instance.Has471, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "472", DotNetVersion.Instance.Has472, iniPath);

            IniStatic.IniWriteValue<bool>("OS", "470plus", DotNetVersion.Instance.Has470Plus, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "471plus", DotNetVersion.Instance.Has471Plus, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "472plus", DotNetVersion.Instance.Has472Plus, iniPath);

            /// 480
            IniStatic.IniWriteValue<bool>("OS", "480", DotNetVersion.Instance.Has480, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "481", DotNetVersion.Instance.Has481, iniPath);

            IniStatic.IniWriteValue<bool>("OS", "480plus", DotNetVersion.Instance.Has480Plus, iniPath);
            IniStatic.IniWriteValue<bool>("OS", "481plus", DotNetVersion.Instance.Has481Plus, iniPath);

            ///<summary>Gets 45 Release key.</summary>
            IniStatic.IniWriteValue<int>("OS", "45releasekey", DotNetVersion.Instance.Version45ReleaseKeyFromRegistry(), iniPath);
            #endregion /// End of: Has45PlusSearch

            #region SecurityProtocols
            /// From DotNetTls.
            IniStatic.IniWriteValue<bool>("TLS", "SecurityProtocolTypeHasSystemDefault", BrasaTec.Common.DotNet.DotNetTls.Instance.SecurityProtocolTypeHas("SystemDefault"), iniPath);
            // Each TLS key receives whatever boolean the DotNetTls singleton returns for the name
            // or number given here.
            IniStatic.IniWriteValue<bool>("TLS", "SecurityProtocolTypeHasSsl3", BrasaTec.Common.DotNet.DotNetTls.Instance.SecurityProtocolTypeHas("Ssl3"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "SecurityProtocolTypeHasTls10", BrasaTec.Common.DotNet.DotNetTls.Instance.SecurityProtocolTypeHas("Tls"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "SecurityProtocolTypeHasTls11", BrasaTec.Common.DotNet.DotNetTls.Instance.SecurityProtocolTypeHas("Tls11"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "SecurityProtocolTypeHasTls12", BrasaTec.Common.DotNet.DotNetTls.Instance.SecurityProtocolTypeHas("Tls12"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "SecurityProtocolTypeHasTls13", BrasaTec.Common.DotNet.DotNetTls.Instance.SecurityProtocolTypeHas("Tls13"), iniPath);

            /// Setter test.
            IniStatic.IniWriteValue<bool>("TLS", "CanSetSecurityProtocolSystemDefault", BrasaTec.Common.DotNet.DotNetTls.Instance.CanSetSecurityProtocol(0), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "CanSetSecurityProtocolSsl3", BrasaTec.Common.DotNet.DotNetTls.Instance.CanSetSecurityProtocol(48), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "CanSetSecurityProtocolTls10", BrasaTec.Common.DotNet.DotNetTls.Instance.CanSetSecurityProtocol(192), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "CanSetSecurityProtocolTls10", BrasaTec.Common.DotNet.DotNetTls.Instance.CanSetSecurityProtocol(192), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "CanSetSecurityProtocolTls11", BrasaTec.Common.DotNet.DotNetTls.Instance.CanSetSecurityProtocol(768), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "CanSetSecurityProtocolTls12", BrasaTec.Common.DotNet.DotNetTls.Instance.CanSetSecurityProtocol(3072), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "CanSetSecurityProtocolTls13", BrasaTec.Common.DotNet.DotNetTls.Instance.CanSetSecurityProtocol(12288), iniPath);

            /// Misc.
            IniStatic.IniWriteValue<bool>("TLS", "SystemDefaultTlsVersions", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistrySystemDefaultTlsVersions(false), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "SchUseStrongCrypto", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistrySchUseStrongCrypto(false), iniPath);

            IniStatic.IniWriteValue<bool>("TLS", "EnabledTls10", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientEnabled("TLS 1.0"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "EnabledTls11", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientEnabled("TLS 1.1"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "EnabledTls12", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientEnabled("TLS 1.2"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "EnabledTls13", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientEnabled("TLS 1.3"), iniPath);

            IniStatic.IniWriteValue<bool>("TLS", "DisabledByDefaultTls10", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientDisabledByDefault("TLS 1.0"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "DisabledByDefaultTls11", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientDisabledByDefault("TLS 1.1"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "DisabledByDefaultTls12", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientDisabledByDefault("TLS 1.2"), iniPath);
            IniStatic.IniWriteValue<bool>("TLS", "DisabledByDefaultTls13", BrasaTec.Common.DotNet.DotNetTls.Instance.RegistryKeyTlsClientDisabledByDefault("TLS 1.3"), iniPath);
            #endregion /// End of: SecurityProtocols


            ///<summary>
            /// On a first run without arguments, check the BrasaTec.*.dll files beside the executable
            /// in this process, and start child processes with --batch --child to check the
            /// BrasaTec.*.dll files of the i686 and x64 installations.
            /// </summary>
            string[] arguments = args;

            // Any argument at all, even --batch alone or --ini=, skips this block, so only a bare
            // run starts children.
            if (!isChild && args.Length == 0)
            {

                /// Own directory.
                List<string> brasatecDlls = GetBrasaTecDlls(dirPath);
                // The built list starts with --batch, but isBatch was already set from the real
                // arguments. The bare run therefore still pauses at the end.
                List<string> ownArgList = new List<string>{"--batch"};
                // Full paths are passed, so the files are found whatever the working directory.
                ownArgList.AddRange(brasatecDlls.Select(fileName => "--check=" + fileName));
                // From here on, the --check loop reads this built list instead of the empty args.
                arguments = ownArgList.ToArray();

                /// i686.
                List<string> i686Dlls = GetBrasaTecDlls(System.IO.Path.Combine(dirPath, @"..\" + I686 + @"\download\bin\"));
                // The ..\ segment is resolved against the executable's directory, so both install
                // trees must sit beside that directory.
                List<string> i686ArgList = new List<string>{"--batch", "--child"};
                // Paths are quoted because they travel in one command-line string, where a space
                // would split them; the --check loop strips the quotes again. The own-directory
                // list needs no quotes because it never leaves this process.
                i686ArgList.AddRange(i686Dlls.Select(i686File => System.IO.Path.GetFullPath(i686File)).Select(fileName => "--check=\"" + fileName + "\""));
                // Each child is waited for, so no two processes write to the shared INI file at once.
                System.Diagnostics.Process.Start(fileExecutable, string.Join(" ", i686ArgList))?.WaitForExit();

                /// x64.
                List<string> x64Dlls = GetBrasaTecDlls(System.IO.Path.Combine(dirPath, @"..\" + X64 + @"\download\bin\"));
                // A child gets no --ini, so it falls back to the default path beside the same
                // executable, which is the parent's default. Each child also rewrites the Updated,
                // OS and TLS sections. A tree with no matches still starts a child with only
                // --batch --child, which checks no files. If Process.Start returns null, ?. skips
                // the wait.
                List<string> x64ArgList = new List<string>{"--batch", "--child"};
                x64ArgList.AddRange(x64Dlls.Select(x64File => System.IO.Path.GetFullPath(x64File)).Select(fileName => "--check=\"" + fileName + "\""));
                System.Diagnostics.Process.Start(fileExecutable, string.Join(" ", x64ArgList))?.WaitForExit();
            }

            ///<summary>
            /// Find --check=<uri> arguments.
            /// Call WriteVersionInfo
            ///</summary>
            foreach(string arg in arguments)
            {
                // Only --check= arguments lead to per-file writes; a value that is empty after
                // trimming quotes is ignored.
                if (arg.StartsWithI("--check="))
                {
                    string uri = arg.Substring("--check=".Length).Trim(new char[]{'"'});
                    if (uri.Length > 0)
                    {
                        WriteVersionInfo(uri, iniPath);
                    }
                }
            }

            ///<summary>Only pause if not --batch.</summary>
            if (isBatch)
            {
                // Children and --batch runs end here at once; any other run waits for console
                // input before exiting.
                return 0;
            }

            System.Console.WriteLine("Press any key to exit.");
            System.Console.Read();
            return 0;

        }

        ///<summary>Get a List of BrasaTec.*.dll assembly file paths.</summary>
        private static List<string> GetBrasaTecDlls(string dirPath)
        {
            // Searches only the top level of the directory and returns full paths. A missing
            // directory gives an empty list. An exception is printed to the console and also gives
            // an empty list, because nothing is added before GetFiles succeeds.
            List<string> brasatecList = new List<string>();
            try
            {
                if (IoUtil.CheckExistsDirectory(dirPath))
                {
                    string fullDirPath = System.IO.Path.GetFullPath(dirPath);
                    System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(fullDirPath);
                    System.IO.FileInfo[] files = directoryInfo.GetFiles("BrasaTec.*.dll", System.IO.SearchOption.TopDirectoryOnly);
                    brasatecList.AddRange(files.Select(fileInfo => fileInfo.FullName));
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }
            return brasatecList;
        }

    }
}
