/*
 * Holds one enemy's AI definition: the gambit arrays for normal, angry, counter, first-angry,
 * death-after and per-state behaviour, the conditions that trigger the angry state, and runtime
 * mode flags. It reads and writes this data in two JSON layouts, one with full key names and one
 * with single-letter keys. Each gambit entry goes through GambitData's own matching reader or
 * writer. The Attach methods let a caller merge gambit arrays that were parsed from separate JSON
 * objects into one instance. SetEnemyAIData and CopyEnemyAIData make deep copies, so battle-time
 * changes do not reach the source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// validateData counts an instance as usable only when it has at least one normal gambit.
/// </summary>
public class EnemyAIData : AbstractData
{
	/// <summary>
	/// Full-name keys for the angry trigger parameters. The short-key layout stores type, value and
	/// attribute under "c", "d" and "e", and the two turn counts under "j" and "k".
	/// </summary>
	public const string KEY_ANGRY_TYPE     = "ToAngryType";
	public const string KEY_ANGRY_VALUE    = "ToAngryValue";
	public const string KEY_ANGRY_ATTR     = "AngryAttr";

	// 怒り状態発動パラメータ
	public const string KEY_ANGRY_NUMFIRST_TURN = "AngryNumFirstTurn";
	public const string KEY_ANGRY_NUM_TURN = "AngryNumTurn";

	/// <summary>
	/// Kept in toAngryType as its int value. None (0) is what the loaders store when no angry data
	/// is present.
	/// </summary>
	public enum ToAngryType{
		None,
		LessHP,             // 自身体力が〇〇％以下
		MoreTotalTurn,      // 全体ターンが〇〇以上
		LessTotalTurn,      // 全体ターンが〇〇以下
		MoreBattleTurn,     // 戦闘ターンが〇〇以上
		LessBattleTurn,     // 戦闘ターンが〇〇以下
		HasCard,            // 指定カードを持っている
		DontHaveCard,       // 指定カードを持っていない
		HasAttrCard,        // 指定属性のカードを持っている
		DontHaveAttrCard,   // 指定属性のカードを持っていない
		MoreDeadNumEnemy,   // 倒された数が指定体数以上
		MoreChain,          // 味方チェインが指定回数以上
	}

	public int id;				// ID
	public string comment = string.Empty;	// エディット用コメント
	public int toAngryType;     // 怒り状態移行条件タイプ
	public int toAngryValue;    // 怒り状態移行条件設定値
	/// <summary>
	/// -1 is the "no attribute" value, both at construction and after a load without angry gambits.
	/// </summary>
	public int angryAttr = -1;  // 怒り状態移行条件属性
	public int angryNumFirstTurn; // 怒り状態発動ターン
	public int angryNumTurn; // ターン数
	public GambitData[]	gambits;			// 通常時ギャンビット
	public GambitData[]	angryGambits;		// 怒り状態ギャンビット(無い場合はnull)
	public GambitData[]	counterGambits;		// カウンター時ギャンビット(無い場合はnull)
	public GambitData[] firstAngryGambits;  // 怒り状態になる時、最初に発動する行動(無い場合はnull)
	public GambitData[] deathAfterGambits;  // 死に際に発動する行動
	public bool isAngryMode = false;		// 怒り状態?

	public bool isFirstAngryAttacking; //初回怒り状態開始フラグ
	public bool isCounterMode = false;		// カウンター状態?
	public bool isDeathAfterActionMode = false;//死に際を発動するか
	public bool isDeathAfterAttacking;//死に際状態中か
	public bool isFinishedDeathAfterAction;//死に際を行動済みか

	public bool isMultiActionGambit = false;//複数行動するか
	public bool isMultiActionAngryGambit = false;//怒り状態時に複数行動するか
	public bool isMultiActionCounterGambit = false;//報復時に複数行動するか
	public bool isMultiActionFirstAngryGambit = false;//怒りになる瞬間の行動で複数行動
	public bool isMultiActionDeathAfterGambit = false;//死に際で複数行動

	/// <summary>
	/// The JSON loaders append to this list without clearing it first. SetEnemyAIData clears it
	/// before it copies.
	/// </summary>
	public List<GambitData[]>	stateGambits = new List<GambitData[]>();			// ステート毎のギャンビット(状態数分)

	public EnemyAIData ()
	{
	}

	public override bool validateData() {
		if(gambits != null && gambits.Length > 0){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Passing null leaves the current array as it is, so an absent section never wipes data that
	/// was already attached.
	/// </summary>
	public void AttachAngryGambitData(GambitData[] targetGambitDataList){
		if(targetGambitDataList == null){ return; }
		angryGambits = targetGambitDataList;
	}

	public void AttachCounterGambitData(GambitData[] targetGambitDataList){
		if(targetGambitDataList == null){ return; }
		counterGambits = targetGambitDataList;
	}

	/// <summary>
	/// Overwrites all five angry parameters. A key missing from a partial parameter object falls
	/// back to its default (None, 0, -1, 0, 0) and does not keep its old value.
	/// </summary>
	public void AttachAngryParam(JSONObject json)
	{
		if (json == null)
			return;
		toAngryType = json.GetInt(KEY_ANGRY_TYPE, (int)ToAngryType.None);
		toAngryValue = json.GetInt(KEY_ANGRY_VALUE, 0);
		angryAttr = json.GetInt(KEY_ANGRY_ATTR,-1);
		angryNumFirstTurn = json.GetInt(KEY_ANGRY_NUMFIRST_TURN,0);
		angryNumTurn = json.GetInt(KEY_ANGRY_NUM_TURN,0);
	}

	public void AttachImmidiateAngryGambitData(GambitData[] targetGambitDataList){
		if(targetGambitDataList == null){ return; }
		firstAngryGambits = targetGambitDataList;
	}
	public void AttachDeathAfterGambitData(GambitData[] deathAfterGambitDataList){
		if(deathAfterGambitDataList == null){ return; }
		deathAfterGambits = deathAfterGambitDataList;
	}

	/// <summary>
	/// "Gambits" is read with no check, and JsonToGambits iterates its list, so that field must be
	/// present. Death-after gambits are never read here and arrive only through
	/// AttachDeathAfterGambitData.
	/// </summary>
	public void json2EnemyAIData(JSONObject json){

		// ギャンビット
		JSONObject gambitArray = json.GetField("Gambits");
		gambits = JsonToGambits(gambitArray);

		// 怒り状態ギャンビット
		if(json.HasField("AngryGambits"))
		{
			JSONObject angryArray = json.GetField("AngryGambits");
			angryGambits = JsonToGambits(angryArray);
			// Angry parameters are read only alongside angry gambits. Without those gambits the
			// else branch resets them, but isAngryMode keeps whatever value it had before.
			toAngryType = json.GetInt(KEY_ANGRY_TYPE, (int)ToAngryType.None);
			toAngryValue = json.GetInt(KEY_ANGRY_VALUE, 0);
			angryAttr = json.GetInt(KEY_ANGRY_ATTR,-1);
			angryNumFirstTurn = json.GetInt(KEY_ANGRY_NUMFIRST_TURN,0);
			angryNumTurn = json.GetInt(KEY_ANGRY_NUM_TURN,0);
			isAngryMode = json.GetBool("IsAngryMode",false);		// 怒り状態から読み込みたい場合セット
		}
		else	// なければパラメータを初期化
		{
			toAngryType = (int)ToAngryType.None;
			toAngryValue = 0;
			angryAttr = -1;
			angryNumFirstTurn = 0;
			angryNumTurn = 0;
		}

		// 報復時
		if(json.HasField("CounterGambits"))
		{
			JSONObject counterArray = json.GetField("CounterGambits");
			counterGambits = JsonToGambits(counterArray);
		}

		if(json.HasField("StateGambits"))
		{
			// Each element of "StateGambits" becomes one gambit array, appended in JSON order.
			ArrayList stateGambitArray = json.GetField("StateGambits").list;
			foreach (JSONObject json2 in stateGambitArray) {
				stateGambits.Add(JsonToGambits(json2));
			}
		}

		// 怒り状態になるとき最初に行動
		if(json.HasField("FirstAngryGambits"))
		{
			JSONObject angryArray = json.GetField("FirstAngryGambits");
			firstAngryGambits = JsonToGambits(angryArray);
		}

		// A missing ID becomes 0, which still loads but carries no identity.
		id = json.GetInt("ID",0);
		comment = json.GetString("Comment",string.Empty);

	}

	/// <summary>
	/// Mirrors json2EnemyAIData. The angry parameters and IsAngryMode are written only when
	/// angryGambits is non-null, so reading the result back resets them otherwise. gambits must be
	/// non-null because GambitsToJson iterates it.
	/// </summary>
	public JSONObject ToJson()
	{
		// エディタ専用
		JSONObject root = new JSONObject(JSONObject.Type.OBJECT);

		// ギャンビット
		root.AddField("Gambits",GambitsToJson(gambits));

		if(angryGambits != null)
		{
			root.AddField("AngryGambits",GambitsToJson(angryGambits));
			root.AddField(KEY_ANGRY_TYPE,toAngryType);
			root.AddField(KEY_ANGRY_VALUE,toAngryValue);
			root.AddField(KEY_ANGRY_ATTR,angryAttr);
			root.AddField(KEY_ANGRY_NUMFIRST_TURN,angryNumFirstTurn);
			root.AddField(KEY_ANGRY_NUM_TURN,angryNumTurn);
			root.AddField("IsAngryMode",isAngryMode);
		}

		if(counterGambits != null){
			root.AddField("CounterGambits",GambitsToJson(counterGambits));
		}
		if(firstAngryGambits != null){
			root.AddField("FirstAngryGambits",GambitsToJson(firstAngryGambits));
		}

		// The state arrays are written only when at least one exists, so an empty list produces no
		// "StateGambits" key.
		if(stateGambits.Count > 0){
			JSONObject stateRoot = new JSONObject(JSONObject.Type.OBJECT);
			foreach(GambitData[] states in stateGambits){
				stateRoot.Add(GambitsToJson(states));
			}
			root.AddField("StateGambits",stateRoot);
		}

		root.AddField("ID",id);
		root.AddField("Comment",comment);

		return root;
	}

	// json to data (data_comp/ai.bin)
	public void json2EnemyAIDataCompKey(JSONObject json){

		// ギャンビット
		JSONObject gambitArray = json.GetField("a");
		// Short-key layout: "a" normal, "b" angry, "c"–"f" angry type/value/attribute/mode, "g"
		// id, "h" comment, "i" state gambits, "j"–"k" angry turn counts. The "a" and "b" gambits
		// use the compact GambitData reader.
		gambits = JsonToGambits(gambitArray,true);

		// This result is cached because the turn counts "j"/"k" are read at the end under the same
		// condition.
		bool hasAngryGambit = json.HasField("b");
		// 怒り状態ギャンビット
		if(hasAngryGambit)
		{
			JSONObject angryArray = json.GetField("b");
			angryGambits = JsonToGambits(angryArray,true);
			toAngryType = json.GetInt("c",(int)ToAngryType.None);
			toAngryValue = json.GetInt("d",0);
			angryAttr = json.GetInt("e",-1);
			isAngryMode = json.GetBool("f",false);		// 怒り状態から読み込みたい場合セット
		}
		else	// なければパラメータを初期化
		{
			toAngryType = (int)ToAngryType.None;
			toAngryValue = 0;
			angryAttr = -1;
		}

		id = json.GetInt("g",0);
		comment = json.GetString("h",string.Empty);

		if(json.HasField("i"))
		{
			// These state entries are parsed with JsonToGambits' default, non-compact flag.
			ArrayList stateGambitArray = json.GetField("i").list;
			foreach (JSONObject json2 in stateGambitArray) {
				stateGambits.Add(JsonToGambits(json2));
			}
		}

		if(hasAngryGambit){
			angryNumFirstTurn = json.GetInt("j",0);
			angryNumTurn = json.GetInt("k",0);
		}else{
			angryNumFirstTurn = 0;
			angryNumTurn = 0;
		}
	}
	
	/// <summary>
	/// Writes the same letter layout that json2EnemyAIDataCompKey reads. "j" and "k" appear only
	/// together with "b".
	/// </summary>
	public JSONObject ToJsonCompKey()
	{
		// エディタ専用
		JSONObject root = new JSONObject(JSONObject.Type.OBJECT);

		// ギャンビット
		root.AddField("a",GambitsToJson(gambits,true));

		if(angryGambits != null)
		{
			root.AddField("b",GambitsToJson(angryGambits,true));
			root.AddField("c",toAngryType);
			root.AddField("d",toAngryValue);
			root.AddField("e",angryAttr);
			root.AddField("f",isAngryMode);
		}

		root.AddField("g",id);
		root.AddField("h",comment);

		if(stateGambits.Count > 0){
			JSONObject stateRoot = new JSONObject(JSONObject.Type.OBJECT);
			foreach(GambitData[] states in stateGambits){
				stateRoot.Add(GambitsToJson(states));
			}
			root.AddField("i",stateRoot);
		}

		if(angryGambits != null){
			root.AddField("j",angryNumFirstTurn);
			root.AddField("k",angryNumTurn);
		}

		return root;
	}
	
	/// <summary>
	/// Builds one GambitData per element of arrayJson.list, in order. isComp chooses the
	/// compact-key or full-key reader. An empty list gives an empty array, not null.
	/// </summary>
	GambitData[] JsonToGambits(JSONObject arrayJson, bool isComp = false){
		List<GambitData> list = new List<GambitData>();
		foreach (JSONObject json1 in arrayJson.list) {
			GambitData data = new GambitData();
			if(isComp){
				data.json2GambitDataCompKey(json1);
			}else{
				data.json2GambitData(json1);
			}
			list.Add(data);
		}
		return list.ToArray();
	}

	/// <summary>
	/// Produces a JSON array in the same order as the input. The array must be non-null. isComp
	/// chooses the writer that matches the reader used in JsonToGambits.
	/// </summary>
	JSONObject GambitsToJson(GambitData[] gambits, bool isComp = false){
		JSONObject root = new JSONObject(JSONObject.Type.ARRAY);
		foreach(GambitData data in gambits){
			JSONObject gambitObj;
			if(isComp){
				gambitObj = data.ToJsonCompKey();
			}else{
				gambitObj = data.ToJson();
			}
			root.Add(gambitObj);
		}
		return root;
	}

	/// <summary>
	/// Deep copy: each non-null GambitData is duplicated through CopyGambitData, and null slots
	/// stay null at the same index. data.gambits must be non-null. isFirstAngryAttacking and the
	/// death-after mode flags are not copied.
	/// </summary>
	public void SetEnemyAIData( EnemyAIData data )
	{
		id = data.id;
		comment = data.comment;

		this.toAngryType = data.toAngryType;
		this.toAngryValue = data.toAngryValue;
		this.angryAttr = data.angryAttr;
		this.angryNumFirstTurn = data.angryNumFirstTurn;
		this.angryNumTurn = data.angryNumTurn;

		gambits = new GambitData[data.gambits.Length];

		for(int i = 0; i < data.gambits.Length;i++){
			if(data.gambits[i] == null){ continue; }
			GambitData calcData = GambitData.CopyGambitData(data.gambits[i]);
			gambits[i] = calcData;
		}

		SetEnemyAIGambitData(data.angryGambits,out angryGambits);
		SetEnemyAIGambitData(data.counterGambits,out counterGambits);
		SetEnemyAIGambitData(data.firstAngryGambits,out firstAngryGambits);
		SetEnemyAIGambitData(data.deathAfterGambits,out deathAfterGambits);

		// Clearing first means repeated calls replace the state gambits instead of stacking copies
		// on top of old ones.
		stateGambits.Clear();

		foreach(GambitData[] gambits in data.stateGambits){

			GambitData[] sGambits = new GambitData[gambits.Length];
			
			for(int i = 0; i < gambits.Length;i++){
				if(gambits[i] == null){ continue; }
				GambitData calcData = GambitData.CopyGambitData(gambits[i]);
				sGambits[i] = calcData;
			}

			stateGambits.Add(sGambits);
		}

		isAngryMode = data.isAngryMode;
		isCounterMode = data.isCounterMode;
		isMultiActionGambit = data.isMultiActionGambit;//複数行動するか
		isMultiActionAngryGambit = data.isMultiActionAngryGambit;//怒り状態時に複数行動するか
		isMultiActionCounterGambit = data.isMultiActionCounterGambit;//報復時に複数行動するか
		isMultiActionFirstAngryGambit = data.isMultiActionFirstAngryGambit;//怒りになる瞬間の行動で複数行動
		isMultiActionDeathAfterGambit = data.isMultiActionDeathAfterGambit;//死に際で複数行動
	}
	
	/// <summary>
	/// A null source gives a null target, which keeps the "null means absent" rule of the optional
	/// gambit arrays. Otherwise the result has the same length and independent copies.
	/// </summary>
	private void SetEnemyAIGambitData( GambitData[] _datas, out GambitData[] targetGambits){

		if(_datas == null){
			targetGambits = null;
			return;
		}

		targetGambits = new GambitData[_datas.Length];
		for(int i = 0; i < _datas.Length;i++){
			if(_datas[i] == null){ continue; }
			GambitData calcData = GambitData.CopyGambitData(_datas[i]);
			targetGambits[i] = calcData;
		}
	}

	/// <summary>
	/// Returns null for null input. Otherwise it returns a new instance filled by SetEnemyAIData,
	/// so callers can change the copy freely.
	/// </summary>
	public static EnemyAIData CopyEnemyAIData( EnemyAIData data )
	{
		if( data == null )
			return null;

		EnemyAIData ret = new EnemyAIData();
		ret.SetEnemyAIData(data);
		return ret;
	}


	
}
