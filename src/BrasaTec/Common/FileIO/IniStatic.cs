using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using BrasaTec.Common.Extension;

namespace BrasaTec.Common.FileIO
{
	#region Main Ini Class

	/// <summary>
	/// Ini static.
	/// </summary>
	public static class IniStatic
	{
		#region Read

		/// <summary>
		/// Reads the INI file and returns the value of a line designated
		/// by the section and the key that comes immediately after the
		/// section.
		/// EXAMPLE: [Section] Key = Value
		/// </summary>
		/// <returns>The ini read value.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <param name="iniPath">Ini path.</param>
		public static string IniReadValue(
			string section,
			string key,
			string defaultValue,
			string iniPath)
		{
			// The buffer is 10240 characters; a longer value is cut to fit by the system call.
			StringBuilder buffer = new StringBuilder(STRINGBUILDER_CAPACITY);

			PInvokeIni.GetPrivateProfileString(
				section,
				key,
				defaultValue,
				buffer, buffer.Capacity,
				iniPath
			);

			return buffer.ToString().Trim();
		}

		/// <summary>
		/// Reads the INI file and returns the value of a line designated
		/// by the section and the key that comes immediately after the
		/// section.
		/// Then converts the value to an INVARIANT STRING of type T.
		/// EXAMPLE: [Section] Key = Value
		/// </summary>
		/// <returns>The ini read value.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <param name="iniPath">Ini path.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T IniReadValue<T>(string section, string key, T defaultValue, string iniPath)
		{
			// The default is turned into text so a missing key reads back as the default before
			// conversion.
			string value = IniReadValue(section, key, string.Format("{0}", defaultValue), iniPath);

			T result;
			try
			{
				result = value.ConvertFromInvariantString<T>();
				// A null conversion result is swapped for the default.
				result = (result != null) ? result : defaultValue;
			}
			catch
			{
				result = defaultValue;
			}
			return result;
		}

		#endregion
		#region Write

		/// <summary>
		/// Writes a [Section] Key = Value pair to the INI file.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="iniPath">Ini path.</param>
		public static void IniWriteValue(string section, string key, string value, string iniPath)
		{
			PInvokeIni.WritePrivateProfileString(section, key, value, iniPath);
		}

		/// <summary>
		/// Converts the generic value to an INVARIANT STRING.
		/// SPECIAL NOTE: If the converted value is null,
		/// the line is deleted from the INI file.
		/// Deleting the line can be more effective than making an empty entry
		/// because having an empty line could potentially overwrite a previously set default value
		/// in the application that is using the .ini file.
		/// Writes a [Section] Key = Value pair to the INI file.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="iniPath">Ini path.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void IniWriteValue<T>(string section, string key, T value, string iniPath)
		{
			// A null converted string deletes the key instead of writing an empty one.
			IniWriteValue(section, key, value.ConvertToInvariantString(), iniPath);
		}

		/// <summary>
		/// Deletes a [Section] Key = Value pair from the INI File.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="iniPath">Ini path.</param>
		public static void IniDeleteValue(string section, string key, string iniPath)
		{
			// Passing null as the value removes the key line from the section.
			PInvokeIni.WritePrivateProfileString(section, key, null, iniPath);
		}

		#endregion
		#region Empty

		/// <summary>
		/// Deterimines whether the section key does not exist, is null, or evaluates
		/// as empty in the INI file path specified.
		/// </summary>
		/// <returns><c>true</c>, if is empty value was inied, <c>false</c> otherwise.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="iniPath">Ini path.</param>
		public static bool IniIsEmptyValue(string section, string key, string iniPath)
		{
			// A missing key reads as an empty string, so it counts as empty.
			return string.IsNullOrEmpty(IniReadValue(section, key, string.Empty, iniPath));
		}

		#endregion
		#region Default

		/// <summary>
		/// Determines whether the section key equals &quot;&lt;default&gt;&quot; or
		/// equals the word &quot;default&quot; in the INI path specified.
		/// </summary>
		/// <returns><c>true</c>, if value is default was inied, <c>false</c> otherwise.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="iniPath">Ini path.</param>
		public static bool IniIsDefaultValue(string section, string key, string iniPath)
		{
			// A missing key reads back as the keyword itself, so it counts as default.
			return IniValueIsDefault(IniReadValue(section, key, DefaultKeyword, iniPath));
		}

		/// <summary>
		/// Determines whether the section key is equal to
		/// &quot;&lt;default&gt;&quot; or &quot;default&quot;
		/// </summary>
		/// <returns><c>true</c> if the value argument equals the word
		/// &quot;default&quot; in any upper or lower case
		/// combination, or if it equals the phrase
		/// &quot;&lt;default&gt;&quot; exactly. Built for stating intent when setting
		/// a default in an INI file is preferred over
		/// deleting the line completely. Stating intent is different from having
		/// a blank line in the INI file.
		/// <c>false</c> otherwise.
		/// </returns>
		/// <param name="value">Value.</param>
		internal static bool IniValueIsDefault(string value)
		{
			// Matches the keyword form or the word in any letter case.
			return
				value.IsDefault() ||
				value.EqualsI(DefaultWord);
		}

