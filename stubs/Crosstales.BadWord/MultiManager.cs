// Stand-in for the Crosstales bad-word filter asset: Crosstales.BadWord.MultiManager.
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
	// BadWord: a small built-in English list, whole words, any case; matches are masked with '*'.
	// Punctuation: a run of 3 or more of the same punctuation character is found and cut to 2.
	// Other masks are not filtered. sources are ignored: the built-in list is the only source.
	public static class MultiManager
	{
		static readonly Regex badWords = new Regex(
			@"\b(?:idiot|stupid|moron|damn|crap|bastard|bitch|shit|fuck|fucking|ass|asshole|dick)\b",
			RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		static readonly Regex punctuationRun = new Regex(@"([\p{P}\p{S}])\1{2,}", RegexOptions.CultureInvariant);

		public static bool Contains(string text, ManagerMask mask, string[] sources)
		{
			if (string.IsNullOrEmpty(text)) return false;
			if ((mask & ManagerMask.BadWord) != 0 && badWords.IsMatch(text)) return true;
			if ((mask & ManagerMask.Punctuation) != 0 && punctuationRun.IsMatch(text)) return true;
			return false;
		}

		public static string ReplaceAll(string text, ManagerMask mask, string[] sources)
		{
			if (string.IsNullOrEmpty(text)) return text;
			if ((mask & ManagerMask.Punctuation) != 0)
				text = punctuationRun.Replace(text, m => m.Value.Substring(0, 2));
			if ((mask & ManagerMask.BadWord) != 0)
				text = badWords.Replace(text, m => new string('*', m.Length));
			return text;
		}
	}
}
