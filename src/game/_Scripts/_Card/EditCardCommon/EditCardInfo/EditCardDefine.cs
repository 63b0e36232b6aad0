namespace EL
{
	// スキル所持者側から見たスキルの種類
	public class OwnerData
	{
		public enum TYPE
		{
			NONE = (int)SkillData.Type.None,	// スキルなし
		}
	}

	// EX覚醒の解放数
	public enum EX_AWAKE_OPENED_NUM
	{
		NONE = -1,	// EX覚醒スロットなし
	}

	// 特定のカードID
	public enum CARD_ID
	{
		MANA_ELEMANT = 90001,	// 素材箱のマナエレメント
	}

	// 素材カードの種類(race)
	public enum CARD_IS_MATERIAL
	{
		ELEMENT = (int)Consts.CARD_RACE.BREAKMANAPLUSLIMIT,	// マナプラス限界突破用のエレメント
	}
}
