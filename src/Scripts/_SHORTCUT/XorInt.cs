/*
 * Keeps an int as its value XORed with a random per-instance key, so rawValue differs from the
 * real number, and value decodes it because (x^k)^k = x. Implicit conversions let instances be
 * used in place of int.
 */
using System;

/// <summary>
/// XOR式で整数をデータ保持するクラス
/// </summary>
public class XorInt
{
	// Member

	// 鍵
	private int key;
	// データ値
	public int rawValue {
		get;
		private set;
	}

	// Accessor

	/// <summary>
	/// 値を取得
	/// </summary>
	public int value {
		get {
			return Xor(rawValue);
		}
		set {
			rawValue = Xor(value);
		}
	}

	// Function

	/// <summary>
	/// 暗号化を行う
	/// </summary>
	/// <returns>暗号化済み整数</returns>
	/// <param name="x">暗号化前整数</param>
	private int Xor(int x)
	{
		return x ^ key;
	}

	// Constructor

	public XorInt()
		: this(0)
	{
	}

	public XorInt(int value)
	{
		// The key must exist before encoding; each instance gets a fresh 32-bit key from the
		// cryptographic generator.
		GenerateKey();
		rawValue = Xor(value);
	}

	private void GenerateKey()
	{
		var bytes = new byte[4];
		new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(bytes);

		key = BitConverter.ToInt32(bytes, 0);
	}


	public override string ToString()
	{
		return value.ToString();
	}
	public string ToString( string format )
	{
		return value.ToString( format );
	}
	public string ToString( IFormatProvider provider )
	{
		return value.ToString( provider );
	}
	public string ToString( String format, IFormatProvider provider )
	{
		return value.ToString( format, provider );
	}
	public static implicit operator int( XorInt xor )
	{
		return xor.value;
	}
	public static implicit operator XorInt( int val )
	{
		// Each conversion from int creates a new instance with a new key rather than updating an
		// existing one.
		return new XorInt( val );
	}
}
