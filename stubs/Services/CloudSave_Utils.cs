// Stands in for the cloud-save client's server protocol helpers: reply parsing, credential encryption.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public static class CloudSave_Utils
{
	private const string salt = "CloudSave_Local_Salt";

	/// <summary>
	/// "a=1,b=2" with separator ',' gives {a:1, b:2}. Only the first '=' splits, so base64 values
	/// keep their padding; parts without '=' are skipped.
	/// </summary>
	public static Dictionary<string, string> ParseKeysAssignedValues(string text, char separator)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		foreach (string part in text.Split(separator))
		{
			int eq = part.IndexOf('=');
			if (eq > 0)
				result[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
		}
		return result;
	}

	/// <summary>
	/// The text between the first "&lt;tag&gt;" and the "&lt;/tag&gt;" after it.
	/// </summary>
	public static bool GetValueInsideTag(string text, string tag, ref string value)
	{
		string[] values = GetValuesInsideTags(text, tag);
		if (values.Length == 0)
			return false;
		value = values[0];
		return true;
	}

	/// <summary>
	/// The value of a tag written as "&lt;tag=value&gt;".
	/// </summary>
	public static bool GetValueOfTag(string text, string tag, ref string value)
	{
		string open = "<" + tag + "=";
		int start = text.IndexOf(open, StringComparison.Ordinal);
		if (start < 0)
			return false;
		start += open.Length;
		int end = text.IndexOf('>', start);
		if (end < 0)
			return false;
		value = text.Substring(start, end - start);
		return true;
	}

	/// <summary>
	/// Every text between "&lt;tag&gt;" and the "&lt;/tag&gt;" after it, in order.
	/// </summary>
	public static string[] GetValuesInsideTags(string text, string tag)
	{
		string open = "<" + tag + ">";
		string close = "</" + tag + ">";
		List<string> values = new List<string>();
		int start = text.IndexOf(open, StringComparison.Ordinal);
		while (start >= 0)
		{
			start += open.Length;
			int end = text.IndexOf(close, start, StringComparison.Ordinal);
			if (end < 0)
				break;
			values.Add(text.Substring(start, end - start));
			start = text.IndexOf(open, end + close.Length, StringComparison.Ordinal);
		}
		return values.ToArray();
	}

	public static string AES_encrypt(string s)
	{
		return AES_encrypt(s, false);
	}

	/// <summary>
	/// Base64 of AES-CBC with a key and IV derived from the salt. The given code passes true only for
	/// the password and does not say what the flag selects; it is not used here.
	/// </summary>
	public static string AES_encrypt(string s, bool flag)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(salt));
			aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(salt));
			byte[] plain = Encoding.UTF8.GetBytes(s);
			return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV));
		}
	}

	/// <summary>
	/// Lower-case hex MD5 of s followed by the salt.
	/// </summary>
	public static string MD5_encryptWithSalt(string s)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s + salt))).ToLowerInvariant();
	}
}
