// ReSharper disable InconsistentNaming
namespace BrasaTec.Common.FileIO;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

/// <summary>
/// Provides general IO utility methods for files, directories, and paths.
/// </summary>
public static class IoUtil
{
	/// <summary>
	/// Returns the full path only if it is the base or lies under it. Returns null for a null or
	/// empty base, a null segment array, an empty segment or any path error.
	/// </summary>
	internal static string? GetContainedChildPath(string? basePath, params string[] segments)
	{
		if (string.IsNullOrEmpty(basePath) || segments == null || segments.Any(string.IsNullOrEmpty))
			return null;

		try
		{
			// Trailing separators are trimmed so the prefix test can append exactly one. That
			// separator stops C:\data2 from passing for the base C:\data.
			string fullBasePath = Path.GetFullPath(basePath);
			string dir = fullBasePath
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); //full
			// GetFullPath collapses "..", and Path.Combine drops everything before a rooted
			// segment, so either kind of escape fails the prefix test. For example, base C:\data
			// with "..\x" gives C:\x, which is rejected. The untrimmed base is combined, so a
			// drive root such as C:\ stays rooted.
			string childPath = Path.GetFullPath(segments.Aggregate(fullBasePath, Path.Combine)); //full

			//the child path must equal the parent or lie beneath it
			return string.Equals(childPath, dir, StringComparison.OrdinalIgnoreCase) ? childPath :
				childPath.StartsWith($"{dir}{Path.DirectorySeparatorChar}", StringComparison.OrdinalIgnoreCase) ? childPath : null;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// These four characters are in the set whatever the runtime's list holds, and Distinct removes
	/// repeats. CleanPath strips this set.
	/// </summary>
	internal static readonly char[] InvalidPathChars = Path.GetInvalidPathChars()
		.Concat(['<', '>', '"', '|'])
		.Distinct()
		.ToArray();

	#region PROPERTIES

	/// <summary>
	/// Gets the cmd.exe path for the current operating system.
	/// </summary>
	/// <value>The path of cmd.exe.</value>
	public static string GetCmdExePath => Path.Combine(Environment.SystemDirectory, "cmd.exe");

	/// <summary>
	/// Gets the Assembly Directory.
	/// </summary>
	/// <value>The directory.</value>
	public static string AssemblyDirectory => Path.GetDirectoryName(AssemblyPath);

	/// <summary>
	/// Gets the Assembly Path.
	/// </summary>
	/// <value>The path.</value>
	public static string AssemblyPath => Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path);

	/// <summary>
	/// Gets the application name.
	/// </summary>
	public static string GetApplicationName => AppDomain.CurrentDomain.FriendlyName;

	#endregion

	#region PATH METHODS

	/// <summary>
	/// Gets a path inside the assembly directory.
	/// </summary>
	/// <param name="name">The name of the child item.</param>
	/// <returns>The combined path.</returns>
	public static string GetAssemblyDirectoryChildPath(string name) => Path.Combine(AssemblyDirectory ?? string.Empty, name);

	/// <summary>
	/// Gets a path inside a directory of the assembly directory.
	/// </summary>
	/// <param name="directory">The child directory.</param>
	/// <param name="name">The name of the child item.</param>
	/// <returns>The combined path.</returns>
	public static string GetAssemblyDirectoryChildPath(string directory, string name) => Path.Combine(AssemblyDirectory ?? string.Empty, directory, name);

	/// <summary>
	/// Checks if the given path is a File.
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if the path is a File. False if the path is not an existing File.</returns>
	public static bool IsFile(string? path)
	{
		// GetAttributes throws for a missing path and the catch turns that into false. So false
		// means "not an existing file", not "is a directory".
		if (string.IsNullOrEmpty(path)) return false;
		try
		{
			var attr = File.GetAttributes(path);
			return !attr.HasFlag(FileAttributes.Directory);
		}
		catch { }
		return false;
	}

	/// <summary>
	/// Checks if the given path is a Directory.
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if the path is a Directory. False if the path is not an existing Directory.</returns>
	public static bool IsDirectory(string? path)
	{
		// As in IsFile, a missing path or a failed attribute read gives false.
		if (string.IsNullOrEmpty(path)) return false;
		try
		{
			var attr = File.GetAttributes(path);
			return attr.HasFlag(FileAttributes.Directory);
		}
		catch { }
		return false;
	}

