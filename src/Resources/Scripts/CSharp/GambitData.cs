/*
 * Holds one battle gambit rule: a target, a condition and an action, plus an interval, a count, a
 * value, a target count, a skill number and a priority skill type, along with runtime state for
 * preemptive attacks. The rule round-trips through JSON in two key layouts. json2GambitData and
 * ToJson use long names, while json2GambitDataCompKey and ToJsonCompKey use the letters a to i;
 * both layouts carry the same nine fields in the same order. Preemptive state is never serialized:
 * SetupPreemptiveAttackParam seeds it from actionCount and ResetPreemptiveAttackParam clears it.
 * SetGambitData and CopyGambitData copy every field, preemptive state included.
 */
using System;
using System.Text;

public class GambitData : AbstractData
{
	/// <summary>
	/// These numbers are what the JSON stores, so renumbering breaks saved rules; Max equals the
	/// number of entries before it.
	/// </summary>
	public enum Target
	{
		Mine = 0,
		Other = 1,
		Friend = 2,
		FriendAndMe = 3,
		Prev = 4,
		CounterTarget = 5,
		Max = 6,
	}

	public enum Conditions
	{
		AliveRandom = 0,
		HP_Equal_100per = 1,
		HP_Less_75per = 2,
		HP_Less_50per = 3,
		HP_Less_25per = 4,
		HP_Max_Value = 5,
		HP_Min_Value = 6,
		Attr_Fire = 7,
		Attr_Water = 8,
		Attr_Thunder = 9,
		Attr_Good = 10,
		Attr_Bad = 11,
		AliveAll = 12,
		All = 13,
		PrioritySpSkillType = 14,
		Max = 15,
	}

	// 行動
	public enum Actions
	{
		/// <summary>
		/// The value of each action is its integer form in JSON; both readers map a missing Action
		/// key to NextAnd (0).
		/// </summary>
		NextAnd = 0,
		NextOr = 1,
		Attack = 2,
		Skill_Target_Skill = 3,
		Skill_Target_Skill_AI = 4,
		SKill_Target_AI = 5,
		AttackSingle = 6,
		AttackAll = 7,
		AttackPickuped = 8,
		AttackNumTarget = 9,
		Max = 10,
	}

	/// <summary>
	/// A new instance starts as Attack, but both JSON readers overwrite this with NextAnd (0) when
	/// the key is missing.
	/// </summary>
	public GambitData.Actions action = Actions.Attack;
	public GambitData.Target target;				// 対象
	public GambitData.Conditions condition;         // 条件

	public int actionInterval;                  // 行動タイミングのターン
	public int actionCount;                  // 行動処理を行う回数
	public int value;                   // 値
	public int targetNum = 0;           // ターゲット体数
	public int skillNo = 0;           // スキルNo
	public string prioritySpSkillType = "";   // ギャンビットで優先にしたいスキルのタイプ

	// 先制攻撃
	public int preActionCount = -1;           // 行動処理を行う残り回数(先制攻撃用)
	/// <summary>
	/// Together with preActionCount, this marks an active preemptive sequence. Neither field is
	/// written to JSON or read from it.
	/// </summary>
	public bool isPreemptiveAttacking = false;     // 先制攻撃中か

	/// <summary>
	/// Sentinel value for preActionCount meaning that no preemptive count is set.
	/// </summary>
	public const int PREACTION_COUNT_NONE = -1;

	public GambitData()
	{
	}

	#region Json正規化
	/// <summary>
	/// 検証
	/// </summary>
	/// <returns>The data.</returns>
	public override bool validateData()
	{
		// No field ranges are checked; every rule passes.
		return true;
	}


	/// <summary>
	/// jsonから変数に書き出し
	/// </summary>
	/// <param name="json">Json object.</param>
	public void json2GambitData(JSONObject json)
	{
		// Integers are cast straight to the enums, so an out-of-range number such as 99 becomes an
		// undefined enum value instead of an error. Every missing key falls back to 0.
		target = (Target)json.GetInt("Target", 0);				// 対象
		condition = (Conditions)json.GetInt("Condition", 0);			// 条件
		action = (Actions)json.GetInt("Action", 0);			// 行動

		actionInterval = json.GetInt("ActionInterval", 0);			// 行動間隔
		actionCount = json.GetInt("ActionCount", 0);			// 行動数
		value = json.GetInt("Value", 0);			// 数値
		targetNum = json.GetInt("TargetNum", 0);			// ターゲット数
		skillNo = json.GetInt("SkillNo", 0);			// スキルNo.

		prioritySpSkillType = json.GetString("PrioritySpSkillType", "");
	}

