/*
 * Reads version facts from a file on disk: the version-resource fields, plus, for managed
 * assemblies, the assembly version, runtime version and target framework from metadata. Every
 * method first checks that the path names an existing file, and every method swallows any
 * exception. So each returns an empty string rather than throwing for a missing file, an
 * unreadable file, or a file with no managed metadata. The methods share no state; each call reads
 * or loads the file on its own.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using BrasaTec.Common.Extension;

namespace BrasaTec.Common.DotNet
{
    public class DotNetDLLVersion
    {
        /// https://learn.microsoft.com/en-us/dotnet/api/system.diagnostics.fileversioninfo
        public string FileVersion (string path)
        {
            try
            {
                // FileVersion is null when the file carries no version resource, and the ?? turns
                // that into an empty string.
                return
                    (path.CheckExistsFile())
                    ? (FileVersionInfo.GetVersionInfo(path).FileVersion ?? string.Empty)
                    : string.Empty
                ;
            }
            catch
            {}
            return string.Empty;
        }

        public string ProductVersion (string path)
        {
            try
            {
                return
                    (path.CheckExistsFile())
                    ? (FileVersionInfo.GetVersionInfo(path).ProductVersion ?? string.Empty)
                    : string.Empty
                ;
            }
            catch
            {}
            return string.Empty;
        }

        /// https://learn.microsoft.com/en-us/dotnet/api/system.reflection.assembly
        public string AssemblyVersion(string path)
        {
            try
            {
                if (!path.CheckExistsFile())
                {
                    return string.Empty;
                }
                return Assembly.ReflectionOnlyLoadFrom(path)?.GetName().Version?.ToString(4) ?? string.Empty;
            }
            catch
            {}
            return string.Empty;
        }

        public string AssemblyImageRuntimeVersion (string path)
        {
            try
            {
                if (!path.CheckExistsFile())
                {
                    return string.Empty;
                }
                Assembly assembly = Assembly.ReflectionOnlyLoadFrom(path);
                // ImageRuntimeVersion is the runtime version recorded in the file header, a string
                // such as "v4.0.30319".
                return (assembly is null) ? string.Empty : assembly.ImageRuntimeVersion;
            }
            catch
            {}
            return string.Empty;
        }

        public string AssemblyTargetFramework(string path)
        {
            /// https://learn.microsoft.com/en-us/dotnet/api/system.reflection.customattributedata.namedarguments
            try
            {
                if (!path.CheckExistsFile())
                {
                    return string.Empty;
                }
                Assembly assembly = Assembly.ReflectionOnlyLoadFrom(path);
                // Scans every assembly-level attribute and returns the first named argument called
                // FrameworkDisplayName, ignoring case. A TargetFrameworkAttribute with
                // FrameworkDisplayName ".NET Framework 4.8" yields ".NET Framework 4.8". If there
                // is no such argument, or its value is null, the result is empty.
                foreach (CustomAttributeData customAttributeData in assembly.GetCustomAttributesData())
                {
                    if (customAttributeData.NamedArguments != null)
                    {
                        foreach (CustomAttributeNamedArgument customAttributeNamedArgument in customAttributeData.NamedArguments)
                        {
                            if (customAttributeNamedArgument.MemberInfo.Name.Equals("FrameworkDisplayName", StringComparison.InvariantCultureIgnoreCase))
                            {
                                return customAttributeNamedArgument.TypedValue.Value?.ToString() ?? string.Empty;
                            }
                        }
                    }
                }
            }
            catch
            {}
            return string.Empty;
        }

    }

}
