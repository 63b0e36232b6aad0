// Stands in for the CryptoPrefs plug-in (PlayerPrefs kept encrypted), written from the calls that src/ makes
// (Game.SaveData). Each value is kept in PlayerPrefs under a hash of its key, AES-encrypted with its kind
// (int, float, string), so that it reads back only as what it was saved as.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CryptoPrefs
{
	static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("CryptoPrefs"));

	static string HashKey(string key)
	{
		return "CryptoPrefs_" + Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key)));
	}

	static void Set(string key, string kind, string value)
	{
		using(Aes aes = Aes.Create())
		{
			aes.Key = Key;
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(kind + ":" + value);
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			byte[] data = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
			PlayerPrefs.SetString(HashKey(key), Convert.ToBase64String(data));
		}
	}

	// the saved value of that kind, or null
	static string Get(string key, string kind)
	{
		string stored = PlayerPrefs.GetString(HashKey(key), "");
		if(stored.Length == 0) return null;
		try
		{
			byte[] data = Convert.FromBase64String(stored);
			using(Aes aes = Aes.Create())
			{
				aes.Key = Key;
				byte[] iv = new byte[16];
				Buffer.BlockCopy(data, 0, iv, 0, 16);
				string plain = Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv));
				return plain.StartsWith(kind + ":") ? plain.Substring(kind.Length + 1) : null;
			}
		}
		catch(Exception)
		{
			return null;
		}
	}

	public static void SetInt(string key, int value)
	{
		Set(key, "i", value.ToString(CultureInfo.InvariantCulture));
	}

	public static int GetInt(string key, int defaultValue)
	{
		string v = Get(key, "i");
		return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
	}

	public static void SetFloat(string key, float value)
	{
		Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key, float defaultValue)
	{
		string v = Get(key, "f");
		return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
	}

	public static void SetString(string key, string value)
	{
		Set(key, "s", value ?? "");
	}

	public static string GetString(string key, string defaultValue)
	{
		return Get(key, "s") ?? defaultValue;
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(HashKey(key));
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(HashKey(key));
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
