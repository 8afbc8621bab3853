namespace BrasaTec.Common.FileIO
{
    /// <summary>
    /// The running application.
    /// </summary>
    public static class ApplicationX
    {
        /// <summary>
        /// The full path of the running .exe, whose folder holds the default INI file.
        /// </summary>
        public static string ExecutablePath => IoUtil.AssemblyPath;
    }
}
