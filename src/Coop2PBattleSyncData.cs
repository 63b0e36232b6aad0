/*
 * Carries a battle snapshot between co-op peers as one flat JSON object with short keys. The
 * snapshot holds timing, a random seed, field buffs, the four current quiz IDs, quiz counters, the
 * turn number, percent damage, the save turn, a stack count, enemy panel data and a single-colour
 * stack. Serialize writes into an object the caller supplies, and Deserialize reads the same keys
 * back, defaulting most numbers to 0, so each key must match on both sides. The nested field-buff
 * type serializes itself into its own sub-object.
 */
using System.Collections.Generic;

public class Coop2PBattleSyncData : Coop2PSocketDataBase
{
	private const string COOP2P_SYNC_TIME				= "ca";		// 同期する時間
	private const string COOP2P_SYNC_QUIZ_DATA			= "cb";		// クイズデータ
	private const string COOP2P_SYNC_CUR_QUIZ_0			= "cc";		// 現状態
	private const string COOP2P_SYNC_CUR_QUIZ_1			= "cd";		// ・・・
	private const string COOP2P_SYNC_CUR_QUIZ_2			= "ce";		// ・・・
	private const string COOP2P_SYNC_CUR_QUIZ_3			= "cf";		// ・・・
	private const string COOP2P_SYNC_MEMBER_DATA		= "g";		// 勇者データ
	private const string COOP2P_SYNC_ENEMY_DATA			= "ch";		// 敵の状態
	private const string COOP2P_SYNC_QUIZ_GET_NUM		= "ci";		// 次に取ってくれは出題数
	private const string COOP2P_SYNC_TOTAL_QUIZ_NUM		= "cj";		// トータル出題数
	private const string COOP2P_SYNC_CUR_TURN_NO		= "ck";		// 現在のターン数
	private const string COOP2P_SYNC_PERCENT_ATTACK		= "cl";		// 割合ダメージ
	private const string COOP2P_SYNC_SAVE_TURN			= "cm";		// へび変身・・・のセーブターン
	private const string COOP2P_SYNC_RANDOM_SEED		= "cn";		// ランダムシード
	private const string COOP2P_SYNC_FIELD_BUFF_DATA	= "co";		// フィールドバフデータ
	private const string COOP2P_SYNC_QUIZ_STACK_COUNT	= "cp";		// クイズ積みにくんのカウント

	/// <summary>
	/// Key for the enemy panel list; Serialize writes it only when the list is non-empty.
	/// </summary>
	private const string COOP2P_PANELPROBS				= "pnp";
	private const string COOP2P_SINGLE_COLOR_STACK		= "scs";	// リンククエスト一色高速固定用,色スタック
	
	public long TargetLoginTime;
	public int AddQuizNum;
	public int TotalQuizNum;
	public int CurTurnNo;
	public int PercentAtkVal;
	
	public int SaveTurn;
	public int RandomSeed;

	public int PowupHpVal;
	public int PowupAtkVal;
	public int QuizStackCount;

	public JSONObject SingleColorStack;

	/// <summary>
	/// Fixed at four slots; Serialize and Deserialize index 0 to 3 directly, so a size change needs
	/// both updated.
	/// </summary>
	public int[] CurQuizID = new int[4];
	/// <summary>
	/// Deserialize rebuilds this only when the panel key is present; otherwise earlier entries
	/// remain.
	/// </summary>
	public List<SpecialPanelData> EnemyPanelDataList = new List<SpecialPanelData>();
	/// <summary>
	/// Typed from the class nested in Coop2PReconnectSyncData, not from the same-named class nested
	/// below.
	/// </summary>
	public Coop2PReconnectSyncData.Coop2PSyncFieldBuffData SyncFieldBuffData = new Coop2PReconnectSyncData.Coop2PSyncFieldBuffData();

	public void Serialize(JSONObject obj, bool isHostSave = false)
	{
		// Written as a string and read back with long.Parse in Deserialize.
		obj.AddField(COOP2P_SYNC_TIME, TargetLoginTime.ToString());
		obj.AddField(COOP2P_SYNC_RANDOM_SEED, RandomSeed);
		obj.AddField(COOP2P_SYNC_FIELD_BUFF_DATA, SyncFieldBuffData.Serialize());

		obj.AddField(COOP2P_SYNC_CUR_QUIZ_0, CurQuizID[0]);
		obj.AddField(COOP2P_SYNC_CUR_QUIZ_1, CurQuizID[1]);
		obj.AddField(COOP2P_SYNC_CUR_QUIZ_2, CurQuizID[2]);
		obj.AddField(COOP2P_SYNC_CUR_QUIZ_3, CurQuizID[3]);
		obj.AddField(COOP2P_SYNC_QUIZ_GET_NUM, AddQuizNum);
		obj.AddField(COOP2P_SYNC_TOTAL_QUIZ_NUM, TotalQuizNum);

		obj.AddField(COOP2P_SYNC_CUR_TURN_NO, CurTurnNo);
		obj.AddField(COOP2P_SYNC_PERCENT_ATTACK, PercentAtkVal);

		obj.AddField(COOP2P_SYNC_SAVE_TURN, SaveTurn);

		obj.AddField(COOP2P_SYNC_QUIZ_STACK_COUNT, QuizStackCount);
		
		// パネルAIのを追加
		if (EnemyPanelDataList.Count > 0)
		{
			JSONObject panelArr = new JSONObject();
			foreach (SpecialPanelData data in EnemyPanelDataList)
			{
				panelArr.Add(data.MakeJsonDataForPlayerStatus());
			}
			obj.AddField(COOP2P_PANELPROBS, panelArr);
		}
		
		// Passed through as a raw JSON object with no conversion, and read back the same way.
		obj.AddField(COOP2P_SINGLE_COLOR_STACK, SingleColorStack);
	}
	
