/*
 * Parses an unsupported battle action: its asset, panel images, an optional trigger condition, the
 * enemy's next skill, an action interval and enemy special panel entries. The condition goes to
 * UnSupportActionCondition, each panel entry to SpecialPanelData, and the skill to
 * EnemySkillData.json2Skill.
 */
using System;  
using System.Collections;   

[Serializable]
public class UnSupportBattleActionData : AbstractData {
	/** アセット名キー */
	private const string KEY_ASSET_NAME = "assetName";
	/** アセットバージョンキー */
	private const string KEY_ASSET_VER = "assetVersion";
	/** パネル画像キー */
	private const string KEY_PANEL_IMG = "panelImg";
	/** パネル画像背景キー */
	private const string KEY_PANEL_BG_IMG = "panelBgImg";
	/** 発生条件キー */
	private const string KEY_CONDITION = "condition";
	/** 敵行動スキルデータキー */
	private const string KEY_ENEMY_SKILL_DATA = "enemySkillData";
	/** 敵行動間隔キー */
	private const string KEY_ENEMY_ACTION_INTERVAL = "enemyActInterval";

	public string assetName = string.Empty;
	public int assetVersion = 1;

	public string panelImg = string.Empty;
	public string panelBgImg = string.Empty;
	public UnSupportActionCondition condition = null;

	// 次回発動する敵の行動
	public EnemySkillData skillData = null;
	/** 敵行動間隔 */
	public int enemyActionInterval = 0;

	public SpecialPanelData[] enemySpPanelDataList = null;

	public UnSupportBattleActionData() {}

	public override void json2Data(JSONObject jsonObj) {

		// Scalar fields change only when their key is present, so absent keys keep the initial
		// values, such as assetVersion 1.
		if (jsonObj.HasField(KEY_ASSET_NAME)) {
			this.assetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_ASSET_NAME));
		}
		if (jsonObj.HasField(KEY_ASSET_VER)) {
			this.assetVersion = getJsonIntField(jsonObj, KEY_ASSET_VER, 0);
		}
		if (jsonObj.HasField(KEY_PANEL_IMG)) {
			this.panelImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_PANEL_IMG));
		}
		if (jsonObj.HasField(KEY_PANEL_BG_IMG)) {
			this.panelBgImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_PANEL_BG_IMG));
		}

		// The condition is reset so an entry without one yields null; skillData below has no such
		// reset and keeps any previous object when its key is absent.
		this.condition = null;
		if (jsonObj.HasField(KEY_CONDITION)) {
			JSONObject condJson = jsonObj.GetField(KEY_CONDITION);
			if (condJson != null) {
				this.condition = new UnSupportActionCondition();
				this.condition.json2Data(condJson);
			}
		}
		
		if (jsonObj.HasField(KEY_ENEMY_SKILL_DATA)) {
			this.skillData = new EnemySkillData();
			this.skillData.json2Skill(jsonObj.GetField(KEY_ENEMY_SKILL_DATA));
		}
		
		if (jsonObj.HasField(KEY_ENEMY_ACTION_INTERVAL)) {
			this.enemyActionInterval = getJsonIntField(jsonObj, KEY_ENEMY_ACTION_INTERVAL, 0);
		}

		// Runs last and reads the panel list under the key defined by QuestStepAction.
		ParseEventData(jsonObj);
	}

	public override bool validateData() {
		return true;
	}

	/**
	 * Json2Object クエスト画面イベント用
	 */
	private void ParseEventData(JSONObject jsonObj) {
		if (jsonObj.HasField(QuestStepAction.ENEMY_SPPANEL_INFOS)) {
			System.Collections.ArrayList list = jsonObj.GetField(QuestStepAction.ENEMY_SPPANEL_INFOS).list;
			// A missing, null or empty list leaves enemySpPanelDataList as it was, null on a fresh
			// object; otherwise the array is replaced with one parsed entry per element, in order.
			if (null != list && list.Count > 0) {
				int count = list.Count;
				enemySpPanelDataList = new SpecialPanelData[count];
				for(int i=0; i<count; ++i) {
					JSONObject spPanelJson = (JSONObject)list[i];
					var spPanelData = new SpecialPanelData();
					spPanelData.json2Data(spPanelJson);
					enemySpPanelDataList[i] = spPanelData;
				}
			}
		}
	}
}
