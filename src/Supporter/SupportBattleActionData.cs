using System;  
using System.Collections;   

//-------------------------------------------------------------------
// 援軍(サポーター)のバトルアクション
//-------------------------------------------------------------------
[Serializable]
public class SupportBattleActionData : AbstractData {
	/** アセット名キー */
	private const string KEY_ASSET_NAME = "assetName";
	/** アセットバージョンキー */
	private const string KEY_ASSET_VER = "assetVersion";
	/** 追加アセット名キー */
	private const string KEY_ASSET_NAME_ADDITIONAL = "assetNameAdd";
	/** 追加アセットバージョンキー */
	private const string KEY_ASSET_VER_ADDITIONAL = "assetVersionAdd";
	/** パネル画像キー */
	private const string KEY_PANEL_IMG = "panelImg";
	/** パネル画像背景キー */
	private const string KEY_PANEL_BG_IMG = "panelBgImg";
	/** 発生条件キー */
	private const string KEY_CONDITION = "condition";
	/** スキルデータキー */
	private const string KEY_SKILL_DATA = "skillData";
	/** 行動間隔キー */
	private const string KEY_ACTION_INTERVAL = "actInterval";

	public string assetName = string.Empty;
	public int assetVersion = 1;
	public string assetNameAdditional = string.Empty;
	public int assetVersionAdditional = 1;

	public string panelImg = string.Empty;
	public string panelBgImg = string.Empty;
	public SupportActionCondition condition = null;

	// 発動するスキル
	public SkillData skillData = null;
	/** 行動間隔 */
	public int actionInterval = 0;

	public SpecialPanelData[] spPanelDataList = null;

	public SupportBattleActionData() {}

	public override void json2Data(JSONObject jsonObj) {

		if (jsonObj.HasField(KEY_ASSET_NAME)) {
			this.assetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_ASSET_NAME));
		}
		if (jsonObj.HasField(KEY_ASSET_VER)) {
			this.assetVersion = getJsonIntField(jsonObj, KEY_ASSET_VER, 0);
		}
		if (jsonObj.HasField(KEY_ASSET_NAME_ADDITIONAL)) {
			this.assetNameAdditional = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_ASSET_NAME_ADDITIONAL));
		}
		if (jsonObj.HasField(KEY_ASSET_VER_ADDITIONAL)) {
			this.assetVersionAdditional = getJsonIntField(jsonObj, KEY_ASSET_VER_ADDITIONAL, 0);
		}
		if (jsonObj.HasField(KEY_PANEL_IMG)) {
			this.panelImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_PANEL_IMG));
		}
		if (jsonObj.HasField(KEY_PANEL_BG_IMG)) {
			this.panelBgImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_PANEL_BG_IMG));
		}

		this.condition = null;
		if (jsonObj.HasField(KEY_CONDITION)) {
			JSONObject condJson = jsonObj.GetField(KEY_CONDITION);
			if (condJson != null) {
				this.condition = new SupportActionCondition();
				this.condition.json2Data(condJson);
			}
		}
		
		if (jsonObj.HasField(KEY_SKILL_DATA)) {
			this.skillData = new SkillData();
			this.skillData.json2Skill(jsonObj.GetField(KEY_SKILL_DATA));
		}
		
		if (jsonObj.HasField(KEY_ACTION_INTERVAL)) {
			this.actionInterval = getJsonIntField(jsonObj, KEY_ACTION_INTERVAL, 0);
		}

		if (jsonObj.HasField(SpecialPanelData.PANELINFO)) {
			System.Collections.ArrayList list = jsonObj.GetField(SpecialPanelData.PANELINFO).list;
			if (null != list && list.Count > 0) {
				int count = list.Count;
				spPanelDataList = new SpecialPanelData[count];
				for(int i=0; i<count; ++i) {
					var spPanelData = new SpecialPanelData();
					spPanelData.json2Data((JSONObject)list[i]);
					spPanelDataList[i] = spPanelData;
				}
			}
		}
	}

	public override bool validateData() {
		return true;
	}
}
