/*
 * Keeps co-op battle commands in seven separate FIFO queues, one per kind: party attacks, enemy
 * attacks, party deaths, shouts, coop-quiz start, coop-quiz attack, and an async queue that
 * HasContinueCommand scans for Continue. Producers add through the Enque* methods, and the battle
 * loop drains each kind on its own with the matching Deque* method. Every Deque* method returns
 * null instead of throwing when its queue is empty. MergePartyAttackQue rewrites the party queue
 * so each memberID appears once. Initialize and ResetAllQue empty every queue at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Coop2PBattleQueue : MonoBehaviour {

	// バトルコマンドタイプ
	public enum CommandType
	{
		PartyAttack,// 味方攻撃
		EnemyAttack,// 敵攻撃
		Shout,      // 煽り
		CoopQuiz,   // 2人ありがとうクイズ
		CoopAttack, // 2人ありがとう攻撃
		Died,       // 死亡
		Continue,   // コンティニュー
		Logout,		// ログアウト
		Login,      // ログイン
		Reconnect,  // 再接続
		CoopMemberStart,	// クイズメンバー交代開始時
		CoopMemberComplete,	// クイズメンバー交代完了時
		/// <summary>
		/// Max comes after the last command kind, so its int value equals the number of kinds
		/// before it (12).
		/// </summary>
		Max
	}

	// バトルコマンドデータ
	public class CommandData
	{
		/// <summary>
		/// Holds a CommandType cast to int. HasContinueCommand compares it against
		/// (int)CommandType.Continue.
		/// </summary>
		public int type;
		public long memberID;
		public int data;
		/// <summary>
		/// Starts at -1 unless the sender assigns a skill type.
		/// </summary>
		public int skillType = -1;
	}

	// 味方、敵の攻撃データ
	public class CommandDataAttack : CommandData
	{
		/// <summary>
		/// MergePartyAttackQue overwrites and pads this list when one member has several queued
		/// attacks.
		/// </summary>
		public List<Coop2PAttackData> damage;		
	}
	public class CommandDataShout : CommandData
	{
		public int emoType;
	}

	// 真偽データ
	public class CommandDataBool : CommandData
	{
		public bool isTrue;
	}

	// ユーザーデータ
	public class CommandDataUser : CommandData
	{
		public int attr;
	}

	// 2人ありがとう攻撃データ
	public class CommandDataCoopAttack : CommandData
	{
		public int damage;
		public int mode;
	}

	/// <summary>
	/// ログイン処理データ
	/// </summary>
	public class CommandDataLogin : CommandData
	{
		/// <summary>
		/// ログイン時間
		/// </summary>
		public long loginTime;
	}

	// アーススクロールを使用する処理のキュー
	private Queue<CommandData> m_asyncQue = new Queue<CommandData>();

	//味方キュー
	private Queue<CommandData> m_partyAttackQue = new Queue<CommandData>();

	//敵攻撃キュー
	private Queue<CommandData> m_enemyAttackQue = new Queue<CommandData>();

	//味方の死亡キュー
	private Queue<CommandData> m_partyDieQue = new Queue<CommandData>();

	//あおりキュー
	private Queue<CommandData> m_shoutQue = new Queue<CommandData>();

	// 二人ありがとう開始キュー
	private Queue< CommandData > m_coopStartQue = new Queue< CommandData >();

	// 二人ありがとう攻撃キュー
	private Queue< CommandData > m_coopAttackQue = new Queue< CommandData >();

	/// <summary>
	/// 二人ありがとう用の準備
	/// </summary>
	public CommandData[] GetPartyAttackList() {
		// Returns a snapshot array in queue order and leaves the queue itself intact, unlike
		// DequePartyAttackData.
		return m_partyAttackQue.ToArray();
	}

	/// <summary>
	/// パーティの攻撃キューの削除
	/// </summary>
	public void ClearPartyAttackQue() {
		m_partyAttackQue.Clear();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Only delegates to ResetAllQue, so both leave the component in the same empty state.
		ResetAllQue();
	}

	// キュリセット
	public void ResetAllQue()
	{
		// Clearing the async queue also drops any pending Continue command, so HasContinueCommand
		// returns false afterwards.
		m_asyncQue.Clear();
		m_partyAttackQue.Clear();
		m_enemyAttackQue.Clear();
		m_partyDieQue.Clear();
		m_shoutQue.Clear();
		m_coopStartQue.Clear();
		m_coopAttackQue.Clear();
	}

	/// <summary>
	/// 敵攻撃キューの削除
	/// </summary>
	public void ClearEnemyAttackData()
	{
		m_enemyAttackQue.Clear();
	}

	/// <summary>
	/// 指定したキャラクターのコマンドのダメージを統合
	/// </summary>
	public void MergePartyAttackQue()
	{
		// キャラクターの攻撃コマンドを格納しなおすリスト
		List < CommandDataAttack > tempList = new List< CommandDataAttack >();

		// キャラクター数分ループ
		while( m_partyAttackQue.Count > 0 ) {

			// Stays true unless an already stored entry has the same memberID.
			bool isNoList = true;

			// The cast relies on the party queue holding only CommandDataAttack. EnquePartyAttack
			// enforces this through its parameter type.
			CommandDataAttack tempData = (CommandDataAttack)m_partyAttackQue.Dequeue();

			// 格納されているキャラクターの情報と一致した場合は格納しなおすリスト内を検索
			tempList.ForEach(
				delegate(CommandDataAttack _tempData) {
					// memberIDs in tempList are unique, so at most one stored entry matches.
					if( _tempData.memberID == tempData.memberID ) {
						isNoList = false;

						//格納しなおすリストをスキル数でAdd
						int addCount = tempData.damage.Count - _tempData.damage.Count;
						// Pads the stored list with zero-damage entries (type 0, attr -1) up to
						// the newer list's length. When the newer list is shorter, addCount is
						// negative and nothing is added.
						for( int i = 0; i < addCount; i++ ) {
							var atkdmg = new Coop2PAttackData();
							atkdmg.type = 0;
							atkdmg.attr = -1;
							atkdmg.damage = 0;
							_tempData.damage.Add( atkdmg );
						}
						// The newer entries overwrite the stored ones index by index. For example,
						// stored [a,b,c] with newer [x,y] gives [x,y,c]. Stored [a,b] with newer
						// [x,y,z] is first padded to [a,b,0] and then becomes [x,y,z].
						for( int i = 0; i < tempData.damage.Count; i++ ) {
							_tempData.damage[i] = tempData.damage[i];
						}
					}
				}
			);
			// やってた追加リストに存在しない場合は格納
			if( isNoList ) {
				// The first command for a member becomes the stored entry. Later commands only
				// contribute their damage lists, so their other fields are discarded.
				tempList.Add( tempData );
			}
		}
		m_partyAttackQue.Clear();
		// Re-enqueues in order of each member's first appearance. For example, commands for A, B,
		// A come back as A (carrying the second A's damage) followed by B.
		tempList.ForEach(
			delegate(CommandDataAttack tempData) {
				m_partyAttackQue.Enqueue( tempData as CommandData );
			}
		);

		
	}
	
	/// <summary>
	/// コンティニューコマンドがあるか
	/// </summary>
	/// <returns>The continue command.</returns>
	public bool HasContinueCommand()
	{
		// Scans without dequeuing, so the Continue command stays queued for DequeAsyncData.
		foreach(CommandData data in m_asyncQue) {
			if( data.type == (int)CommandType.Continue ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 敵の攻撃があるか
	/// </summary>
	public bool HasEnemyAttackCommand()
	{
		return false;
	}
	
	/// <summary>
	/// 二人ありがとうの開始があるか
	/// </summary>
	public bool HasCoopQuizStartCommnad() {
		return m_coopStartQue.Count > 0;
	}
	
	/// <summary>
	/// 二人ありがとうの攻撃があるか
	/// </summary>
	public bool HasCoopQuizAttackCommnad() {
		return m_coopAttackQue.Count > 0;
	}

	/// <summary>
	/// 味方の攻撃があるか
	/// </summary>
	public bool HasPartyAttackCommand()
	{
		return m_partyAttackQue.Count > 0;
	}

	/// <summary>
	/// 味方の攻撃データを取得
	/// </summary>
	public CommandData DequePartyAttackData()
	{
		// The Count check turns an empty queue into a null result instead of the exception Dequeue
		// would throw.
		if( m_partyAttackQue.Count > 0 ) {
			return m_partyAttackQue.Dequeue();
		}
		return null;
	}

	/// <summary>
	/// パーティの攻撃データの数
	/// </summary>
	public int ParyAttackDataCount()
	{
		return m_partyAttackQue.Count;
	}

	/// <summary>
	/// 敵攻撃のデータを取得
	/// </summary>
	public CommandData DequeEnemyAttackData()
	{
		if( m_enemyAttackQue.Count > 0 ) {
			return m_enemyAttackQue.Dequeue();
		}
		return null;
	}

	/// <summary>
	/// 倒された味方のデータ取得
	/// </summary>
	public CommandData DequePartyDieData()
	{
		if( m_partyDieQue.Count > 0 ) {
			return m_partyDieQue.Dequeue();
		}
		return null;
	}

	/// <summary>
	/// 煽りのデータ取得
	/// </summary>
	public CommandData DequeShoutData()
	{
		if( m_shoutQue.Count > 0 ) {
			return m_shoutQue.Dequeue();
		}
		return null;
	}

	/// <summary>
	/// アーススクロール使用処理のデータ取得
	/// </summary>
	public CommandData DequeAsyncData()
	{
		if( m_asyncQue.Count > 0 ) {
			return m_asyncQue.Dequeue();
		}
		return null;
	}

	// 二人ありがとう開始時のデータ取得
	public CommandData DequeCoopStartData() {
		if( m_coopStartQue.Count > 0 ) {
			return m_coopStartQue.Dequeue();
		}
		return null;
	}

	// 二人ありがとう攻撃時のデータ取得
	public CommandData DequeCoopAttackData() {
		if( m_coopAttackQue.Count > 0 ) {
			return m_coopAttackQue.Dequeue();
		}
		return null;
	}

	/// <summary>
	/// 味方の攻撃データエンキュー
	/// </summary>
	public void EnquePartyAttack( CommandDataAttack data )
	{
		m_partyAttackQue.Enqueue(data);
	}

	/// <summary>
	/// 敵攻撃のデータエンキュー
	/// </summary>
	public void EnqueEnemyAttack( CommandData data )
	{
		m_enemyAttackQue.Enqueue(data);
	}

	/// <summary>
	/// 味方が倒れたデータエンキュー
	/// </summary>
	public void EnquePartyDie( CommandData data )
	{
		m_partyDieQue.Enqueue(data);
	}

	/// <summary>
	/// 煽りのデータエンキュー
	/// </summary>
	public void EnqueShout( CommandDataShout data )
	{
		m_shoutQue.Enqueue(data);
	}

	/// <summary>
	/// アーススクロール使用処理のデータエンキュー
	/// </summary>
	public void EnqueAsync( CommandData data )
	{
		m_asyncQue.Enqueue(data);
	}

	/// <summary>
	/// 二人ありがとうスタート時のデータエンキュー
	/// </summary>
	public void EnqueCoopStartData( CommandData data ) {
		m_coopStartQue.Enqueue( data );
	}

	/// <summary>
	/// 二人ありがとうアタック時のデータエンキュー
	/// </summary>
	public void EnqueCoopAttackData( CommandDataCoopAttack data ) {
		m_coopAttackQue.Enqueue( data );
	}
}
