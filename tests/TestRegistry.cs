using System;
using System.IO;

namespace BrasaTecDotNetCheck.Tests
{
    /// <summary>
    /// Points Mono's machine registry at a temporary folder before anything reads it, so tests
    /// never touch the machine's own.
    /// </summary>
    internal static class TestRegistry
    {
        public const string Ndp = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP";

        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "brasatec-registry-" + Guid.NewGuid());

        static TestRegistry()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        }

        public static void Use()
        {
        }
    }
}
