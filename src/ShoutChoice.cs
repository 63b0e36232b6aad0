// スタンプの種類（どのテクスチャのキャッシュから出すか）
public class ShoutChoice
{
	public static class SHOUT_TYPE
	{
		public const int COMMON_SHOUT = 0;		// 共通スタンプ
		public const int CHARA_SHOUT = 1;		// キャラクタースタンプ
		public const int EVENT_CHARA_SHOUT = 2;	// イベントのキャラクタースタンプ
	}
}

// リザルトで送るスタンプの種類
public enum RaidShoutType
{
	STAMP = ShoutChoice.SHOUT_TYPE.COMMON_SHOUT,
}

// 送るスタンプの種類
public static class RaidShoutConst
{
	public const int SHOUT_NEW_TYPE_STAMP = ShoutChoice.SHOUT_TYPE.COMMON_SHOUT;
}
