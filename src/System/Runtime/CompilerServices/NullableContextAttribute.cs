using System;

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Carries the default nullable context flag for the compiler.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableContextAttribute : Attribute
	{
		public readonly byte Flag;

		public NullableContextAttribute(byte flag)
		{
			// Stores the one flag that applies to members without their own nullable attribute.
			Flag = flag;
		}
	}
}
