using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// 通信データの暗号化(Rijndael)・圧縮(gzip)・ハッシュ
/// RJ128 はブロック長128bit(AES), RJ256 はブロック長256bitのRijndael. いずれもCBC, PKCS7パディング.
/// </summary>
public class SimpleHash
{
	// RJ128(AES)で暗号化してBase64文字列にする
	public static string EncryptRJ128(string key, string iv, string text)
	{
		return Convert.ToBase64String(EncryptRJ128(key, iv, Encoding.UTF8.GetBytes(text)));
	}

	public static byte[] EncryptRJ128(string key, string iv, byte[] data)
	{
		using (Aes aes = createRJ128(key, iv))
		{
			return aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
		}
	}

	// Base64文字列のバイト列をRJ128(AES)で復号する
	public static byte[] DecryptRJ128Base64Byte(string key, string iv, byte[] base64Bytes)
	{
		byte[] data = Convert.FromBase64String(Encoding.ASCII.GetString(base64Bytes));
		using (Aes aes = createRJ128(key, iv))
		{
			return aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
		}
	}

	public static byte[] DecryptRJ256Byte(string key, string iv, byte[] data)
	{
		return rijndael256(false, key, iv, data);
	}

	public static string DecryptRJ256(string key, string iv, string base64Text)
	{
		return Encoding.UTF8.GetString(rijndael256(false, key, iv, Convert.FromBase64String(base64Text)));
	}

	public static string DecryptRJ256WithoutBase64(string key, string iv, byte[] data)
	{
		return Encoding.UTF8.GetString(rijndael256(false, key, iv, data));
	}

	public static string GzDecompress(byte[] data)
	{
		return Encoding.UTF8.GetString(GzDecompressByte(data));
	}

	public static byte[] GzDecompressByte(byte[] data)
	{
		using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
		using (MemoryStream ms = new MemoryStream())
		{
			gz.CopyTo(ms);
			return ms.ToArray();
		}
	}

	public static string GetMd5Hash(string text)
	{
		byte[] hash;
		return GetMd5Hash(Encoding.UTF8.GetBytes(text), out hash);
	}

	// MD5の16進文字列. hashに生のハッシュ値を返す
	public static string GetMd5Hash(byte[] data, out byte[] hash)
	{
		using (MD5 md5 = MD5.Create())
		{
			hash = md5.ComputeHash(data);
		}
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}

	private static Aes createRJ128(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = Encoding.UTF8.GetBytes(iv);
		return aes;
	}

	private static byte[] rijndael256(bool encrypt, string key, string iv, byte[] data)
	{
		PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
		cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(key)), Encoding.UTF8.GetBytes(iv)));
		return cipher.DoFinal(data);
	}
}
