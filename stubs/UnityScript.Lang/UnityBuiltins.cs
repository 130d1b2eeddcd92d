// Stand-in for the UnityScript runtime library (UnityScript.Lang.dll): UnityScript.Lang.UnityBuiltins.
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		// Decimal integer with optional sign, as int.Parse; anything else throws FormatException.
		public static int parseInt(string value) { return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture); }
		public static int parseInt(float value) { return (int)value; }
		public static int parseInt(int value) { return value; }
	}
}
