/*
 * Keeps the voice controllers for one battle: one list built from deck cards and enemies, and a
 * separate list for reserve cards, each filled through the AddCard overloads. The download methods
 * gather the file names from every controller in a list. They drop duplicates with a HashSet and
 * ask SoundManager to fetch the files in the matching voice group, then call onEnd. The release
 * methods empty a list and release that SoundManager group, so the expected order is add,
 * download, play, then release. The leader and helper fields point into the card list so their
 * voices can be played directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardVoiceManager : EL_Singleton<CardVoiceManager>
{
	/// <summary>
	/// Set by AddCard when isLeader is true and cleared only by ReleaseCardVoiceAll; if several
	/// cards are added as leader, the last one added wins.
	/// </summary>
	CardVoiceController m_leaderCtrl		;
	CardVoiceController m_helperCtrl		;

	// リパレーションボイスの頻度	 
	[Range( 0f, 1f )]
	[SerializeField]
	private float m_collectVoicePercentage	= 1.0f;

	// 満タン時間超過ボイスのターン数。ユーザーによってカード数が違うので、必要な蓄積に必要なターン数より大きめにしておきたいです
	[SerializeField]
	private int m_longTurnCount				= 10;

	// 不正解ボイスは２〜３は不正解としよう
	[SerializeField]
	private int m_incorrectCount			= 3;

	// 解除ボイスのターン数。敵に束縛される最大ターン分
	[SerializeField]
	private int m_unchainCount				= 5;
	//--------------------------------------------

	List<CardVoiceController> m_ctrlList = new List<CardVoiceController>();
	/// <summary>
	/// Kept apart from m_ctrlList so reserve-card voices can be downloaded and released in their
	/// own voice group without touching battle voices.
	/// </summary>
	List<ReserveCardVoiceController> m_reserveCardCtrlList = new List<ReserveCardVoiceController>();

	public bool						IsDownloadingVoice	{ get { return SoundManager.GetInstance().IsDownloadingVOICE; } }
	public float					CollectVoicePer		{ get { return m_collectVoicePercentage;	} }
	public int						LongTurnCount		{ get { return m_longTurnCount;				} }
	public int						IncorrectCount		{ get { return m_incorrectCount;			} }
	public int						UnchainCount		{ get { return m_unchainCount;				} }
	public List<CardVoiceController> CtrlList			{ get { return m_ctrlList;					} }

	protected override void Initialize()
	{
	}

	public void Init()
	{
	}

	/// <summary>
	/// 該当のカードが演出を再生可能かどうか
	/// </summary>
	/// <param name="card"></param>
	/// <returns></returns>
	public static bool CanPlayVoiceCard( UserDeckData card )
	{
		if( card == null ) return false;
		if( card.voice == null ) return false;

		return true;
	}

	// 十三景打ち合わせ時にcard_idのリストはわかっていて、DLの準備
	public void PrepareDownload()
	{
		// Only clears the previous card controllers and releases the Card voice group; nothing is
		// queued for download here.
		ReleaseCardVoiceAll();
	}

	/// <summary>
	/// ボイス再生と関係するカードを追加していきます
	/// </summary>
	/// <param name="card"></param>
	/// <param name="isLeader"></param>
	public void AddCard( UserDeckData card, CardVoiceConsts.Type type, bool isLeader, bool isHelper )
	{
		if( card == null ) return;
		if( card.voice == null ) return;

		// Only ROUTINE voices are filtered: they are skipped unless the battle-voice config
		// returns 0 and the player is not defending, while other types are always added when voice
		// data exists.
		if( type == CardVoiceConsts.Type.ROUTINE )
		{
			// 戦闘ボイスのコンフィグ判定
			if( PlayersStatus.GetInstance().GetConfigStatus_BATTLEVOICE() != 0 ) return;

			// プレイヤー防衛時
			if( GameManager.GetInstance().IsDefender() ) return; 
		}

		CardVoiceController c = new CardVoiceController();
		c.Setup( card, type, isLeader, isHelper );
		m_ctrlList.Add( c );

		// リーダーかヘルパー
		if( isLeader ) m_leaderCtrl = c;
		// A card flagged as both leader and helper makes both fields point to the same controller.
		if( isHelper ) m_helperCtrl = c;
	}

	/// <summary>
	/// Same filters as the deck-card overload, but it never sets leader or helper, so enemy voices
	/// are reached only through GetEnemyVoiceController or PlayVoice by index.
	/// </summary>
	public void AddCard( EnemyData enemy, CardVoiceConsts.Type type )
	{
		if( enemy == null ) return;
		if( enemy.voice == null ) return;

		if( type == CardVoiceConsts.Type.ROUTINE )
		{
			// 戦闘ボイスのコンフィグ判定
			if( PlayersStatus.GetInstance().GetConfigStatus_BATTLEVOICE() != 0 ) return;

			// プレイヤー防衛時
			if( GameManager.GetInstance().IsDefender() ) return; 
		}

		CardVoiceController c = new CardVoiceController();
		c.Setup( enemy, type );
		m_ctrlList.Add( c );
	}

	/// <summary>
	/// ボイス再生と関係するカードを追加していきます
	/// </summary>
	/// <param name="reserveCardData"></param>
	public void AddCard( ReserveCardData reserveCardData )
	{
		if( reserveCardData == null ) return;
		// Reserve cards skip the config and defender checks but need at least one voice entry.
		if( reserveCardData.voice == null || reserveCardData.voice.Count <= 0 ) return;

		ReserveCardVoiceController c = new ReserveCardVoiceController();
		c.Setup( reserveCardData );
		m_reserveCardCtrlList.Add( c );
	}

	/// <summary>
	/// 十三魔軍出撃直前にセットされていたボイスキーを元にボイスのダウンロードを開始
	/// </summary>
	/// <param name="onEnd"></param>
	public void DownloadCardVoiceForQuest(
		System.Action onEnd
	){
		List<string> fileList = new List<string>();
		for(int i=0; i < m_ctrlList.Count; i++)
		{
			fileList.AddRange( m_ctrlList[i].CreateFileList() );
		}

		// With nothing to fetch, onEnd runs synchronously, before this method returns.
		if( fileList.Count <= 0 ){
			if( onEnd != null ) onEnd();
			return;
		}
		// Several controllers may list the same file, for example two copies of one card, and the
		// set keeps one entry for it.
		HashSet<string> dlSet = new HashSet<string>( fileList );
		SoundManager.GetInstance().RequestDownloadVOICE(
			dlSet
		,	SoundManager.VOICE_GROUP.Card
		,	(int result) => {
				// The result code is ignored, so onEnd runs whatever the download outcome.
				if( onEnd != null ) onEnd();
			}
		,	false
		);
	}

	/// <summary>
	/// DL済みの情報を元にレアコインボタンボイスのダウンロードを開始
	/// </summary>
	/// <param name="onEnd"></param>
	public void DownloadReserveCardVoice(
		System.Action onEnd
	){
		List<string> fileList = new List<string>();
		for(int i=0; i < m_reserveCardCtrlList.Count; i++)
		{
			fileList.AddRange( m_reserveCardCtrlList[i].CreateFileList() );
		}

		if( fileList.Count <= 0 ){
			if( onEnd != null ) onEnd();
			return;
		}
		HashSet<string> dlSet = new HashSet<string>( fileList );
		SoundManager.GetInstance().RequestDownloadVOICE(
			dlSet
		,	SoundManager.VOICE_GROUP.ReserveCard
		,	(int result) => {
				if( onEnd != null ) onEnd();
			}
		,	false
		);
	}

	// リパレーションしていいような所で呼びます
	public void ReleaseReserveCardVoiceAll()
	{
		for(int i=0; i < m_reserveCardCtrlList.Count; i++)
		{
			m_reserveCardCtrlList[i] = null;
		}
		// The predicate is always true, so every element is removed and the list ends empty.
		m_reserveCardCtrlList.RemoveAll( (ReserveCardVoiceController c) => { return true; } );
		SoundManager.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.ReserveCard );
	}

	// リパレーションしていいような所で呼びます
	public void ReleaseCardVoiceAll()
	{
		// Clearing these makes PlayLeaderVoice and PlayHelperVoice no-ops until new cards are
		// added.
		m_leaderCtrl = null;
		m_helperCtrl = null;

		for(int i=0; i < m_ctrlList.Count; i++)
		{
			m_ctrlList[i] = null;
		}
		m_ctrlList.RemoveAll( (CardVoiceController c) => { return true; } );
		SoundManager.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.Card );
	}

	public CardVoiceController GetController( UserDeckData card )
	{
		for(int i = 0; i < m_ctrlList.Count; i++)
		{
			// Linear search by GUID that returns the first match or null; GetGUID is called on
			// card, so card must be non-null whenever the list has entries.
			if( m_ctrlList[ i ].CardGUID == card.GetGUID() )
			{
				return m_ctrlList[ i ];
			}
		}

		return null;
	}

	public CardVoiceController GetEnemyVoiceController( EnemyData card )
	{
		for(int i = 0; i < m_ctrlList.Count; i++)
		{
			// Uses the same GUID compare as GetController, so deck cards and enemies are looked up
			// in one shared list.
			if( m_ctrlList[ i ].CardGUID == card.GetGUID() )
			{
				return m_ctrlList[ i ];
			}
		}

		return null;
	}

	public ReserveCardVoiceController GetReserveCardController( ReserveCardData reserveCardData )
	{
		for(int i = 0; i < m_reserveCardCtrlList.Count; i++)
		{
			// Matches on card ID rather than GUID and returns the first match or null.
			if( m_reserveCardCtrlList[ i ].CardID == reserveCardData.cardID )
			{
				return m_reserveCardCtrlList[ i ];
			}
		}

		return null;
	}

	public void PlayLeaderVoice(
		CardVoiceConsts.Kind kind
	){
		if( m_leaderCtrl == null ) return;
		// Leader and helper voices always play at PLAYER priority.
		m_leaderCtrl.Play( kind, SoundManager.VOICE_PRIORITY.PLAYER );
	}

	public void PlayHelperVoice(
		CardVoiceConsts.Kind kind
	){
		if( m_helperCtrl == null ) return;
		m_helperCtrl.Play( kind, SoundManager.VOICE_PRIORITY.PLAYER );
	}

	public void PlayVoice(
		int		index
	,	SoundManager.VOICE_PRIORITY _priority
	,	CardVoiceConsts.Kind kind
	){
		// index is the position in insertion order; for example, with 3 controllers, index 3
		// returns without playing.
		if( m_ctrlList.Count <= index ) return;
		if( m_ctrlList[ index ] == null ) return;
		m_ctrlList[ index ].Play( kind, _priority );
	}
}
