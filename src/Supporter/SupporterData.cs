using System;  
using System.Collections.Generic;

//-------------------------------------------------------------------
// 援軍(サポーター)のデータ: クエストイベント情報の supporters
//-------------------------------------------------------------------
[Serializable]
public class SupporterData : AbstractData {
	/** id キー */
	private const string KEY_ID = "id";
	/** 援軍バトルアクションキー */
	private const string KEY_BATTLE_ACTION = "battleAction";
	/** 援軍タイプ */
	private const string KEY_SUPPORTER_TYPE = "supType";
	/** カードアセットキー */
	private const string KEY_CARD_ASSET_NAME = "cardAssetName";
	private const string KEY_CARD_ASSET_VER = "cardAssetVer";
	/** ナビテキストキー */
	private const string KEY_NAVI_TEXT1 = "naviText1";
	private const string KEY_NAVI_TEXT2 = "naviText2";
	/** スキル使用回数上限キー */
	private const string KEY_SKILL_LIMIT = "skillLimit";

	public int id = 0;
	public SupportBattleActionData battleAction = null;
	public Supporter.SupporterType supporterType;
	public string cardAssetName = string.Empty;
	public int cardAssetVer;
	public string naviText1 = string.Empty;
	public string naviText2 = string.Empty;

	// 現在のスペシャルスキルのターン数.
	public XorInt currentSpTurn = 0;

	// 現在のクイズターン数.
	public int currentQuizTurn;

	// 最初のターンフラグ.
	public bool isFirstTurnUpdate;

	// バトルアクションをしたターン.
	public int battleTurnCount;

	// スキル実行中か.
	public bool isRuntimeSupporterSkill;

	// 強調表示中か.
	public bool isHighlight;

	// スキル使用回数.
	public int currentSkillLimit;
	public int maxSkillLimit;

	// スキル使用状態.
	public int canUseSkillState;

	public SupporterData() {}

	public override void json2Data(JSONObject jsonObject) {
		if (jsonObject.HasField(KEY_ID)) {
			this.id = getJsonIntField(jsonObject, KEY_ID, 0);
		}
		if (jsonObject.HasField(KEY_SUPPORTER_TYPE)) {
			this.supporterType = (Supporter.SupporterType)getJsonIntField(jsonObject, KEY_SUPPORTER_TYPE, 0);
		}
		if (jsonObject.HasField(KEY_CARD_ASSET_NAME)) {
			this.cardAssetName = getJsonStrField(jsonObject, KEY_CARD_ASSET_NAME);
		}
		this.cardAssetVer = getJsonIntField(jsonObject, KEY_CARD_ASSET_VER, 0);
		if (jsonObject.HasField(KEY_NAVI_TEXT1)) {
			this.naviText1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_NAVI_TEXT1));
		}
		if (jsonObject.HasField(KEY_NAVI_TEXT2)) {
			this.naviText2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_NAVI_TEXT2));
		}
		this.maxSkillLimit = getJsonIntField(jsonObject, KEY_SKILL_LIMIT, 0);
		this.currentSkillLimit = this.maxSkillLimit;
		this.battleAction = null;
		if (jsonObject.HasField(KEY_BATTLE_ACTION)) {
			JSONObject battleJson = jsonObject.GetField(KEY_BATTLE_ACTION);
			if (battleJson != null) {
				this.battleAction = new SupportBattleActionData();
				this.battleAction.json2Data(battleJson);
			}
		}
	}

	public bool hasBattleAction() {
		return this.battleAction == null ? false : true;
	}

	public override bool validateData() {
		if (this.id <= 0) {
			return false;
		}
		return true;
	}
}
