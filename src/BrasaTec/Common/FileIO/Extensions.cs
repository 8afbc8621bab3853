namespace BrasaTec.Common.FileIO
{
    using System.Diagnostics;

    internal static class Extensions
    {
        /// <summary>
        /// The private part is not compared, so builds of one release with different private parts
        /// still match.
        /// </summary>
        public static bool SameVersionMajorMinorBuild(this FileVersionInfo file, FileVersionInfo compareTo) => file.FileMajorPart == compareTo.FileMajorPart && file.FileMinorPart == compareTo.FileMinorPart && file.FileBuildPart == compareTo.FileBuildPart;

        /// <summary>
        /// Attempts to create a child filepath for the given directory.
        /// Will return null if the path would exceed the base directory.
        /// Disallows path traversal.
        /// </summary>
        public static string GetChildPath(this string directoryPath, string filename) =>
            IoUtil.GetChildPath(directoryPath, filename);

        public static string NormalizePath(this string path) => IoUtil.NormalizePath(path);

        /// <summary>
        /// The argument order is swapped on the way to IoUtil, which takes the file path first.
        /// </summary>
        public static string NormalizedChildPath(this string directoryPath, string filePath) =>
            IoUtil.GetNormalizedChildPath(filePath, directoryPath);
    }
}
