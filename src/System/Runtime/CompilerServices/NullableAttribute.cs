/*
 * Stores nullable annotation flags in one byte array: the array given to the first constructor, or
 * a one-element array built from the single flag given to the second.
 */
using System;

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Carries nullable annotation flags for the compiler.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableAttribute : Attribute
	{
		public readonly byte[] NullableFlags;

		public NullableAttribute(byte[] flags)
		{
			// The array is kept by reference, not copied, so later changes to the caller's array
			// show through NullableFlags.
			NullableFlags = flags;
		}

		public NullableAttribute(byte flag)
		{
			NullableFlags = new byte[1]
			{
				flag
			};
		}
	}
}
