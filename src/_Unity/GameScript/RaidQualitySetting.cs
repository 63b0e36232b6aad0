/*
 * Decides whether raid effects should run at low quality by testing flags in a QualityLevel value;
 * the only check defined compares SystemInfo.systemMemorySize, in megabytes, with 256.
 */
using UnityEngine;

/// <summary>
/// クエストレイドの演出レベル.
/// </summary>
public class RaidQualitySetting 
{
	// RaidQualitySetting.Default参照
	[System.Flags]
	public enum QualityLevel
	{
		NoLimit					= 0,
		MemoryU256				= 1 << 0, // 256MB以下のスペック判定
	}

	/// <summary>
	/// デフォルト実行時の対象.
	/// </summary>
	public static QualityLevel Default
	{
		get
		{
			return QualityLevel.MemoryU256;
		}
	}

	/// <summary>
	/// ロースペックならtrue.
	/// </summary>
	/// <param name="level">背景のクオリティ.</param>
	/// <returns></returns>
	public static bool IsLowQuality( QualityLevel level, bool isRequireAll = false )
	{
		bool result = false;
		// isRequireAll is not read. Passing Default runs the memory check: a device reporting 256
		// returns true and one reporting 512 returns false, while NoLimit (0) always returns
		// false.
		if( ( level & QualityLevel.MemoryU256 ) != 0 )
		{
			result = IsLowMemory( QualityLevel.MemoryU256 );
		}
		return result;
	}
	
	private static bool IsLowMemory( QualityLevel level )
	{
		bool result = false;
		int systemMemory = SystemInfo.systemMemorySize;
		switch( level )
		{
		case QualityLevel.MemoryU256:
			{
				result = systemMemory <= 256 ? true : false;
			}
		break;
		}
		return result;
	}
}
