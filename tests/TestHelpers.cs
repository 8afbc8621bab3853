using System;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    /// <summary>
    /// Points Mono's machine registry at a temporary folder before anything reads it, so tests
    /// never touch the machine's own; tests that use the registry share one collection.
    /// </summary>
    internal static class TestHelpers
    {
        public const string Ndp = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP";

        public static readonly string Registry = NewDir();

        static TestHelpers()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "brasatec-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Copies a .NET assembly to path, making its folders.</summary>
        public static string CopyAssembly(string path, Type ofAssembly)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.Copy(ofAssembly.Assembly.Location, path);
            return path;
        }

        public static string Sha256(string path)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(path))).Replace("-", "").ToLowerInvariant();
        }
    }

    [CollectionDefinition("Registry", DisableParallelization = true)]
    public class RegistryCollection
    {
    }
}
