using UnityEngine;

/// <summary>
/// 画像サーバー上のパスを作る.
/// </summary>
public class PathManager : EL_Singleton<PathManager>
{
	/// <summary>
	/// 画像の種類 ( 置き場所 ).
	/// </summary>
	public enum ImageHeader
	{
		EVENT_LIST,
		EVENT_BANNER,
		EVENT_BIGBANNER,
		EVENT_AREAEVENT,
		GOLD_DUNGEON_LOGO,
		GOLD_DUNGEON_TOP_BANNER,
		WEEKLY_MISSION_ICON,
		WIZ_QUIZ,
	}

	// ImageHeader 順のフォルダ.
	private static readonly string[] IMAGE_DIR = new string[] {
		"event/list/",
		"event/banner/small/",
		"event/banner/",
		"event/areaEvent/",
		"golddungeon/logo/",
		"golddungeon/banner/",
		"mission/weekly/",
		"wizquiz/",
	};

	private const string PNG = ".png";

	protected override void Initialize()
	{
	}

	/// <summary>
	/// 画像名から画像のパスを作る.
	/// </summary>
	public string GetImagePath(string imageName, ImageHeader header)
	{
		if (string.IsNullOrEmpty(imageName))
		{
			return string.Empty;
		}
		return IMAGE_DIR[(int)header] + imageName + PNG;
	}
}
