/*
 * Works IoUtil over throwaway temporary folders: file and folder creation, copy, rename, move,
 * backup and delete; directory copies with and without subfolders and overwrite; path helpers that
 * keep a child path under its base; and the checks that tell an install folder, its bin folder and
 * the version of the executables there. Each step builds on the files left by the step before, so
 * the order of calls within a test matters.
 */
using System.IO;
using System.Linq;
using BrasaTec;
using BrasaTec.Common.Extension;
using BrasaTec.Common.FileIO;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    public class IoUtilTests
    {
        [Fact]
        public void FilesAndFoldersAreMadeCopiedMovedAndDeleted()
        {
            string dir = TestHelpers.NewDir(), sub = Path.Combine(dir, "sub"), a = Path.Combine(dir, "a.txt");
            // Creating a file that already exists returns false rather than overwriting it.
            Assert.True(IoUtil.CreateFile(a));
            Assert.False(IoUtil.CreateFile(a));
            Assert.True(IoUtil.FileWriteText(a, "hello"));
            Assert.Equal("hello", IoUtil.FileContentsAsString(a));
            Assert.Equal(5, IoUtil.GetFileSize(a));
            Assert.True(IoUtil.FileWriteLines(Path.Combine(dir, "l.txt"), new[] { "x", "y" }));
            Assert.Equal(new[] { "x", "y" }, IoUtil.FileContentsAsStrings(Path.Combine(dir, "l.txt")));

            Assert.True(IoUtil.CreateDirectory(sub));
            // The target is a folder, so the copy keeps the name a.txt; the error text serves as
            // the assertion message, and a second copy without overwrite fails.
            Assert.True(IoUtil.CopyFile(a, sub, false, out string error), error);
            Assert.False(IoUtil.CopyFile(a, sub, false, out error));
            Assert.True(IoUtil.RenameFile(Path.Combine(sub, "a.txt"), Path.Combine(sub, "b.dat")));
            IoUtil.MoveFile(Path.Combine(sub, "b.dat"), Path.Combine(dir, "b.dat"));
            Assert.True(IoUtil.FileWriteBytes(Path.Combine(dir, "c.TXT"), new byte[] { 1, 2 }));
            // The extension filter ignores case, so c.TXT is listed, while b.dat, moved up out of
            // sub, is not.
            Assert.Equal(new[] { "a.txt", "c.TXT", "l.txt" }, IoUtil.GetDirectoryChildren(dir, ".txt").Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(new byte[] { 1, 2 }, IoUtil.FileContentsAsBytes(Path.Combine(dir, "c.TXT")));

            // Two backups in a row both succeed, the second is numbered 2, and a.bak2 holds the
            // original text.
            Assert.True(a.CreateBackup() && a.CreateBackup());
            Assert.Equal("hello", File.ReadAllText(Path.Combine(dir, "a.bak2")));
            Assert.True(IoUtil.RenameDirectory(sub, sub + "2"));
            // After the move sub2 holds no files, while the top folder still does.
            Assert.True(IoUtil.HasFiles(dir) && !IoUtil.HasFiles(sub + "2"));
            Assert.True(IoUtil.DeleteFile(a) && !File.Exists(a));
            // A folder that still holds files and a subfolder is deleted whole.
            Assert.True(IoUtil.DeleteDirectory(dir) && !Directory.Exists(dir));
        }

        [Fact]
        public void DirectoriesCopyWithOrWithoutSubfoldersAndDeleteWithReadOnlyFiles()
        {
            string dir = TestHelpers.NewDir(), src = Path.Combine(dir, "src"), flat = Path.Combine(dir, "flat"), deep = Path.Combine(dir, "deep");
            Directory.CreateDirectory(Path.Combine(src, "s"));
            File.WriteAllText(Path.Combine(src, "f1"), "1");
            File.WriteAllText(Path.Combine(src, "s", "f2"), "2");

            // The third argument selects subfolders and the fourth allows overwrite: the flat copy
            // gets f1 only, while the deep copy also gets s/f2.
            Assert.True(IoUtil.CopyDirectory(src, flat, false, false));
            Assert.True(File.Exists(Path.Combine(flat, "f1")) && !Directory.Exists(Path.Combine(flat, "s")));
            Assert.True(IoUtil.CopyDirectory(src, deep, true, false));
            Assert.Equal("2", File.ReadAllText(Path.Combine(deep, "s", "f2")));
            // Copying again onto existing files fails unless overwrite is set, and a missing
            // source fails either way.
            Assert.False(IoUtil.CopyDirectory(src, deep, true, false));
            Assert.True(IoUtil.CopyDirectory(src, deep, true, true));
            Assert.False(IoUtil.CopyDirectory(Path.Combine(dir, "none"), deep, true, true));

            // A read-only file inside does not stop the recursive delete.
            File.SetAttributes(Path.Combine(deep, "s", "f2"), FileAttributes.ReadOnly);
            Assert.True(IoUtil.DeleteDirectory(deep));
            Assert.False(Directory.Exists(deep));
        }

        [Fact]
        public void ChildPathsStayInsideTheirBase()
        {
            string dir = TestHelpers.NewDir(), data = Path.Combine(dir, "data");
            Assert.Equal(Path.Combine(data, "f.txt"), IoUtil.GetChildPath(data, "f.txt"));
            Assert.Equal(Path.Combine(data, "s", "f.txt"), IoUtil.GetChildPath(data, "s", "f.txt"));
            // Escaping with "..", naming the parent itself, reaching the sibling "data2" whose
            // name begins with "data", and an empty name all give null.
            Assert.Null(IoUtil.GetChildPath(data, Path.Combine("..", "x")));
            Assert.Null(IoUtil.GetChildPath(data, dir));
            Assert.Null(IoUtil.GetChildPath(data, Path.Combine("..", "data2", "f")));
            Assert.Null(IoUtil.GetChildPath(data, ""));

            string made = IoUtil.GetChildDirectory(data, "made");
            Assert.True(Directory.Exists(made));
            // A name that leaves the base gives an empty string instead of a folder.
            Assert.Equal("", IoUtil.GetChildDirectory(data, ".."));

            Assert.Equal(data, IoUtil.NormalizePath(data + Path.DirectorySeparatorChar));
            // A path outside the base is moved into it by file name, one already inside keeps its
            // subfolder, and a null base leaves the path as it is.
            Assert.Equal(Path.Combine(data, "y.txt"), IoUtil.GetNormalizedChildPath(Path.Combine(dir, "x", "y.txt"), data));
            Assert.Equal(Path.Combine(data, "s", "y.txt"), IoUtil.GetNormalizedChildPath(Path.Combine(data, "s", "y.txt"), data));
            Assert.Equal(Path.Combine(dir, "y.txt"), IoUtil.GetNormalizedChildPath(Path.Combine(dir, "y.txt"), null));
            Assert.True(IoUtil.IsInDirectory(Path.Combine(data, "s", "f"), data));
            // A folder is not inside itself, and a sibling whose name merely begins with the
            // base's name is not inside either.
            Assert.False(IoUtil.IsInDirectory(data, data) || IoUtil.IsInDirectory(data + "2", data));
            Assert.Equal(Path.Combine(dir, "c"), IoUtil.GetAbsolutePath(Path.Combine("..", "c"), data));
            Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "c"), IoUtil.GetAbsolutePath("c"));
            // Characters such as < and | are stripped and ".." is resolved, so data/x/../made
            // becomes the folder made above.
            Assert.Equal("ab", IoUtil.CleanPath("a<b|"));
            Assert.Equal(made, IoUtil.CleanPath(Path.Combine(data, "x", "..", "made")));
        }

        [Fact]
        public void InstallFoldersNeedBinAndDeployOrSystem()
        {
            string dir = TestHelpers.NewDir(), bin = Path.Combine(dir, "bin");
            // A base folder needs both a bin and a system subfolder; bin alone is not enough.
            Assert.False(IoUtil.ContainsBinDir(dir) || IoUtil.IsBaseDir(dir));
            Directory.CreateDirectory(bin);
            Assert.True(IoUtil.ContainsBinDir(dir));
            Assert.False(IoUtil.ContainsDbDir(dir) || IoUtil.IsBaseDir(dir));
            Directory.CreateDirectory(Path.Combine(dir, "system"));
            Assert.True(IoUtil.ContainsDbDir(dir) && IoUtil.IsBaseDir(dir));

            Assert.False(IoUtil.IsBinDir(bin));
            Assert.Equal("0.0.00.000", IoUtil.GetJadeVersion(bin));
            TestHelpers.CopyAssembly(Path.Combine(bin, "jade.exe"), typeof(Program));
            TestHelpers.CopyAssembly(Path.Combine(bin, "jadserv.exe"), typeof(Program));
            Assert.True(IoUtil.IsBinDir(bin));
            Assert.Equal("1.0.00.000", IoUtil.GetJadeVersion(bin));
        }
    }
}
