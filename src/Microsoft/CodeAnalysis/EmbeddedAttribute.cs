using System;

namespace Microsoft.CodeAnalysis
{
	/// <summary>
	/// Marks a type as embedded for the compiler.
	/// </summary>
	internal sealed class EmbeddedAttribute : System.Attribute
	{
	}
}
