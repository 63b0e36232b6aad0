using System;  

//-------------------------------------------------------------------
// 援軍(サポーター)のバトルアクションの発生条件
//-------------------------------------------------------------------
[Serializable]
public class SupportActionCondition : AbstractData {
	/** 発生確率キー */
	private const string KEY_PERCENT = "ratio";
	/** クイズ種別キー */
	private const string KEY_QUIZ_TYPE = "quizType";
	/** ボス限定フラグキー */
	private const string KEY_IS_BOSS = "isBoss";
	/** 発生する敵キー */
	private const string KEY_TRIGGER_ENEMIES = "triggerEnemies";

	public int percent = 0;
	public int[] quizTypes = new int[0];
	public bool isBossOnly = false;
	public int[] triggerEnemies = new int[0];

	public SupportActionCondition() {}

	public override void json2Data(JSONObject jsonObj) {

		if (jsonObj.HasField(KEY_PERCENT)) {
			this.percent = getJsonIntField(jsonObj, KEY_PERCENT, 0);
		}
		if (jsonObj.HasField(KEY_IS_BOSS)) {
			this.isBossOnly = getJsonIntField(jsonObj, KEY_IS_BOSS, 0) == 1;
		}
		if (jsonObj.HasField(KEY_QUIZ_TYPE)) {
			this.quizTypes = ParseIntList(jsonObj.GetField(KEY_QUIZ_TYPE).str);
		}
		if (jsonObj.HasField(KEY_TRIGGER_ENEMIES)) {
			this.triggerEnemies = ParseIntList(jsonObj.GetField(KEY_TRIGGER_ENEMIES).str);
		}
	}

	private static int[] ParseIntList(string cond) {
		if (string.IsNullOrEmpty(cond)) {
			return new int[0];
		}
		string[] types = cond.Split(new char[] {','});
		int[] result = new int[types.Length];
		for (int i=0; i<types.Length; ++i) {
			result[i] = -1;
			int value = 0;
			if (!int.TryParse(types[i], out value)) {
				continue;
			}
			result[i] = value;
		}
		return result;
	}

	public override bool validateData() {
		return true;
	}

}