	/// <summary>
	/// json取得
	/// </summary>
	/// <returns></returns>
	public JSONObject ToJson()
	{
		// Writes the same nine keys that json2GambitData reads, so the output parses back to the
		// same field values. Preemptive state is left out.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("Target", (int)target);				// 対象
		json.AddField("Condition", (int)condition);	// 条件
		json.AddField("Action", (int)action);		// 行動

		json.AddField("ActionInterval", actionInterval);		// 行動間隔
		json.AddField("ActionCount", actionCount);			// 行動数
		json.AddField("Value", value);						// 数値
		json.AddField("TargetNum", targetNum);				// ターゲット数
		json.AddField("SkillNo", skillNo);					// スキルNo.

		json.AddField("PrioritySpSkillType", prioritySpSkillType);

		return json;
	}



	/// <summary>
	/// jsonから変数に書き出し
	/// </summary>
	/// <param name="json">Json object.</param>
	public void json2GambitDataCompKey(JSONObject json)
	{
		// Compact layout: the letters a to i map to the same fields, in the same order, as the
		// long key names.
		target = (Target)json.GetInt("a", 0);				// 対象
		condition = (Conditions)json.GetInt("b", 0);			// 条件
		action = (Actions)json.GetInt("c", 0);			// 行動

		actionInterval = json.GetInt("d", 0);			// 行動間隔
		actionCount = json.GetInt("e", 0);			// 行動数
		value = json.GetInt("f", 0);			// 数値
		targetNum = json.GetInt("g", 0);			// ターゲット数
		skillNo = json.GetInt("h", 0);			// スキルNo.

		prioritySpSkillType = json.GetString("i", "");
	}

	/// <summary>
	/// json取得
	/// </summary>
	/// <returns></returns>
	public JSONObject ToJsonCompKey()
	{
		// This must stay in step with json2GambitDataCompKey; a letter changed on only one side
		// loses that field on reload.
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("a", (int)target);				// 対象
		json.AddField("b", (int)condition);	// 条件
		json.AddField("c", (int)action);		// 行動

		json.AddField("d", actionInterval);		// 行動間隔
		json.AddField("e", actionCount);			// 行動数
		json.AddField("f", value);						// 数値
		json.AddField("g", targetNum);				// ターゲット数
		json.AddField("h", skillNo);					// スキルNo.

		json.AddField("i", prioritySpSkillType);

		return json;
	}
	#endregion

	/// <summary>
	/// 任意の敵体数を攻撃
	/// </summary>
	public bool IsArbitraryAttack
	{
		// True only for AttackNumTarget with a positive targetNum, so a targetNum of 0 gives false
		// even for that action.
		get { return this.action == Actions.AttackNumTarget && this.targetNum > 0; }
	}


	// ---------------------------------------------------
	//   先制攻撃用
	// ---------------------------------------------------

	/// <summary>
	/// 先制攻撃用パラメタ初期化
	/// </summary>
	public void ResetPreemptiveAttackParam()
	{
		this.preActionCount = PREACTION_COUNT_NONE;
		this.isPreemptiveAttacking = false;
	}

	/// <summary>
	/// 先制攻撃用パラメタ(回数)初期化
	/// </summary>
	public void SetupPreemptiveAttackParam()
	{
		// The remaining preemptive count starts at actionCount, so an actionCount of 3 gives a
		// preActionCount of 3.
		this.preActionCount = this.actionCount;
		this.isPreemptiveAttacking = true;
	}

	/// <summary>
	/// 先制攻撃用パラメタ有効時
	/// </summary>
	public bool IsEnablePreemptiveAttackParam()
	{
		// Both checks are needed. After a reset the flag is false, and an actionCount of -1 copied
		// in by Setup also disables the sequence even though the flag is true.
		return this.isPreemptiveAttacking && this.preActionCount != PREACTION_COUNT_NONE;
	}



	/// <summary>
	/// ギャンビットデータの設定
	/// </summary>
	public void SetGambitData(GambitData data)
	{
		target = data.target;
		condition = data.condition;
		action = data.action;
		actionInterval = data.actionInterval;
		actionCount = data.actionCount;
		value = data.value;
		targetNum = data.targetNum;
		skillNo = data.skillNo;
		prioritySpSkillType = data.prioritySpSkillType;
		// Runtime preemptive state is copied here as well, unlike in the JSON writers.
		preActionCount = data.preActionCount;
		isPreemptiveAttacking = data.isPreemptiveAttacking;
	}

	/// <summary>
	/// ギャンビットデータの複製
	/// </summary>
	/// <param name="data">Data.</param>
	public static GambitData CopyGambitData(GambitData data)
	{
		// Builds a fresh instance and copies every field into it. All fields are enums, ints, a
		// bool or a string, so the copy shares no mutable state with the source.
		GambitData copyData = new GambitData();
		copyData.SetGambitData(data);

		return copyData;
	}
}
