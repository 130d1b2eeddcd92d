// Stand-in for the Crosstales bad-word filter asset: Crosstales.BadWord.ManagerMask.
using System;

namespace Crosstales.BadWord
{
	[Flags]
	public enum ManagerMask
	{
		None = 0,
		BadWord = 1,
		DomainName = 2,
		Capitalization = 4,
		Punctuation = 8,
		All = 15
	}
}