		/// <summary>
		/// Updates an empty or default key value to whatever the
		/// specified minimum value is in the ini file specified.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="minimumValue">Minimum value.</param>
		/// <param name="iniPath">Ini path.</param>
		public static void IniUpdateMinimumValue(string section, string key, string minimumValue, string iniPath)
		{
			// A missing key reads as the keyword, so it is written with the minimum value.
			string value = IniReadValue(section, key, DefaultKeyword, iniPath);

			bool valueIsDefault = IniValueIsDefault(value);

			if (valueIsDefault)
			{
				IniWriteValue(section, key, minimumValue, iniPath);
				return;
			}

			string result = value.GetMemoryMinimum(minimumValue);

			// Only writes when the value changed, so the file is left alone if already at or above
			// the minimum.
			if (value != result)
			{
				IniWriteValue(section, key, result, iniPath);
			}
		}

		/// <summary>
		/// Updates an empty or default key value to whatever the
		/// specified default is in the ini file specified.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <param name="iniPath">Ini Path.</param>
		public static void IniUpdateDefaultValue(string section, string key, string defaultValue, string iniPath)
		{
			// A present value that is neither empty nor a default marker is left as it is.
			string value = IniReadValue(section, key, DefaultKeyword, iniPath);
			if (value.Length <= 0 || IniValueIsDefault(value))
			{
				IniWriteValue(section, key, defaultValue, iniPath);
			}
		}

		#endregion
		#region Sections

		/// <summary>
		/// Iniate the Get sections.
		/// </summary>
		/// <returns>The get sections.</returns>
		/// <param name="iniPath">Ini path.</param>
		public static string[] IniGetSections(string iniPath)
		{
			// A file that cannot be read gives no sections rather than an error.
			var contentsArray = iniPath.FileContentsAsStrings(true) ?? new string[] { };
			
			List<string> sections = new List<string>();
			
			foreach (var contents in contentsArray)
			{
				string line = contents.Trim();
				if (line.Length <= 0)
					continue;
				if (!line.StartsWithI("["))
					continue;
				if (!line.ContainsI("]"))
					continue;
				var startIndex = line.IndexOfI("[");
				if (startIndex < 0)
					continue;
				startIndex++;
				var endIndex = line.IndexOfI("]");
				if (startIndex < 0)
					continue;
				if (endIndex < 0)
					continue;
				// Empty brackets like "[]" are skipped because the end must come after the start.
				if (!(endIndex > startIndex))
					continue;
				var sectionName = line.Substring(startIndex, endIndex - startIndex);
				// Names of only spaces are dropped, but other names are kept untrimmed.
				if (sectionName.Trim().Length <= 0)
					continue;
				sections.Add(sectionName);
			} // end of foreach
			return sections.ToArray();
		}

		/// <summary>
		/// Gets the ini section.
		/// </summary>
		/// <returns>The get section.</returns>
		/// <param name="section">Section.</param>
		/// <param name="iniPath">Ini path.</param>
		public static string IniGetSection(string section, string iniPath)
		{
			string contents = iniPath.FileContentsAsString(true) ?? string.Empty;
			return IniGetSectionInString(section, contents);
		}

		/// <summary>
		/// Iniate the Get section from string.
		/// </summary>
		/// <returns>The get section from string.</returns>
		/// <param name="section">Section.</param>
		/// <param name="contents">Contents.</param>
		public static string IniGetSectionInString(
			string section, 
			string contents)
		{
			if (string.IsNullOrEmpty(contents))
			{
				return string.Empty;
			}
			// The match ignores case, and the first occurrence wins, even inside a value.
			int startIndex = contents.IndexOf(
				value: '[' + section + ']',
				comparisonType: StringComparison.InvariantCultureIgnoreCase);
			if (startIndex < 0)
			{
				return string.Empty;
			}
			// The section ends at the next '[', wherever it appears, or runs to the end of the
			// text.
			int endIndex = contents.IndexOfAny(
				anyOf: "[".ToCharArray(),
				startIndex: startIndex + 1);
			if (endIndex <= startIndex)
			{
				return contents.Substring(startIndex);
			}
			return contents.Substring(
				startIndex, 
				endIndex - startIndex);
		}

		#endregion
		#region Fix

