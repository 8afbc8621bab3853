namespace BrasaTec.Common.FileIO
{
	/// <summary>
	/// Ini file.
	/// </summary>
	public class IniFile
	{
		/// <summary>
		/// The ini file path.
		/// </summary>
		public readonly string IniFilePath; // There is no way to set this after object creation.

		/// <summary>
		/// Initializes a new instance of the <see cref="BrasaTec.Common.FileIO.IniFile"/> class.
		/// </summary>
		/// <param name="path">Path.</param>
		public IniFile(string path)
		{
			// The path is kept as given and passed on to every call; nothing checks it here.
			IniFilePath = path;
		}

		/// <summary>
		/// Inis the delete section contents.
		/// </summary>
		/// <param name="section">Section.</param>
		public void IniDeleteSectionContents(string section)
		{
			IniStatic.IniDeleteSectionContents(section, IniFilePath);
		}

		/// <summary>
		/// Inis the delete value.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		public void IniDeleteValue(string section, string key)
		{
			IniStatic.IniDeleteValue(section, key, IniFilePath);
		}

		/// <summary>
		/// Inis the is default or empty value.
		/// </summary>
		/// <returns><c>true</c>, if is default or empty value was inied, <c>false</c> otherwise.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		public bool IniIsDefaultOrEmptyValue(string section, string key)
		{
			// The empty check runs first; a key that is missing reads as empty, so it returns true
			// without the second read.
			return IniIsEmptyValue(section, key) || IniIsDefaultValue(section, key);
		}

		/// <summary>
		/// Inis the is default value.
		/// </summary>
		/// <returns><c>true</c>, if is default value was inied, <c>false</c> otherwise.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		public bool IniIsDefaultValue(string section, string key)
		{
			// A missing key is treated as default, since the default keyword is what the read
			// returns then.
			return IniStatic.IniIsDefaultValue(section, key, IniFilePath);
		}

		/// <summary>
		/// Inis the is empty value.
		/// </summary>
		/// <returns><c>true</c>, if is empty value was inied, <c>false</c> otherwise.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		public bool IniIsEmptyValue(string section, string key)
		{
			return IniStatic.IniIsEmptyValue(section, key, IniFilePath);
		}

		/// <summary>
		/// Inis the read value.
		/// </summary>
		/// <returns>The read value.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public string IniReadValue(string section, string key, string defaultValue)
		{
			// Values are trimmed, so leading and trailing spaces in the file are lost.
			return IniStatic.IniReadValue(section, key, defaultValue, IniFilePath);
		}

		/// <summary>
		/// Inis the read value.
		/// </summary>
		/// <returns><c>true</c>, if read value was inied, <c>false</c> otherwise.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public bool IniReadValue(string section, string key, bool defaultValue)
		{
			// A value that does not convert to bool gives back the default instead of throwing.
			return IniStatic.IniReadValue(section, key, defaultValue, IniFilePath);
		}

		/// <summary>
		/// Inis the read value.
		/// </summary>
		/// <returns>The read value.</returns>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public int IniReadValue(string section, string key, int defaultValue)
		{
			// A value that does not convert to int gives back the default instead of throwing.
			return IniStatic.IniReadValue(section, key, defaultValue, IniFilePath);
		}

		/// <summary>
		/// Inis the write value.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void IniWriteValue(string section, string key, string value)
		{
			IniStatic.IniWriteValue(section, key, value, IniFilePath);
		}

		/// <summary>
		/// Inis the write value.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void IniWriteValue(string section, string key, bool value)
		{
			IniStatic.IniWriteValue(section, key, value, IniFilePath);
		}

		/// <summary>
		/// Inis the write value.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void IniWriteValue(string section, string key, int value)
		{
			IniStatic.IniWriteValue(section, key, value, IniFilePath);
		}
	}
}
