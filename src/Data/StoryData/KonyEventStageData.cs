/*
 * Parses an event stage's state, date lock text and unlock condition list from JSON, each read
 * only when its key is present. IsLocked reports whether the state is one of the two locked
 * states.
 */
using UnityEngine;
using System.Collections;

public class KonyEventStageData : AbstractData
{
	/// <summary>
	/// フィールド値の定義.
	/// </summary>
	private const string KEY_STATE = "state";				// ステージの状態
	private const string KEY_DATE_LOCK_TEXT = "dateLckStr";		// 未開放日時文字列
	private const string KEY_CONDITION = "cnd";				// 開放条件リスト

	public enum STATE
	{
		NONE = 0,
		LOCKED_DATE = 1,
		LOCKED_CONDITION = 2,
		FIRST = 3,
		RELEASED = 4,
	}
	/// <summary>
	/// Stays RELEASED (4) when the JSON has no state key, so such a stage counts as unlocked.
	/// </summary>
	public int state = (int)STATE.RELEASED;
	public KonyEventEvidenceData[] conditionArray;      // 条件リスト
	public string dateLockedText = string.Empty;// 未開放日時文字列

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public KonyEventStageData()
	{
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		if(jsonObject.HasField(KEY_STATE)) {
			state = getJsonIntField(jsonObject, KEY_STATE);
		}
		if(jsonObject.HasField(KEY_DATE_LOCK_TEXT)) {
			dateLockedText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_DATE_LOCK_TEXT));
		}

		if(jsonObject.HasField(KEY_CONDITION)) {
			ArrayList conditionJsonObjectList = jsonObject.GetField(KEY_CONDITION).list;
			if(conditionJsonObjectList != null) {
				// Conditions reuse KonyEventEvidenceData; a non-array value leaves conditionArray
				// null on a fresh instance.
				conditionArray = new KonyEventEvidenceData[conditionJsonObjectList.Count];
				for(int i = 0; i < conditionJsonObjectList.Count; i++) {
					KonyEventEvidenceData data = new KonyEventEvidenceData();
					data.json2Data((JSONObject)conditionJsonObjectList[i]);
					conditionArray[i] = data;
				}
			}
		}
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}

	public bool IsLocked()
	{
		// Only states 1 and 2 lock: 3 (FIRST), 4, 0 or any unlisted number give false.
		if (state == (int)STATE.LOCKED_CONDITION || state == (int)STATE.LOCKED_DATE)
			return true;

		return false;
	}


}
