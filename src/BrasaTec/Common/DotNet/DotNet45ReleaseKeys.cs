using System;

namespace BrasaTec.Common.DotNet
{
	/// <summary>
	/// Enum containing all .Net 4.5 ReleaseKey values as defined at:
	/// https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx#net_b
	/// </summary>
	public enum DotNet45ReleaseKeys
	{
		ReleaseKey450 = 378389,
		ReleaseKey451 = 378675,
		ReleaseKey452 = 379893,
		/// <summary>
		/// Values are the lowest release number of each version, so a found number at or above one
		/// means that version or later.
		/// </summary>
		ReleaseKey460 = 393295,
		ReleaseKey461 = 394254,
		ReleaseKey462 = 394802,
		ReleaseKey470 = 460798,
		ReleaseKey471 = 461308,
		ReleaseKey472 = 461808,
		ReleaseKey480 = 528040,
		ReleaseKey481 = 533320
	}
}
