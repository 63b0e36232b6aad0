/// <summary>
/// ダウンロードしたPNGの検査(シグネチャとチャンクの並び、IENDまで揃っているか)
/// </summary>
public static class PngChecker
{
	public enum Error
	{
		None = 0,
		Signature = 1,
		Chunk = 2,
		NoEnd = 3,
	}

	private static readonly byte[] SIGNATURE = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

	public static int CheckValidPng(byte[] bytes)
	{
		if (bytes == null || bytes.Length < SIGNATURE.Length)
		{
			return (int)Error.Signature;
		}
		for (int i = 0; i < SIGNATURE.Length; i++)
		{
			if (bytes[i] != SIGNATURE[i])
			{
				return (int)Error.Signature;
			}
		}

		// チャンク: 長さ(4) 種類(4) データ CRC(4)
		int pos = SIGNATURE.Length;
		while (pos + 12 <= bytes.Length)
		{
			long length = ((long)bytes[pos] << 24) | ((long)bytes[pos + 1] << 16) | ((long)bytes[pos + 2] << 8) | bytes[pos + 3];
			if (pos + 12 + length > bytes.Length)
			{
				return (int)Error.Chunk;
			}
			if (bytes[pos + 4] == 'I' && bytes[pos + 5] == 'E' && bytes[pos + 6] == 'N' && bytes[pos + 7] == 'D')
			{
				return (int)Error.None;
			}
			pos += 12 + (int)length;
		}
		return (int)Error.NoEnd;
	}
}