	/// <summary>
	/// Verifies that a file exists at the specified path.
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if a file exists at the path.</returns>
	public static bool CheckExistsFile(string? path)
	{
		if (string.IsNullOrEmpty(path)) return false;
		try { return File.Exists(path); } catch { }
		return false;
	}

	/// <summary>
	/// Verifies that a directory exists at the specified path.
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if a directory exists at the path.</returns>
	public static bool CheckExistsDirectory(string? path)
	{
		if (string.IsNullOrEmpty(path)) return false;
		// Any exception, such as one from a malformed path, also gives false.
		try { return new DirectoryInfo(path).Exists; } catch { }
		return false;
	}

	/// <summary>
	/// Verifies that a child exists at the specified path.
	/// </summary>
	/// <param name="directoryPath">The directory to check.</param>
	/// <param name="itemname">The name of a possible child item.</param>
	/// <returns>True if a child file or directory exists at the path.</returns>
	public static bool ChildExists(string directoryPath, string itemname)
	{
		// The child may be either a file or a directory.
		if (string.IsNullOrEmpty(itemname)) return false;
		if (!CheckExistsDirectory(directoryPath)) return false;

		var fullPath = Path.Combine(directoryPath, itemname);
		return CheckExistsFile(fullPath) || CheckExistsDirectory(fullPath);
	}

	/// <summary>
	/// Cleans the specified path.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Returns the cleaned path</returns>
	public static string? CleanPath(string? path)
	{
		if (path is null) return null;
		if (path.Length == 0) return string.Empty;

		// An existing path comes back in full form. A missing one stays as given, possibly
		// relative, with only the InvalidPathChars removed.
		if (CheckExistsFile(path))
			return new FileInfo(path).FullName;
		if (CheckExistsDirectory(path))
			return new DirectoryInfo(path).FullName;

		//if the path doesn't exist remove any invalid characters
		return new(path.Where(c => !InvalidPathChars.Contains(c)).ToArray());
	}

	/// <summary>
	/// Checks base directories for a JADE-compatible directory structure.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Whether the directory contains a bin directory.</returns>
	public static bool ContainsBinDir(string? path)
	{
		// A file named "bin" also satisfies this, because ChildExists accepts either kind.
		if (CheckExistsDirectory(path))
			return ChildExists(path, "bin");
		return false;
	}

	/// <summary>
	/// Determines whether [contains database directory]
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Whether the directory has a "deploy" or "system" directory inside.</returns>
	public static bool ContainsDbDir(string? path) => ContainsDeployDir(path) || ContainsSystemDir(path);

	/// <summary>
	/// Determines whether [contains deploy directory]
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Whether the directory contains a "deploy" directory.</returns>
	public static bool ContainsDeployDir(string? path)
	{
		if (CheckExistsDirectory(path))
			return ChildExists(path, "deploy");
		return false;
	}

	/// <summary>
	/// Determines whether [contains system directory]
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Whether the directory contains a "system" directory.</returns>
	public static bool ContainsSystemDir(string? path)
	{
		if (CheckExistsDirectory(path))
			return ChildExists(path, "system");
		return false;
	}

	/// <summary>
	/// Copies the file.
	/// </summary>
	/// <param name="sourcePath">The source path.</param>
	/// <param name="destinationPath">The destination path.</param>
	/// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
	/// <param name="errorMessage">The error message.</param>
	/// <returns>True or false</returns>
	public static bool CopyFile(string? sourcePath, string? destinationPath, bool overwrite, out string errorMessage)
	{
		// errorMessage is set on every path, and is empty on success.
		if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(destinationPath))
		{
			errorMessage = $"Invalid path.\nCouldn't copy <{sourcePath}> to <{destinationPath}>";
			return false;
		}

		try
		{
			errorMessage = "";
			// If the destination is an existing directory, the file goes into it under its source
			// name. Any other destination is taken as the target file path. With overwrite false,
			// an existing target throws, which gives false and its message.
			File.Copy(sourcePath, IsDirectory(destinationPath) ? Path.Combine(destinationPath, Path.GetFileName(sourcePath)) : destinationPath, overwrite);
			return true;
		}
		catch (Exception e)
		{
			errorMessage = e.Message;
		}

