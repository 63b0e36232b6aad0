/*
 * Holds one reinforcement entry filled from JSON by json2Data, together with per-battle progress
 * fields (turn counts, panel-change and first-turn flags) that parsing never touches.
 */
using System;  

[Serializable]
public class UnSupporterData : AbstractData {
	/** id キー */
	private const string KEY_ID = "id";
	/** 名前キー */
	private const string KEY_NAME = "name";
	/** 説明キー */
	private const string KEY_EXPLAIN = "explain";
	/** 援軍バトルアクションキー */
	private const string KEY_BATTLE_ACTION = "battleAction";
	/** 援軍タイプ */
	private const string KEY_SUPPORTER_TYPE = "supType";

	public int id = 0;
	public string name = string.Empty;
	public string explain = string.Empty;
	public UnSupportBattleActionData battleAction = null;
    public UnSupporter.UnSupporterType unSupporterType;

	// 現在の援軍ターン数.
	public int currentTurn;

	// 現在の援軍パネル変更フラグ.
	public bool isDonePanelChange;

	// 現在の援軍最初のターンフラグ.
	public bool isFirstTurnUpdate;

	// 援軍バトルアクションターン数.
	public int battleTurnCount;

	public UnSupporterData() {}

	/// <summary>
	/// Each field is assigned only when its key is present, so missing keys keep earlier values;
	/// the type read passes its current value as the default.
	/// </summary>
	public override void json2Data(JSONObject jsonObject) {
		if (jsonObject.HasField(KEY_ID)) {
			this.id = getJsonIntField(jsonObject, KEY_ID, 0);
		}
		if (jsonObject.HasField(KEY_NAME)) {
			this.name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_NAME));
		}
		if (jsonObject.HasField(KEY_EXPLAIN)) {
			this.explain = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_EXPLAIN));
		}
		if (jsonObject.HasField(KEY_SUPPORTER_TYPE)) {
			this.unSupporterType = (UnSupporter.UnSupporterType)getJsonIntField(jsonObject, KEY_SUPPORTER_TYPE, (int)this.unSupporterType);
		}
		// Cleared before parsing so that reusing an instance on JSON without the key makes
		// hasBattleAction report false.
		this.battleAction = null;
		if (jsonObject.HasField(KEY_BATTLE_ACTION)) {
			JSONObject battleJson = jsonObject.GetField(KEY_BATTLE_ACTION);
			if (battleJson != null) {
				this.battleAction = new UnSupportBattleActionData();
				this.battleAction.json2Data(battleJson);
			}
		}
	}

	public bool hasBattleAction() {
		return this.battleAction == null ? false : true;
	}

	/// <summary>
	/// Returns false whatever was parsed.
	/// </summary>
	public bool hasQuestAction() {
		return false;
	}

	/// <summary>
	/// A JSON lacking "id" leaves id at 0, which fails this check.
	/// </summary>
	public override bool validateData() {
		if (this.id <= 0) {
			return false;
		}
		return true;
	}
}
