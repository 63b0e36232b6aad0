/*
 * Keeps revival enemy templates parsed from JSON in m_revivalDic, and per-battle copies of them in
 * m_currentRevivalDic. Each enemy's revivalEnemyId names the key of the enemy it revives into.
 * SetupCurrentRevivalEnemies builds the copies and rewires links to point at them. The search
 * methods then walk these chains forward by key, or backward by finding which enemy points at an
 * entry, and ReflectRefelence re-links each copy to its template.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RevivalEnemyData : AbstractData {
	public Dictionary<int, EnemyData> m_revivalDic = new Dictionary<int, EnemyData>();
	public Dictionary<int, EnemyData> m_currentRevivalDic = new Dictionary<int, EnemyData>();//蘇生先状態を取得(スワップorステータス書込)する為の辞書

	public override void json2Data(JSONObject jsonObject){
		foreach(string s in jsonObject.keys){
			// デコード
			JSONObject cardObject = jsonObject.GetField(s);
			EnemyData enemyData = new EnemyData();
			enemyData.json2Card(cardObject);
			m_revivalDic.Add(int.Parse(s), enemyData);
		}
	}

	public override bool validateData(){
		if(m_revivalDic.Count > 0) return true;
		return false;
	}

	/// <summary>
	/// Recursively follows the template chain from revival_id, adding each template not already in
	/// list. It stops at an id with no template or at a revivalEnemyId of 0 or less.
	/// </summary>
	public void SetRevivalArrayList(ArrayList list, int revival_id){
		EnemyData enemyData = null;
		m_revivalDic.TryGetValue(revival_id, out enemyData);
		if(enemyData == null){
			return;
		}
		if(!list.Contains(enemyData)){
			list.Add(enemyData);
		}
		if(enemyData.revivalEnemyId > 0){
			SetRevivalArrayList(list, enemyData.revivalEnemyId);
		}
	}

	public EnemyData GetCurrentRevivalEnemyData(int key){
		if(m_currentRevivalDic == null){
			return null;
		}
		if(!m_currentRevivalDic.ContainsKey(key)){
			return null;
		}
		EnemyData enemyData;
		m_currentRevivalDic.TryGetValue(key, out enemyData);
		return enemyData;
	}

	public List<EnemyData> GetCurrentRevivalEnemyDataList(){
		List<EnemyData> tempList = new List<EnemyData>();
		foreach(int id in m_currentRevivalDic.Keys){//スポーンのさせてない蘇生対象をEnemyListにぶち込む(死亡/execPowerによるスポーン中判定の為)
			EnemyData temp = null;
			m_currentRevivalDic.TryGetValue(id, out temp);
			if(temp!=null){
				tempList.Add(temp);
			}
		}
		return tempList;
	}

	/// <summary>
	/// Returns the first enemy along the chain that is still alive or has no next link; if key is
	/// not in the dictionary, the last enemy seen (prev) is returned. Example: A (hp 0) links to B
	/// (hp 0), which links to C (hp 5), so C is returned.
	/// </summary>
	public EnemyData SearchCurrentRevivalEnemyData(int key, EnemyData prev){
		EnemyData enemyData = GetCurrentRevivalEnemyData(key);
		if(enemyData != null){//次データあり
			//生存or終端なら真っ先に返す　次の次のデータは無関係
			if(enemyData.currentHp > 0 || enemyData.revivalEnemyId <= 0){
				return enemyData;
			}
			return SearchCurrentRevivalEnemyData(enemyData.revivalEnemyId, enemyData);
		}else{
			return prev;
		}
	}

	/// <summary>
	/// Returns 0 when data is not a value in the dictionary, so 0 doubles as the not-found result.
	/// </summary>
	public int SearchCurrentRevivalDataKey(EnemyData data){//Value参照から情報Idの参照を獲得
		int key = 0;
		foreach(int id in m_currentRevivalDic.Keys){
			EnemyData enemyData = null;
			m_currentRevivalDic.TryGetValue(id, out enemyData);
			if( enemyData!= null && enemyData == data){
				key = id;
				break;
			}
		}
		return key;
	}

	/// <summary>
	/// Counts links from start to current: for start to X to Y with current Y, the result is 2. If
	/// current is never reached, the number of enemies in the chain is returned.
	/// </summary>
	public int GetCurrentRevivalIndex(EnemyData start, EnemyData current){
		EnemyData loop = start;
		int index = 0;
		while(loop != null){
			index++;
			loop = GetCurrentRevivalEnemyData(loop.revivalEnemyId);
			if(loop == current){ break; }
		}
		return index;
	}

	/// <summary>
	/// 複製されたコンテナから探す
	/// </summary>
	/// <param name="next">Next.</param>
	public EnemyData GetPrevCurrentRevivalEnemyData(EnemyData next){
		EnemyData temp = null;
		int Id = -1;
		foreach(int id in m_currentRevivalDic.Keys){
			EnemyData enemyData;
			m_currentRevivalDic.TryGetValue(id, out enemyData);
			if(enemyData == next){
				Id = id;
				break;
			}
		}
		// Both loops keep the last match rather than the first, so an enemy from the GameManager
		// list wins over a copy that points at the same key. The result is null when nothing
		// points at next, which ends the walk in GetRevivalRootEnemyData.
		foreach(EnemyData data in GetCurrentRevivalEnemyDataList()){
			if(data.revivalEnemyId == Id){
				temp = data;
			}
		}
		ArrayList currentEnemys = GameManager.GetInstance().GetCurrentEnemyDataList();
		if(currentEnemys!=null){
			foreach(EnemyData data in currentEnemys){
				if(data.revivalEnemyId == Id){
					temp = data;
				}
			}
		}
		return temp;
	}

	public EnemyData GetRevivalRootEnemyData(EnemyData currentEnemy){
		// If currentEnemy is null, the new empty EnemyData is returned. Otherwise the walk goes
		// back until nothing points at the current enemy, and that enemy is the root.
		EnemyData temp = new EnemyData();
		EnemyData pre = currentEnemy;
		while(pre!=null){
			temp = pre;
			pre = GetPrevCurrentRevivalEnemyData(temp);
		}
		return temp;
	}

	public void SetupCurrentRevivalEnemies(ArrayList list){//全Enemiesが追加された初回のみに蘇生先を複製するためにList経由で呼び出す
		if(list==null) return;
		ResetCurrentRevivalEnemies();
		foreach(EnemyData data in list){
			if(data.revivalEnemyId > 0){
				int revivalId = data.revivalEnemyId;
				EnemyData prev = data;
				while(revivalId > 0){
					EnemyData target = null;
					m_revivalDic.TryGetValue(revivalId, out target);
					if(target == null) break;

					EnemyData copy = EnemyData.CopyEnemyData(target);
					bool bInput = false;
					//内容が追加済みの辞書に追加しようとしていて上書きと誤解しないように
					while(!bInput){
						if(m_currentRevivalDic.ContainsKey(revivalId)){
							revivalId++;
						}else{
							prev.revivalEnemyId = revivalId;
							m_currentRevivalDic.Add(revivalId, copy);
							bInput = true;
						}
					}
					revivalId = copy.revivalEnemyId;
					prev = copy;
				}
			}
		}

	}

	public void ResetCurrentRevivalEnemies(){
		m_currentRevivalDic.Clear();
	}

	public void ReflectRefelence(){//蘇生先候補データに現在敵終端突合でデータ参照をセットし直す
		foreach(EnemyData data in GetCurrentRevivalEnemyDataList()){
			EnemyData target = null;
			// The lookup uses the copy's id, not its dictionary key, because setup may have moved
			// the key up. Copies whose id has no template are left as they are.
			m_revivalDic.TryGetValue(data.id, out target);
			if(target != null){
				data.SetCardRefelence(target);
				data.SetEnemyReference(target);
			}
		}
	}
}
