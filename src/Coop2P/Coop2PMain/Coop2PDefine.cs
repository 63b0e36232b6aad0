// 協力プレイ（2人）の定義
public class Coop2PDefine
{
	public const int DECK_MAX_NUM = 5;				// デッキのカード枚数
	public const int CARD_SKILLS_MAX_NUM = 2;		// カード1枚が持つスキルの数（通常・進化）

	// カードのスキルの番号
	public enum CardSkillIndex
	{
		BaseSkill,			// 通常スキル
		AdvancedSkill,		// 進化スキル
	}

	// バトルキューに積むコマンド
	public enum BattleCommandType
	{
		ATTACK_NORMAL = Coop2PBattleQueue.CommandType.PartyAttack,	// 味方の攻撃
	}

	// 敵に記録する、ターン中に使われたスキル（SkillData.Type）
	public enum SkillType
	{
		Invalid_SkillStart = -1,								// スキルなし
		PanelChange = (int)SkillData.Type.ShufflePanel,		// パネル変化
		AnswerCorrectRecovery = (int)SkillData.Type.Answer,	// 回答
		RecoverStatus = (int)SkillData.Type.RecoverStatus,		// 状態異常回復
		SpecialPanel = (int)SkillData.Type.SpecialPanel,		// フィールド分岐
		FullRecorver = (int)SkillData.Type.FullRecover,		// 完全回復
	}
}

// 協力プレイのエラー（サーバーの結果と同じく負の値）
public enum Coop2PErrorCode
{
	SERVER_ERROR_LOCAL = -1,		// サーバーとの通信に失敗した
	DENY_NETWORK_CONNECTED = -2,	// ノードサーバーにつなげない
}

// ノードサーバーとの通信
public class Coop2PNetwork
{
	public enum StatusCode
	{
		SUCCESS = 1,
	}
}

// ダメージ計算の定義
public class Coop2PDamageSimulatorEnumeration
{
	// 戦闘不能になった属性（ビット）
	public enum DeadAttrbute
	{
		None = 0,
	}
}

// 端末に保存する値のキー
public static class LocalSaveKey
{
	public const string COOP2P_BOOST_COLORDATA_KEY = "Coop2PBoostColorData";	// ブーストした属性
}