		/// <summary>
		/// Updates the blank space before lines for section headers
		/// in the specified ini file.
		/// </summary>
		/// <returns><c>true</c>, if ini spacing was updated, <c>false</c> otherwise.</returns>
		/// <param name="iniFilePath">Ini file path.</param>
		public static bool UpdateIniSpacing(string iniFilePath)
		{
			try
			{
				if (!iniFilePath.CheckExistsFile())
				{
					if (!iniFilePath.GetParentDirectory()
					                .CheckExistsDirectory())
					{
						iniFilePath.GetParentDirectory()
						           .CreateDirectory();
					}
					iniFilePath.CreateFile();
				}
				// The file is read and written back in its own encoding: the one its byte order mark
				// shows, else the system's ANSI code page that the profile calls use. GetString keeps
				// a mark as U+FEFF, so GetBytes writes it back only where the file had one.
				byte[] bytes = File.ReadAllBytes(iniFilePath);
				Encoding encoding;
				using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.Default, true))
				{
					reader.Peek();
					encoding = reader.CurrentEncoding;
				}
				var contents = encoding.GetString(bytes);

				var result = contents;
				// The three replaces collapse blank lines before a header and then add exactly
				// one: "a\r\n\r\n\r\n[" ends as "a\r\n\r\n[".
				result = result.Replace("\r\n\r\n[", "\r\n[");
				result = result.Replace("\r\n[", "\r\n\r\n[");
				result = result.Replace("\r\n\r\n\r\n[", "\r\n\r\n[");

				// Returns true when nothing needs changing, without touching the file.
				if (contents.EqualsI(result))
				{
					return true;
				}

				//
				// In the event that this function added a line where it was not meant to go, add a backup here.
				//

				iniFilePath.CreateBackup();
				// Up to five tries with 100 ms waits, about half a second in all, before giving up
				// and returning false.
				for (int attempt = 0; attempt < 5; attempt++)
				{
					//
					// Only attempt to over-write if the file does not already match our template.
					//
					try
					{
						File.WriteAllBytes(iniFilePath, encoding.GetBytes(result));
						return true;
					}
					catch (Exception)
					{ // Some special cases cause permissions errors.
						
					}
					Thread.Sleep(100);
				}

				// Ignore errors.
			}
			catch
			{
			}
			// Every failure, including missing folders that cannot be made, ends here as false.
			return false;
		}
		#endregion
		#region Section Deleting

		/// <summary>
		/// Deletes all key value lines in the specified section in the specified INI file path.
		/// Does not delete comment lines if there are any.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="path">Path.</param>
		public static void IniDeleteSectionContents(string section, string path)
		{
			// Works from the text of the section, so lines after the next '[' are not touched.
			var contents = IniGetSection(section, path);
			if (contents.Length <= 0)
			{
				return;
			}
			var splitContents = contents.Split(
				separator: "\r\n".ToCharArray(),
				options: StringSplitOptions.RemoveEmptyEntries);

			foreach (var line in splitContents)
			{
				var currentLine = line.Trim();
				if (currentLine.Length <= 0)
					continue;
				// Lines with no '=' are kept, which leaves comments and the header line in place.
				if (!currentLine.ContainsI("="))
					continue;
				// A line starting with '=' drops the empty part, so its value is taken as the key.
				var kv = currentLine.Split(
					separator: "=".ToCharArray(),
					options: StringSplitOptions.RemoveEmptyEntries);
				// A line made only of '=' has no part at all.
				if (kv.Length <= 0)
					continue;
				var key = kv[0].Trim();
				IniDeleteValue(section, key, path);
			} // end of foreach
		}

		#endregion
		#region Flags

		/// <summary>
		/// The string builder capacity.
		/// </summary>
		private const int STRINGBUILDER_CAPACITY = 10240;
		/// <summary>
		/// The default word.
		/// </summary>
		private const string DefaultWord = "default";
		/// <summary>
		/// The default keyword.
		/// </summary>
		private const string DefaultKeyword = "<default>";

		#endregion
	}

	#endregion
	#region Ini P/Invoke Class

	/// <summary>
	/// P/Invoke ini.
	/// </summary>
	public class PInvokeIni
	{
		/// <summary>
		/// The kernel32.
		/// </summary>
		public const string Kernel32 = "kernel32.dll";

		/// <summary>
		/// Writes the ini.
		/// </summary>
		/// <returns>The private profile string.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="val">Value.</param>
		/// <param name="filePath">File path.</param>
		[System.Runtime.InteropServices.DllImport(Kernel32, EntryPoint = "WritePrivateProfileString", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
		public static extern UInt32 WritePrivateProfileString(string section, string key, string val, string filePath);

		/// <summary>
		/// Gets the ini.
		/// </summary>
		/// <returns>The private profile string.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="def">Def.</param>
		/// <param name="retVal">Ret value.</param>
		/// <param name="size">Size.</param>
		/// <param name="filePath">File path.</param>
		[System.Runtime.InteropServices.DllImport(Kernel32, EntryPoint = "GetPrivateProfileString", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
		public static extern UInt32 GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
	}

	#endregion
}
