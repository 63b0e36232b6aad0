/*
 * Snapshots each Enemy's raid sync state into LSSingleRaidEnemyData, keyed by its index in the
 * given array, and packs the dictionary into a string with ObjectPacker. Parse unpacks that string
 * back into the index-keyed dictionary, and ConvertRaidSyncEnemyData turns one entry into a
 * RaidReconnectSyncData.RaidSyncEnemyData, so a load runs Parse first and then converts each
 * value. The same field set appears in all three places, and a field left out of any one of them
 * is lost between save and reload.
 */
using System.Collections.Generic;
using MsgPack;
using UnityEngine;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

/// <summary>
/// LocalSave用のデータ保持クラス.
/// </summary>
public class LSSingleRaidEnemyData
{
    public int hp;//Hp
	public int curTurn;//残り攻撃ターン
	public int stun;//スタン蓄積値
    public int restStun;//耐性値
	public int stunMagnification;
    public int attr;//属性
    public int initAttr;//最初の属性
    public bool isAngry;//怒りフラグ
    public bool isDead;//死亡フラグ
    public bool isRepop;//再ポップフラグ
    public int repopedID;//再ポップしたら保存
    public int stateID;
    public int stateTurn;//現在の状態を継続しているターン数
    public Dictionary<int, string> answerDamageLocatorSpecificQuiz;  // 回答ダメージロケータを無効状態、またはモンスター特異クイズで使っている場合のクイズ判定結果
    public int[] globalVariableList;
	public int quizChangeCharaIndex;
	public int quizMultiAnswerIndex;
    /// <summary>
    /// These initializers hold only until MakeSaveString overwrites stateCount, the name strings
    /// and nowBgmId from the enemy's sync data, so a null there is stored as null.
    /// </summary>
    public Dictionary<int, int> stateCount = new Dictionary<int, int>();
    public string idleAnimationName = string.Empty;
    public string loopEffectName = string.Empty;
    public string modelTexName = string.Empty;
    public string activeObjectName = string.Empty;
    public string exAnimNameList = string.Empty;
    public string exCamAnimNameList = string.Empty;
    public int nowBgmId = -1;
}

/// <summary>
/// Cocos移植向けのデータ保持クラス.
/// </summary>
public class LSSingleRaidEnemyDataManager
{
	/// <summary>
	/// EnemyのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(Enemy[] enemyList)
	{        
		// A null or empty array and an array holding only nulls both give an empty string, which
		// Parse maps to null.
		if (enemyList == null || enemyList.Length == 0)
		{
			return string.Empty;
		}

        // Keys are array positions, not enemy IDs: for [e0, null, e2] the keys are 0 and 2, so a
        // reader must not assume the keys run from 0 to Count-1.
        var tmpEnemy = new Dictionary<int, LSSingleRaidEnemyData>();

        var enemyListNum = enemyList.Length;
        for (int index = 0; index < enemyListNum; index++)
        {
            var enemy = enemyList[index];
            if(enemy == null)
                continue;

            var tmp = new LSSingleRaidEnemyData();
            var syncData = enemy.MakeRaidSyncEnemyData();

            tmp.hp = syncData.hp;
            tmp.curTurn = syncData.curTurn;
            tmp.stun = syncData.stun;
            tmp.restStun = syncData.restStun;
            tmp.stunMagnification = syncData.stunMagnification;
            tmp.attr = syncData.attr;
            tmp.initAttr = syncData.initAttr;
            tmp.isAngry = syncData.isAngry;
            tmp.isDead = syncData.isDead;
            tmp.isRepop = syncData.isRepop;
            tmp.repopedID = syncData.repopedID;
            tmp.stateID = syncData.stateID;
            tmp.stateTurn = syncData.stateTurn;
            // globalVariableList, stateCount and answerDamageLocatorSpecificQuiz are reference
            // types assigned directly, so the LS object shares them with the sync data until it is
            // packed.
            tmp.globalVariableList = syncData.globalVariableList;
            tmp.idleAnimationName = syncData.idleAnimationName;
            tmp.loopEffectName = syncData.loopEffectName;
            tmp.modelTexName = syncData.modelTexName;
            tmp.activeObjectName = syncData.activeObjectName;
            tmp.exAnimNameList = syncData.exAnimNameList;
            tmp.exCamAnimNameList = syncData.exCamAnimNameList;
            tmp.nowBgmId = syncData.nowBgmId;
            tmp.quizChangeCharaIndex = syncData.quizChangeCharaIndex;
            tmp.quizMultiAnswerIndex = syncData.quizMultiAnswerIndex;
            tmp.stateCount = syncData.stateCount;
            tmp.answerDamageLocatorSpecificQuiz = syncData.answerDamageLocatorSpecificQuiz;

            if (!tmpEnemy.ContainsKey(index))
            {
                tmpEnemy.Add(index, tmp);
            }
        }        

        // Reached when every element was null.
        if (tmpEnemy.Count == 0)
        {
            return string.Empty;
        }

		#region temp save

		var packer = new ObjectPacker();
		return packer.PackAndStringizing(tmpEnemy);
		#endregion
	}

	/// <summary>
	/// string型データをEnemy型データで返す
	/// </summary>
	public static Dictionary<int, LSSingleRaidEnemyData> Parse(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}

		#region temp save

		var packer = new ObjectPacker();
		var buffer = packer.GetBytes(str);
        // Returns the same index-keyed dictionary that MakeSaveString packed; converting its
        // values is left to ConvertRaidSyncEnemyData.
        var data = packer.Unpack<Dictionary<int, LSSingleRaidEnemyData>>(buffer);

		#endregion
		return data;
	}

    /// <summary>
    /// 再接続のためにRaidSyncEnemyDataのデシリアライズ用のLSSingleRaidEnemyDataをRaidSyncEnemyDataに変換する
    /// </summary>
    public static RaidReconnectSyncData.RaidSyncEnemyData ConvertRaidSyncEnemyData(LSSingleRaidEnemyData src)
    {
        // A null src still yields a new RaidSyncEnemyData with its default field values rather
        // than null, so callers get an object either way.
        var tmp = new RaidReconnectSyncData.RaidSyncEnemyData();
        if (src != null)
        {
            tmp.hp = src.hp;
            tmp.curTurn = src.curTurn;
            tmp.stun = src.stun;
            tmp.restStun = src.restStun;
            tmp.stunMagnification = src.stunMagnification;
            tmp.attr = src.attr;
            tmp.initAttr = src.initAttr;
            tmp.isAngry = src.isAngry;
            tmp.isDead = src.isDead;
            tmp.isRepop = src.isRepop;
            tmp.repopedID = src.repopedID;
            tmp.stateID = src.stateID;
            tmp.stateTurn = src.stateTurn;
            // Array and dictionary fields are handed over by reference, so the result shares them
            // with src.
            tmp.globalVariableList = src.globalVariableList;
            tmp.idleAnimationName = src.idleAnimationName;
            tmp.loopEffectName = src.loopEffectName;
            tmp.modelTexName = src.modelTexName;
            tmp.activeObjectName = src.activeObjectName;
            tmp.exAnimNameList = src.exAnimNameList;
            tmp.exCamAnimNameList = src.exCamAnimNameList;
            tmp.nowBgmId = src.nowBgmId;
            tmp.quizChangeCharaIndex = src.quizChangeCharaIndex;
            tmp.quizMultiAnswerIndex = src.quizMultiAnswerIndex;
            tmp.stateCount = src.stateCount;
            tmp.answerDamageLocatorSpecificQuiz = src.answerDamageLocatorSpecificQuiz;
        }
        return tmp;
    }
}
