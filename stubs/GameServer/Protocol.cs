// Stand-in for the game's server: the wire format that the client (AbstractNetworkAction, SimpleHash) reads
// and writes. Requests: the form field `data` is RJ128 (AES, CBC, PKCS7) of the JSON text, in Base64. Answers,
// by the client's version: from 1.5.5 Base64 of RJ128 of gzip; from 1.1.6 RJ256 of gzip; from 1.1.1 gzip of
// RJ256; before that gzip of Base64 of RJ256 (RJ256: Rijndael with a 256-bit block). Each answer carries the
// checksum headers whose names the client decodes from its own constants.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace GameServer
{
	public static class Protocol
	{
		public const string DEFAULT_KEY = "YOUR_DEFAULT_NETWORK_KEY_32CHARS";
		public const string IV256 = "YOUR_32_CHARACTER_INIT_VECTOR_00";
		public const string IV128 = "YOUR_16CHAR_IV00";

		public const int NO_BASE64_VERSION = 111;
		public const int REVISED_COMPRESS = 116;
		public const int REVISED_CRYPT = 155;

		// The client's version name without its dots, as the client compares it.
		public static int VersionNumber(string version)
		{
			return Convert.ToInt32(version.Replace(".", string.Empty));
		}

		// The request's JSON text, or null when this key does not decrypt it.
		public static string DecryptRequest(string key, string base64)
		{
			try
			{
				byte[] data = Convert.FromBase64String(base64);
				using (Aes aes = Rj128(key))
				{
					string text = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
					return text.TrimStart().StartsWith("{") ? text : null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static byte[] EncodeAnswer(int version, string key, string json)
		{
			byte[] text = Encoding.UTF8.GetBytes(json);
			if (version >= REVISED_CRYPT)
			{
				byte[] zipped = Gzip(text);
				using (Aes aes = Rj128(key))
				{
					return Encoding.ASCII.GetBytes(Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(zipped, 0, zipped.Length)));
				}
			}
			if (version >= REVISED_COMPRESS)
			{
				return Rj256(key, Gzip(text));
			}
			if (version >= NO_BASE64_VERSION)
			{
				return Gzip(Rj256(key, text));
			}
			return Gzip(Encoding.ASCII.GetBytes(Convert.ToBase64String(Rj256(key, text))));
		}

		// The two headers the client checks: the transformed MD5 of the body and the ID made from it.
		public static Dictionary<string, string> ChecksumHeaders(byte[] body)
		{
			byte[] hash;
			using (MD5 md5 = MD5.Create())
			{
				hash = md5.ComputeHash(body);
			}
			string hex = string.Concat(hash.Select(b => b.ToString("x2")));
			string checksum = hex.Substring(16, 8) + Reverse(hex.Substring(8, 8)) + hex.Substring(0, 8) + Reverse(hex.Substring(24, 8));
			string id = Convert.ToBase64String(hash).Replace("+", string.Empty).Replace("=", string.Empty).Replace("/", string.Empty);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers[HeaderName("9ONRj0CGgrmCxNfr", 9425378, 0)] = checksum;
			headers[HeaderName("xczS7oCJxyoa5ug0UE5K8KrH", 3472331, 0)] = id;
			return headers;
		}

		// The client's way of decoding a header name: its constant XOR the bytes of a seeded (Mono) Random.
		private static string HeaderName(string encoded, int seed, int cut)
		{
			byte[] b = Convert.FromBase64String(encoded);
			byte[] k = new byte[b.Length];
			System.Random rand = new System.Random(seed);
			rand.Next();
			rand.Next();
			rand.NextBytes(k);
			byte[] d = new byte[b.Length];
			for (int i = 0; i < b.Length; i++) d[i] = (byte)(b[i] ^ k[i]);
			string s = Encoding.ASCII.GetString(d);
			return s.Remove(s.Length - cut);
		}

		private static string Reverse(string s)
		{
			return new string(s.Reverse().ToArray());
		}

		private static Aes Rj128(string key)
		{
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Encoding.UTF8.GetBytes(key);
			aes.IV = Encoding.UTF8.GetBytes(IV128);
			return aes;
		}

		private static byte[] Rj256(string key, byte[] data)
		{
			PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
			cipher.Init(true, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(key)), Encoding.UTF8.GetBytes(IV256)));
			return cipher.DoFinal(data);
		}

		private static byte[] Gzip(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				{
					gz.Write(data, 0, data.Length);
				}
				return ms.ToArray();
			}
		}
	}
}
