/*
 * Internal extension methods that let path strings call IoUtil helpers directly, plus one
 * FileVersionInfo comparison; most members pass their arguments through in order, but
 * NormalizedChildPath swaps them to fit IoUtil's parameter order.
 */
namespace BrasaTec.Common.FileIO
{
    using System.Collections.Generic;
    using System.Diagnostics;

    internal static class Extensions
    {
        public static bool SameVersionMajorMinorBuild(this FileVersionInfo file, FileVersionInfo compareTo) => file.FileMajorPart == compareTo.FileMajorPart && file.FileMinorPart == compareTo.FileMinorPart && file.FileBuildPart == compareTo.FileBuildPart;

        /// <summary>
        /// Attempts to create a child filepath for the given directory.
        /// Will return null if the path would exceed the base directory.
        /// Disallows path traversal.
        /// </summary>
        public static string GetChildPath(this string directoryPath, string filename) =>
            IoUtil.GetChildPath(directoryPath, filename);

        public static string NormalizePath(this string path) => IoUtil.NormalizePath(path);

        public static string? GetParentDirectory(this string? path) => IoUtil.GetParentDirectory(path);

        public static bool CheckExistsDirectory(this string? path) => IoUtil.CheckExistsDirectory(path);

        public static bool CreateDirectory(this string path) => IoUtil.CreateDirectory(path);

        public static bool CreateFile(this string path) => IoUtil.CreateFile(path);

        public static string? FileContentsAsString(this string path, bool utf8 = false) => IoUtil.FileContentsAsString(path, utf8);

        public static IEnumerable<string>? FileContentsAsStrings(this string path, bool utf8 = false) => IoUtil.FileContentsAsStrings(path, utf8);

        /// <summary>
        /// The receiver is the directory, but IoUtil takes the file path first; a file outside the
        /// directory is placed directly inside it under its own file name.
        /// </summary>
        public static string NormalizedChildPath(this string directoryPath, string filePath) =>
            IoUtil.GetNormalizedChildPath(filePath, directoryPath);
    }
}
