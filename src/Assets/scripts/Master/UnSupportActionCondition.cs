/*
 * Parses the trigger condition of an unsupported battle action: a ratio, a boss-only flag and a
 * comma-separated quiz type list.
 */
using System;  

[Serializable]
public class UnSupportActionCondition : AbstractData {
	/** 発生確率キー */
	private const string KEY_PERCENT = "ratio";
	/** クイズ種別キー */
	private const string KEY_QUIZ_TYPE = "quizType";
	/** ボス限定フラグキー */
	private const string KEY_IS_BOSS = "isBoss";

	public int percent = 0;
	public int[] quizTypes = new int[0];
	public bool isBossOnly = false;

	public UnSupportActionCondition() {}

	public override void json2Data(JSONObject jsonObj) {

		if (jsonObj.HasField(KEY_PERCENT)) {
			this.percent = getJsonIntField(jsonObj, KEY_PERCENT, 0);
		}
		if (jsonObj.HasField(KEY_IS_BOSS)) {
			this.isBossOnly = getJsonIntField(jsonObj, KEY_IS_BOSS, 0) == 1;
		}
		if (jsonObj.HasField(KEY_QUIZ_TYPE)) {
			// A missing or empty string keeps quizTypes at its previous value, which is an empty
			// array on a fresh object.
			string cond = jsonObj.GetField(KEY_QUIZ_TYPE).str;
			if (!string.IsNullOrEmpty(cond)) {
				string[] types = cond.Split(new char[] {','});
				this.quizTypes = new int[types.Length];
				for (int i=0; i<types.Length; ++i) {
					// Unparsable entries stay -1 in their position, so indexes match the source:
					// "1,x,3" gives [1, -1, 3], and "1,,2" gives [1, -1, 2].
					this.quizTypes[i] = -1;
					int quizType = 0;
					if (!int.TryParse(types[i], out quizType)) {
						continue;
					}
					this.quizTypes[i] = quizType;
				}
			}
		}
	}

	public override bool validateData() {
		return true;
	}

}