	/// <summary>
	/// Base-class entry point; delegates to the two-argument overload.
	/// </summary>
	public override void Deserialize(JSONObject jsonObj)
	{
		Deserialize(jsonObj, false);
	}
	
	public void Deserialize(JSONObject jsonObj, bool isHostConnect)
	{
		// A missing key makes long.Parse fail, because the empty-string default is not a valid
		// long.
		TargetLoginTime = long.Parse(jsonObj.GetString(COOP2P_SYNC_TIME, string.Empty));
		RandomSeed = jsonObj.GetInt(COOP2P_SYNC_RANDOM_SEED, 0);

		// Buff state is overwritten only when the key is present; otherwise the previous buffs
		// stay.
		if (jsonObj.HasField(COOP2P_SYNC_FIELD_BUFF_DATA))
		{
			JSONObject fieldbuff = jsonObj.GetField(COOP2P_SYNC_FIELD_BUFF_DATA);
			SyncFieldBuffData.Deserialize(fieldbuff);
		}

		// 現在の問題
		CurQuizID[0] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_0, 0);
		CurQuizID[1] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_1, 0);
		CurQuizID[2] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_2, 0);
		CurQuizID[3] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_3, 0);
		AddQuizNum = jsonObj.GetInt(COOP2P_SYNC_QUIZ_GET_NUM, 0);
		TotalQuizNum = jsonObj.GetInt(COOP2P_SYNC_TOTAL_QUIZ_NUM, 0);

		CurTurnNo = jsonObj.GetInt(COOP2P_SYNC_CUR_TURN_NO, 0);
		PercentAtkVal = jsonObj.GetInt(COOP2P_SYNC_PERCENT_ATTACK, 0);

		SaveTurn = jsonObj.GetInt(COOP2P_SYNC_SAVE_TURN, 0);

		QuizStackCount = jsonObj.GetInt(COOP2P_SYNC_QUIZ_STACK_COUNT, 0);
		
		// パネルAI
		if (jsonObj.HasField(COOP2P_PANELPROBS))
		{
			// Clearing happens only inside the presence check, so arriving panels replace the list
			// instead of appending.
			EnemyPanelDataList.Clear();
			System.Collections.ArrayList arr = jsonObj.GetField(COOP2P_PANELPROBS).list;
			foreach (JSONObject panel in arr)
			{
				SpecialPanelData specialPanelData = new SpecialPanelData();
				specialPanelData.playersStatusJsonToData(panel);
				EnemyPanelDataList.Add(specialPanelData);
			}
		}
		
		// Overwritten on every call, unlike the panel list and field buffs.
		SingleColorStack = jsonObj.GetField(COOP2P_SINGLE_COLOR_STACK);
	}

	/// <summary>
	/// Chains two helpers: the JSON Unicode conversion runs first, and its result goes to the
	/// return-code replacement.
	/// </summary>
	public static string StrConvHost(string s)
	{
		return Utils.ReplaceReturnCodeToLocal(AbstractData.convertJSONUnicode2UTF8(s));
	}

	/// <summary>
	/// Sub-object holding field buffs and an attack seed, with keys "a" and "b" scoped to this
	/// object only.
	/// </summary>
	public class Coop2PSyncFieldBuffData
	{
		public const string FIELD_BUFF_LIST = "a";
		public const string ATTACK_RANDOM_SEED = "b";

		public List<FieldBuff> fieldBuffList = new List<FieldBuff>();

		public int attackRandomSeed;

		public JSONObject Serialize()
		{
			JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);

			// The list key is skipped when the list is null or empty, while the seed is always
			// written.
			if (fieldBuffList != null && 0 < fieldBuffList.Count)
			{
				JSONObject arrayJson = new JSONObject(JSONObject.Type.ARRAY);
				foreach (FieldBuff fieldBuff in fieldBuffList)
				{
					arrayJson.Add(fieldBuff.Serialize());
				}
				obj.AddField(FIELD_BUFF_LIST, arrayJson);
			}

			obj.AddField(ATTACK_RANDOM_SEED, attackRandomSeed);

			return obj;
		}
		
		public void Deserialize(JSONObject obj)
		{
			if (obj == null) return;

			// A fresh list replaces the old one before reading, so a missing list key yields an
			// empty list, whereas a null input returns early and keeps the old state.
			fieldBuffList = new List<FieldBuff>();
			if (obj.HasField(FIELD_BUFF_LIST))
			{
				System.Collections.ArrayList fieldBuffArray = obj.GetField(FIELD_BUFF_LIST).list;
				if (fieldBuffArray != null)
				{
					foreach (JSONObject fieldBuffJson in fieldBuffArray)
					{
						// Null array entries are skipped instead of being deserialized.
						if (fieldBuffJson != null)
						{
							FieldBuff fieldBuff = new FieldBuff();
							fieldBuff.Deserialize(fieldBuffJson);
							fieldBuffList.Add(fieldBuff);
						}
					}
				}
			}

			// The seed defaults to 0 when absent.
			attackRandomSeed = obj.GetInt(ATTACK_RANDOM_SEED, 0);
		}
	}
}
