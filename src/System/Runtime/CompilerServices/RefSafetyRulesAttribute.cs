using System;

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Carries the ref safety rules version for the compiler.
	/// </summary>
	[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
	internal sealed partial class RefSafetyRulesAttribute : Attribute
	{
		public readonly int Version;

		public RefSafetyRulesAttribute(int version)
		{
			// The version number is stored as passed, with no range check.
			Version = version;
		}
	}
}