		return false;
	}

	/// <summary>
	/// Copies the Directory.
	/// </summary>
	/// <param name="sourceDirPath">The source Directory path.</param>
	/// <param name="destDirPath">The destination Directory path.</param>
	/// <param name="copySubDirs">if set to <c>true</c> copies subdirectories.</param>
	/// <param name="overwriteFiles">if set to <c>true</c> overwrites existing files.</param>
	/// <returns>True or false</returns>
	public static bool CopyDirectory(string sourceDirPath, string destDirPath, bool copySubDirs, bool overwriteFiles)
	{
		try
		{
			// Any failure is traced and reported as false. Files copied before the failure stay
			// copied.
			DirectoryCopy(new DirectoryInfo(sourceDirPath), destDirPath, copySubDirs, overwriteFiles);
			return true;
		}
		catch (Exception e)
		{
			Trace.TraceWarning("CopyDirectory failed: " + sourceDirPath + " -> " + destDirPath + ". Error: " + e.Message);
		}

		return false;
	}

	/// <summary>
	/// DirectoryCopy helper method for CopyDirectory.
	/// </summary>
	/// <param name="dir">The directory.</param>
	/// <param name="destDirName">Name of the destination directory.</param>
	/// <param name="copySubDirs">if set to <c>true</c> copies subdirectories.</param>
	/// <param name="overwriteFiles">if set to <c>true</c> overwrites existing files.</param>
	internal static void DirectoryCopy(DirectoryInfo dir, string destDirName, bool copySubDirs, bool overwriteFiles)
	{
		if (!dir.Exists)
			throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + dir.FullName);

		// Subdirectories are listed before the destination is created. So when the destination
		// lies inside the source, the new folder is not in this list and is not copied into
		// itself.
		DirectoryInfo[] dirs = dir.GetDirectories();
		if (!Directory.Exists(destDirName))
			Directory.CreateDirectory(destDirName);

		// Files at this level are copied before any subdirectory. With copySubDirs false, only
		// these files are copied.
		foreach (FileInfo file in dir.GetFiles())
		{
			string temppath = Path.Combine(destDirName, file.Name);
			file.CopyTo(temppath, overwriteFiles);
		}

		if (!copySubDirs) return;

		foreach (DirectoryInfo subdir in dirs)
		{
			string temppath = Path.Combine(destDirName, subdir.Name);
			DirectoryCopy(new DirectoryInfo(subdir.FullName), temppath, copySubDirs, overwriteFiles);
		}
	}

	/// <summary>
	/// Creates the file.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>True or false</returns>
	public static bool CreateFile(string path)
	{
		try
		{
			// Returns false when the file already exists, not only on failure.
			if (!File.Exists(path))
			{
				// The using block closes the new, empty file before the method returns.
				using var fs = File.Create(path);
				if (File.Exists(path)) return true;
			}
		}
		catch (Exception e)
		{
			Trace.TraceWarning("CreateFile failed: " + path + ". Error: " + e.Message);
		}

		return false;
	}

	/// <summary>
	/// Creates the directory.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>True or false</returns>
	public static bool CreateDirectory(string path)
	{
		try
		{
			// Succeeds for a directory that already exists, and creates any missing parents.
			var dir = Directory.CreateDirectory(path);
			if (dir.Exists) return true;
		}
		catch (Exception e)
		{
			Trace.TraceWarning("CreateDirectory failed: " + path + ". Error: " + e.Message);
		}

		return false;
	}

	/// <summary>
	/// Deletes the file.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>True or false</returns>
	public static bool DeleteFile(string path)
	{
		// A missing file counts as deleted. Exceptions are not caught here, so this method either
		// returns true or throws.
		if (!File.Exists(path)) return true;

		var attributes = File.GetAttributes(path);
		// File.Delete refuses a read-only file, so that flag is cleared first.
		if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
		{
			attributes &= ~FileAttributes.ReadOnly;
			File.SetAttributes(path, attributes);
		}

		File.Delete(path);

		return true;
	}

	/// <summary>
	/// Deletes the directory.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>True or false</returns>
	public static bool DeleteDirectory(string path)
	{
		// A missing directory counts as deleted. On failure, entries removed before the error stay
		// removed.
		if (!Directory.Exists(path)) return true;
		try
		{
			DeleteFileSystemInfo(new DirectoryInfo(path));

			return true;
		}
		catch (Exception e)
		{
			Trace.TraceWarning($"DeleteDirectory failed: {path}. Error: {e.Message}");
		}

		return false;
	}

	/// <summary>
	/// Verifies that a file or directory exists at the specified path.
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if a file or directory exists at the path.</returns>
	public static bool Exists(string path) => CheckExistsFile(path) || CheckExistsDirectory(path);

	/// <summary>
	/// Reads the contents of a file as bytes.
	/// </summary>
	/// <param name="path">The file path.</param>
	/// <returns>Returns the contents of a file as bytes.</returns>
	public static byte[]? FileContentsAsBytes(string path)
	{
		try
		{
			// Null means the file is missing or unreadable. An empty file gives an empty array.
			return !File.Exists(path) ? null : File.ReadAllBytes(path);
		}
		catch (Exception e)
		{
			Trace.TraceWarning($"FileContentsAsBytes failed: {path}. Error: {e.Message}");
		}

		return null;
	}

	/// <summary>
	/// Reads the contents of a file as a string.
	/// </summary>
	/// <param name="path">The file path.</param>
	/// <param name="utf8">If true, reads as unicode (instead of ASCII).</param>
	/// <returns>Returns the contents of a file as a string.</returns>
	public static string? FileContentsAsString(string path, bool utf8 = false)
	{
		try
		{
			if (!File.Exists(path))
				return null;

			// With ASCII, every byte above 0x7F reads as '?'. Pass utf8 for non-ASCII text.
			Encoding enc = Encoding.ASCII;
			if (utf8) enc = Encoding.UTF8;
			return File.ReadAllText(path, enc);
		}
		catch (Exception e)
		{
			Trace.TraceWarning($"FileContentsAsString failed: {path}. Error: {e.Message}");
		}

		return null;
	}

	/// <summary>
	/// Reads the contents of a file as an array of strings separated by lines.
	/// </summary>
	/// <param name="path">The file path.</param>
	/// <param name="utf8">If true, reads as unicode (instead of ASCII).</param>
	/// <returns>Returns the contents of a file as an array of strings separated by lines.</returns>
	public static IEnumerable<string>? FileContentsAsStrings(string path, bool utf8 = false)
	{
		try
		{
			if (!File.Exists(path))
				return null;

			Encoding enc = Encoding.ASCII;
			if (utf8) enc = Encoding.UTF8;
			// Uses the same encoding rule as FileContentsAsString, but failures return null
			// without a trace.
			return File.ReadAllLines(path, enc);
		}
		catch { }

		return null;
	}

	/// <summary>
	/// Writes bytes to a file.
	/// </summary>
	/// <param name="path">The file path.</param>
	/// <param name="contents">The bytes to write to the path.</param>
	/// <returns>True or false.</returns>
	public static bool FileWriteBytes(string path, byte[] contents)
	{
		try
		{
			// Creates or overwrites the file. Any failure returns false.
			File.WriteAllBytes(path, contents);
			return true;
		}
		catch { }
		return false;
	}

	/// <summary>
	/// Writes string lines to a file.
	/// </summary>
	/// <param name="path">The file path.</param>
	/// <param name="contents">The lines to write to the file.</param>
	/// <returns>True or false.</returns>
	public static bool FileWriteLines(string path, string[] contents)
	{
		try
		{
			// WriteAllLines and WriteAllText write UTF-8, so non-ASCII text written here needs
			// utf8 set when it is read back through the methods above.
			File.WriteAllLines(path, contents);
			return true;
		}
		catch { }
		return false;
	}

	/// <summary>
	/// Writes the text to a file.
	/// </summary>
	/// <param name="path">The file path.</param>
	/// <param name="contents">The string content to write to the file.</param>
	/// <returns>True or false.</returns>
	public static bool FileWriteText(string path, string contents)
	{
		try
		{
			File.WriteAllText(path, contents);
			return true;
		}
		catch { }
		return false;
	}

	/// <summary>
	/// Returns whether the given filename exists within the directory.
	/// </summary>
	/// <param name="directoryPath">The directory.</param>
	/// <param name="filename">The name of the file we are looking for.</param>
	/// <returns>Returns whether the given filename exists within the directory.</returns>
	public static bool ChildFileExists(string directoryPath, string filename)
	{
		// A filename that leaves the directory gives a null path, and so false.
		string? path = GetChildPath(directoryPath, filename);
		return path is not null && CheckExistsFile(path);
	}

	/// <summary>
	/// Returns whether the given directory exists within the base directory.
	/// </summary>
	/// <param name="basePath">The base directory.</param>
	/// <param name="name">The name of the directory.</param>
	/// <param name="createDirectoryIfMissing">If true, create the directory if it's missing.</param>
	/// <returns>Returns whether the given directory exists within the base directory.</returns>
	public static bool ChildDirectoryExists(string? basePath, string name, bool createDirectoryIfMissing = true) => CheckExistsDirectory(GetChildDirectory(basePath, name, createDirectoryIfMissing));

	/// <summary>
	/// Gets the path of the given directory within the base directory.
	/// </summary>
	/// <param name="basePath">The base directory.</param>
	/// <param name="name">The name of the directory.</param>
	/// <param name="createDirectoryIfMissing">If true, create the directory if it's missing.</param>
	/// <returns>Returns the child directory path, or an empty string if it would exceed the base directory.</returns>
	public static string GetChildDirectory(string? basePath, string name, bool createDirectoryIfMissing = true)
	{
		try
		{
			// Returns "" rather than null when the name is empty or escapes the base.
			string? path = GetContainedChildPath(basePath, name);
			if (string.IsNullOrEmpty(path)) return "";

			// If a file already sits at the path, nothing is created but the path is still
			// returned. A failed creation is not reported. ChildDirectoryExists checks afterwards,
			// and with the default flag it creates the directory as a side effect.
			if (!Exists(path) && createDirectoryIfMissing) _ = CreateDirectory(path);
			return path;
		}
		catch { }

		return "";
	}

	/// <summary>
	/// Creates a child path from a directory or null if the combined path would exceed the original directory.
	/// </summary>
	/// <param name="directoryPath">The base directory path.</param>
	/// <param name="filename">The filename to be added to the child path.</param>
	/// <returns>Returns the child path from a directory or null.</returns>
	public static string? GetChildPath(string directoryPath, string filename) => GetContainedChildPath(directoryPath, filename);

	/// <summary>
	/// Creates a child path from a directory or null if the combined path would exceed the original directory.
	/// </summary>
	/// <param name="directoryPath">The base directory path.</param>
	/// <param name="directory">The child directory to be added to the child path.</param>
	/// <param name="filename">The filename to be added to the child path.</param>
	/// <returns>Returns the child path from a directory or null.</returns>
	public static string? GetChildPath(string directoryPath, string directory, string filename) => GetContainedChildPath(directoryPath, directory, filename);

	/// <summary>
	/// Gets a list of files in a directory with a specific fileExtension.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <param name="fileExtension">The file extension.</param>
	public static List<FileInfo> GetDirectoryChildren(string path, string fileExtension)
	{
		// Only the top level of the directory is searched.
		List<FileInfo> fileList = [];

		if (!CheckExistsDirectory(path))
			return fileList;

		var d = new DirectoryInfo(path);
		FileInfo[] allFiles = d.GetFiles();
		// fileExtension needs its leading dot, e.g. ".dll", because FileInfo.Extension includes
		// it. The match ignores case, and "" matches files without an extension.
		fileList.AddRange(allFiles.Where(file => string.Equals(fileExtension, file.Extension, StringComparison.OrdinalIgnoreCase)));

		return fileList;
	}

	/// <summary>
	/// GetExeVersion for the given path.
	/// </summary>
	/// <param name="exepath">The exepath.</param>
	/// <returns>Returns the FileVersionInfo for a given exe path.</returns>
	public static FileVersionInfo? GetExeVersion(string exepath)
	{
		// Returns null only for a missing file.
		if (!File.Exists(exepath)) return null;

		return FileVersionInfo.GetVersionInfo(exepath);
	}

	/// <summary>
	/// GetExtension for the given path.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Returns the file extension for a path (including '.').</returns>
	public static string? GetExtension(string? path) => Path.GetExtension(path);

	/// <summary>
	/// GetFileName for the given path.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Returns the file name for a path.</returns>
	public static string? GetFileName(string? path) => Path.GetFileName(path);

	/// <summary>
	/// GetFileNameWithoutExtension for the given path.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Returns the file name without the extension from a path.</returns>
	public static string? GetFileNameWithoutExtension(string? path) => Path.GetFileNameWithoutExtension(path);

	/// <summary>
	/// GetFileSize from the file at a given path.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Returns the file size in bytes, or -1 if the path is not an existing file.</returns>
	public static long GetFileSize(string path)
	{
		// Returns -1 for a path that does not exist or is a directory.
		if (!CheckExistsFile(path))
		{
			return -1;
		}

		return new FileInfo(path).Length;
	}

	/// <summary>
	/// Gets the version of the Jade install from it's bin directory.
	/// </summary>
	/// <param name="binpath">The bin path.</param>
	/// <returns>Returns the version of jade as a string.</returns>
	public static string GetJadeVersion(string binpath)
	{
		var jadpath = Path.Combine(binpath, "jade.exe");
		// Without jade.exe, a zero version in the same format is returned.
		if (!File.Exists(jadpath)) return "0.0.00.000";

		var jadfvi = FileVersionInfo.GetVersionInfo(jadpath);
		// Starts from jade.exe's private part and raises it to the highest private part of any
		// .exe or .dll sharing its major, minor and build.
		var jadfvpp = jadfvi.FilePrivatePart;

		//iterate all exe and dll files in the bin directory
		foreach (var filePath in Directory.GetFiles(binpath))
		{
			if (!filePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) &&
				!filePath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
				continue;

			var fvi = FileVersionInfo.GetVersionInfo(filePath);

			//if the file has the same M/m/B version and is a newer release make note of
			//this by capturing it's FileVersionPrivate which is the Jade release version
			if (jadfvi.SameVersionMajorMinorBuild(fvi) && fvi.FilePrivatePart > jadfvpp)
				jadfvpp = fvi.FilePrivatePart;
		}

		return $"{jadfvi.FileMajorPart}.{jadfvi.FileMinorPart}.{$"{jadfvi.FileBuildPart}".PadLeft(2, '0')}.{$"{jadfvpp}".PadLeft(3, '0')}";
	}

	/// <summary>
	/// Gets the parent directory of the given path.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Returns the full path of the parent directory, or null if there is none.</returns>
	public static string? GetParentDirectory(string? path)
	{
		if (path is null)
		{
			return null;
		}

		// A root has no parent and gives null. A relative path is resolved against the current
		// directory first.
		return new DirectoryInfo(path).Parent?.FullName;
	}

	/// <summary>
	/// Determines whether this instance [contains database directory] the specified directory.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Whether the directory contains a valid JADE installation.</returns>
	public static bool IsBaseDir(string? path)
	{
		// A base directory needs a bin child plus a deploy or system child.
		if (CheckExistsDirectory(path) && ContainsBinDir(path) && ContainsDbDir(path))
			return true;
		return false;
	}

	/// <summary>
	/// Determines whether this instance [is bin directory] the specified directory.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>Returns whether the directory is a bin directory.</returns>
	public static bool IsBinDir(string? path)
	{
		// A directory named "jadserv.exe" also satisfies this, because ChildExists accepts either
		// kind.
		if (CheckExistsDirectory(path))
			return ChildExists(path, "jadserv.exe");
		return false;
	}

	/// <summary>
	/// Moves the file (can be across drives or still rename as well)
	/// </summary>
	/// <param name="sourceFileName">The current file name.</param>
	/// <param name="destFileName">New file name.</param>
	public static void MoveFile(string sourceFileName, string destFileName)
	{
		// A missing source is a silent no-op, and other failures throw. File.Move does not
		// overwrite an existing destination.
		if (File.Exists(sourceFileName))
			File.Move(sourceFileName, destFileName);
	}

	/// <summary>
	/// Renames the file.
	/// </summary>
	/// <param name="sourceFileName">The current file name.</param>
	/// <param name="destFileName">New file name.</param>
	/// <returns>True or false</returns>
	public static bool RenameFile(string sourceFileName, string destFileName)
	{
		try
        {
			if (File.Exists(sourceFileName))
			{
				// An existing destination makes the move throw, so the method returns false.
				File.Move(sourceFileName, destFileName);
				return true;
			}
		}
		catch
		{
		}

		return false;
	}

	/// <summary>
	/// Renames the directory.
	/// </summary>
	/// <param name="sourceDirName">The source directory path.</param>
	/// <param name="destDirName">The destination directory path.</param>
	/// <returns>True or false</returns>
	public static bool RenameDirectory(string sourceDirName, string destDirName)
	{
		try
        {
			if (Directory.Exists(sourceDirName))
			{
				// Directory.Move cannot cross volumes. That case, or an existing destination,
				// returns false.
				Directory.Move(sourceDirName, destDirName);
				return true;
			}
		}
		catch
		{
		}

		return false;
	}

	/// <summary>
	/// Removes the read only attribute for a given file.
	/// </summary>
	/// <param name="filePath">The file path.</param>
	/// <returns>True or false</returns>
	public static bool FileRemoveReadOnlyAttribute(string filePath)
	{
		try
        {
			// Returns true for any existing file, whether or not the flag was set.
			if (File.Exists(filePath))
			{
				FileInfo file = new(filePath);
				if (file.IsReadOnly) file.IsReadOnly = false;
				return true;
			}
		}
		catch
		{
		}
		return false;
	}

	/// <summary>
	/// Deletes the file system info.
	/// </summary>
	/// <param name="fsi">The fsi.</param>
	public static void DeleteFileSystemInfo(FileSystemInfo fsi)
	{
		// Normal clears the read-only, hidden and system flags, and a read-only entry would
		// otherwise make Delete fail.
		fsi.Attributes = FileAttributes.Normal;
		if (fsi is DirectoryInfo di)
		{
			// Children are deleted first, because Delete without the recursive flag needs an empty
			// directory.
			foreach (var dirInfo in di.GetFileSystemInfos())
			{
				DeleteFileSystemInfo(dirInfo);
			}
		}
		fsi.Delete();
	}

	/// <summary>
	/// Determines whether [has files] the specified path.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>True or false</returns>
	public static bool HasFiles(string path)
	{
		try
		{
			var dir = new DirectoryInfo(path);
			// Counts only files at the top level, so a directory holding only subdirectories gives
			// false. Enumeration stops at the first file found.
			return dir.Exists && dir.EnumerateFiles().Any();
		}
		catch { }

		return false;
	}

	/// <summary>
	/// Gets the absolute path of the provided path
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>The absolute path, or the given path if it can't be resolved.</returns>
	public static string GetAbsolutePath(string path)
	{
		try
        {
			// Relative paths resolve against the current working directory. On failure the input
			// is returned unchanged.
			return Path.GetFullPath(path);
		}
		catch
		{
		}

		return path;
	}

	/// <summary>
	/// Gets the absolute path of the provided path
	/// </summary>
	/// <param name="path">The path.</param>
	/// <param name="basePath">The base path that relative paths are resolved against.</param>
	/// <returns>The absolute path, or the given path if it can't be resolved.</returns>
	public static string GetAbsolutePath(string path, string basePath)
	{
		try
		{
			// A rooted path makes Path.Combine ignore basePath. The Uri needs an absolute result,
			// so a relative basePath throws and the input is returned. For example, C:\a\b with
			// ..\c gives C:\a\c.
			return Path.GetFullPath(new Uri(Path.Combine(basePath, path)).LocalPath);
		}
		catch
		{
		}

		return path;
	}

	/// <summary>
	/// Returns the normalized file path when it already lies under the directory or when no
	/// directory is given. Otherwise the file name is moved into the directory. For example,
	/// D:\x\y.txt with C:\data gives C:\data\y.txt.
	/// </summary>
	public static string GetNormalizedChildPath(string filePath, string? directoryPath)
	{
		//first: normalize both paths:
		//- replace relative paths with full absolute paths
		//- remove any trailing dir separators
		//note: this handles any case, fwd and back slashes and relative paths to the same current working directory
		var normPath = NormalizePath(filePath);
		var nrmBasePath = directoryPath is null ? null : NormalizePath(directoryPath);

		//return the normalized file path if it is contained within the directory
		if (nrmBasePath is not null && normPath.StartsWith($"{nrmBasePath}{Path.DirectorySeparatorChar}",
				StringComparison.InvariantCultureIgnoreCase))
			return normPath;

		if (nrmBasePath is null)
			return normPath;

		//otherwise place the file name directly inside the directory
		var basename = Path.GetFileName(normPath);

		// If the rebased path is rejected, the normalized file path is returned.
		return GetChildPath(nrmBasePath, basename) ?? normPath;
	}

	/// <summary>
	/// True if the given filepath is directly contained within the directory.
	/// Will normalize all paths.
	/// </summary>
	/// <param name="filePath">The file path.</param>
	/// <param name="directoryPath">The directory path.</param>
	/// <returns>Whether the file path lies within the directory.</returns>
	public static bool IsInDirectory(string? filePath, string? directoryPath)
	{
		// Null or empty input gives false.
		if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(directoryPath))
			return false;

		var normPath = NormalizePath(filePath);
		var nrmBasePath = NormalizePath(directoryPath);
		// A file at any depth below the directory counts. The directory itself does not, because a
		// separator must follow it.
		return normPath.StartsWith($"{nrmBasePath}{Path.DirectorySeparatorChar}", StringComparison.InvariantCultureIgnoreCase);
	}

	/// <summary>
	/// For the given path try to transform it to an absolute, normalized path.
	/// It is a very light-weight normalization on user-specified paths in order to attempt
	/// to force all relative directories and UNC paths that point to the same current working
	/// directory work the same as absolute refs.
	/// </summary>
	/// <param name="path">User specified path to normalize</param>
	/// <returns>The absolute normalized path</returns>
	public static string NormalizePath(string? path)
	{
		//in order for the path normalization to work the directory must contain at least one segment
		string basePath = path ?? "";
		// Uri needs an absolute path, so relative input is made absolute first.
		if (!IsAbsoluteLocalPath(path))
			basePath = Path.GetFullPath(path);

		// Trailing separators are trimmed, so "C:/Data/" and "C:\Data" both give "C:\Data". A
		// drive root becomes "C:".
		return Path.GetFullPath(new Uri(basePath).LocalPath)
			.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
	}

	/// <summary>
	/// Determines whether the specified path is an absolute local path (e.g., "C:\").
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if the path is an absolute local path, otherwise false.</returns>
	public static bool IsAbsoluteLocalPath(string? path) => path is not null && path.Length >= 3 && (path.Substring(1, 2).Equals(":\\", StringComparison.InvariantCultureIgnoreCase) || path.Substring(1, 2).Equals(":/", StringComparison.InvariantCultureIgnoreCase));

	/// <summary>
	/// Determines whether the specified path is an absolute UNC path (e.g., "\\Server\Share").
	/// </summary>
	/// <param name="path">The path to check.</param>
	/// <returns>True if the path is an absolute UNC path, otherwise false.</returns>
	public static bool IsAbsoluteUNCPath(string? path) => path is not null && path.Length >= 3 && path.StartsWith(@"\\");

	/// <summary>
	/// Gets the file path in the specified directory based on the current file path.
	/// </summary>
	/// <param name="path">The original file path.</param>
	/// <param name="newDirectoryPath">The new directory path.</param>
	/// <returns>The new file path in the specified directory.</returns>
	public static string GetFilePathInDirectory(string path, string newDirectoryPath)
	{
		try
        {
			// Only the file name is kept, and the new directory is not checked for containment. On
			// failure the original path is returned.
			return Path.Combine(newDirectoryPath, Path.GetFileName(path));
		}
		catch { }

		return path;
	}

	#endregion
}
