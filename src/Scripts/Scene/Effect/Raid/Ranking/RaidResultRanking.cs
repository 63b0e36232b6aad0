/*
 * Runs the raid result ranking screen, from the per-member rows through the shout window to
 * closing. Initialize reads the ranking data, records the local player's rank and MVP bits, may
 * play a rank-in effect, and then ShowMemberRankng slides in one row per matched member. When the
 * rank-1 row finishes sliding, a coroutine chain runs: OnShowMedal, then OnShowMVP, then
 * OnResultComplete, which enables OK, builds the shout window and allows profile lookups. Update
 * recomputes the rematch leader and buttons every frame once rows exist, and drains stamps queued
 * by websocket callbacks. The OK and rematch paths store a close callback, may show dialogs, then
 * scale the window to zero and fire that callback once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * レイド結果ランキング
 */

public class RaidResultRanking : MonoBehaviour
{
	/** 無効なリーダーNO */
	public const int INVALID_LEADER_NO = 0x7fffffff; //システムプラグインにあわせる

	/** ネットワークエラー (クエスト閉鎖) */
	public const int NETWORK_ERROR_QUEST_CLOSED = -100;

	/// <summary>
	/// Filled once in Initialize from the ranking data's teamAccuracyRate through ToString.
	/// </summary>
	[SerializeField]
	private SysFontText m_teamAccuracyRate;			//チーム正解率

	/// <summary>
	/// Hidden in Awake; ShowMVPAnimation turns it on after 0.8 s and CloseResultMVP turns it off
	/// after 3 s.
	/// </summary>
	[SerializeField]
	private GameObject m_resutlMVP;					//リザルト用の表示

	/// <summary>
	/// Disabled in Awake and enabled in OnResultComplete, so OK cannot be pressed while rows,
	/// medals and MVP are still animating; EnableButtonAll also toggles it.
	/// </summary>
	[SerializeField]
	private GameObject m_buttonOK;					//OKボタン

	[SerializeField]
	private GameObject m_buttonRematchRequest;		//再挑戦リクエストボタン

	[SerializeField]
	private GameObject m_buttonRematchAgree;		//再挑戦許諾ボタン

	/// <summary>
	/// UpdateMemberStatus shows exactly one of this group and the friend group each time it runs
	/// past its early return.
	/// </summary>
	[SerializeField]
	private GameObject m_buttonGroupBasis;			//基本ボタングループ

	[SerializeField]
	private GameObject m_buttonGroupFriend;			//フレンドボタングループ

	/// <summary>
	/// Receives shout balloons keyed by a member's index in the mode's ordered member list, as
	/// returned by GetRankFromMemberID.
	/// </summary>
	[SerializeField]
	private RaidShoutCtrl m_raidShoutCtrl;			//一方的に言うよ

	/// <summary>
	/// Width is set to 314 in ranking mode and 120 otherwise, matching the title sprite chosen
	/// alongside it in Initialize.
	/// </summary>
	[SerializeField]
	private exSpriteBorder m_titleBG;

	[SerializeField]
	private exSprite m_titleText;

	/** 一方的に言うよ実体 */
	private RaidEmoCtrl m_raidShoutWindow;

	/// <summary>
	/// Stays at its default 0 when no ranking entry matches the local member, and is only compared
	/// with 3 in Initialize.
	/// </summary>
	private int m_myRank;							//自分の順位

	/// <summary>
	/// rewardBits of the local player's ranking entry; OnShowMVP decodes it with GetRewardBitsList.
	/// </summary>
	private int m_myMVPbits;						//自分のMVP賞ビット列

	/// <summary>
	/// Rows in creation order, which follows the ranking list order; OnShowMedal walks it in
	/// sequence, CloseWindow turns off badge lights on every row, and loadFriendDataComplete
	/// indexes it for the icon texture.
	/// </summary>
	private List<RaidRankingItem> m_memberList = new List<RaidRankingItem>();	//メンバーリスト

	/// <summary>
	/// Initialize replaces this with the ranking data's own rewardIconList, so the removals done in
	/// OnShowMVP shrink that shared list.
	/// </summary>
	private List<DefenceDamageRankingData.MedalRewardIconData> m_RewardIconData = new List<DefenceDamageRankingData.MedalRewardIconData>();

	/** クエストタイトル */
	private string m_questTitle;

	/** ウィンドウを閉じた後のコールバック */
	private System.Action m_onCloseWindow;

	/** 再挑戦ボタンが表示可能ならtrue */
	private bool m_isValidRematchButton = true;

	// メンバーフレンド詳細用
	private int							m_friendUserID = -1;
	/// <summary>
	/// Stays false until OnResultComplete, so member icons pressed during the result animation are
	/// ignored.
	/// </summary>
	private bool						m_friendDetailEnable = false;
	/// <summary>
	/// Created in Start only when still null.
	/// </summary>
	private GameObject					m_friendObject = null;

	/** 再挑戦出現音再生済みなら true */
	private bool m_isPlayedRematchAppearSE = false;

	/** 最新スタンプ通知キュー */
	private Queue<RaidShoutNewQueue.Data> m_newStampQueue = new Queue<RaidShoutNewQueue.Data>();

	/** ショウト一覧を表示済みか */
	private bool m_isShowedRanking = false;

	/** スタンプ画像のダウンロード中ならtrue */
	private bool isDownloadingStamp = false;

	/// <summary>
	/// Hides the MVP display and locks OK before any result animation starts.
	/// </summary>
	void Awake()
	{
		m_resutlMVP.SetActive( false );
		m_buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;
	}

	/// <summary>
	/// Loads the friend prefab once and parents it here at zero scale, so it takes no visible
	/// space.
	/// </summary>
	void Start()
	{
		if( m_friendObject == null )
		{
			m_friendObject = (GameObject)Instantiate( Resources.Load("Prefabs/Friend/FriendMain") );
			m_friendObject.transform.parent = this.transform;
			m_friendObject.transform.localScale = Vector3.zero;
		}
	}

    /// <summary>
    /// Both run every frame; UpdateMemberStatus does nothing until ShowMemberRankng sets
    /// m_isShowedRanking, and UpdateShoutDataQueue handles at most one stamp per frame.
    /// </summary>
    void Update()
    {
        UpdateMemberStatus();
		UpdateShoutDataQueue();
    }

    /**
    * 初期化
    */
    public void Initialize()
	{
		// チーム正解率
		DefenceDamageRankingData defDamageRankingData = EL_Singleton<GameManager>.GetInstance().GetDefDamageRankingData();
		// The rate is shown as its plain ToString form with no extra formatting.
		m_teamAccuracyRate.Text = defDamageRankingData.teamAccuracyRate.ToString();

		// 報酬アイコンデータ
		m_RewardIconData = defDamageRankingData.rewardIconList;

		// メンバー順位
		List<RaidManager.RaidMemberCtrlData> memberDataList;
		// IsEnableRaidRanking picks the mode: ranking mode orders members with OrderByPoint and
		// uses the wide title, otherwise OrderByNumber and the narrow title. The same check recurs
		// throughout the class and must stay consistent.
		if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
		{
			// 戦闘貢献度 (通常版)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByPoint();

			// タイトル表示を調整
			m_titleBG.width = 314;
			m_titleText.SetSprite( m_titleText.atlas, m_titleText.atlas.GetIndexByName( "gd_text_ranking" ) );
		}
		else
		{
			// スコア (判定機VERSION)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByNumber();

			// タイトル表示を調整
			m_titleBG.width = 120;
			m_titleText.SetSprite( m_titleText.atlas, m_titleText.atlas.GetIndexByName( "gd_text_rseikai" ) );
		}
		int memberCount = memberDataList.Count;
		int rankingCount = defDamageRankingData.rankingList.Count;
		// Matches every ranking entry to every member by memberID; there is no break, so every
		// pair is checked.
		for( int i = 0 ; i < rankingCount ; ++i )
		{
			for( int j = (memberCount - 1) ; j >= 0 ; --j )
			{
				// memberID 0 marks an empty seat and is never matched.
				if(memberDataList[j].memberID == 0){
					continue;
				}

				// メンバーが同じなら
				if( defDamageRankingData.rankingList[i].memberID == memberDataList[j].memberID )
				{	if(memberDataList[j].isMe)
					{	//自分の順位を把握しておく
						// Only the entry belonging to the local member (isMe) sets the rank and
						// MVP bits.
						m_myRank = defDamageRankingData.rankingList[i].ranking;

						//自分のMVP受賞情報
						m_myMVPbits = defDamageRankingData.rankingList[i].rewardBits;
					}
                }
            }
        }

		// In ranking mode with a rank of 3 or better, rows wait for the rank-in effect's callback;
		// for example, rank 2 plays the effect first, while rank 5 or number mode shows rows at
		// once.
		if(EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() && m_myRank <= 3)
		{	// ランキング3位以内ならクラッカー演出

			GameObject _effeObj = (GameObject)GameObject.Instantiate (Resources.Load("Prefabs/Battle/PvnResultRankIn"));
			_effeObj.transform.parent = this.transform;
			_effeObj.transform.localPosition = new Vector3(0, 0, -350);

			_effeObj.GetComponent<PvnResultRankIn>().Open(m_myRank , ()=> {

				ShowMemberRankng();
			});
		}
		else
		{
			ShowMemberRankng();
		}

		// Stamp images are preloaded only for clients where stamp shouts are enabled.
		if (EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
		{
			// ダウンロードするスタンプ画像一覧
			var memberDataList2 = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
			// hashId removes duplicate shoutIDs, so stampImgList gets one path per distinct ID,
			// added in the order each ID is first seen.
			var hashId = new HashSet<int>();
			var stampImgList = new List<string>();
			for (int i = 0; i < memberDataList2.Count; ++i)
			{
				if (memberDataList2[i] == null || memberDataList2[i].stampData == null)
				{
					continue;
				}
				for (int k = 0; k < memberDataList2[i].stampData.Length; ++k)
				{
					var stampData = memberDataList2[i].stampData[k];
					// Null stamp entries are skipped, as are IDs already collected.
					if (stampData != null && ! hashId.Contains(stampData.shoutID))
					{
						hashId.Add(stampData.shoutID);
						stampImgList.Add(stampData.shoutImg);
					}
				}
			}

			// ダウンロード中にスタンプ画像の表示ができないのであらかじめダウンロードしておく
			isDownloadingStamp = true;
			// isDownloadingStamp stays true until this callback runs, which holds back both
			// UpdateShoutDataQueue and WaitOnDownloadStampImages.
			NetworkRequestManager.GetInstance().requestImagesByPath(stampImgList, delegate(int result, Texture2D[] textureArray)
			{
				isDownloadingStamp = false;
				// On failure or a null array the flag is still cleared, but no textures are
				// cached, so queued stamps without a texture are dropped later.
				if (result < 0 || textureArray == null)
				{
					return;
				}
				int j = 0;
				// Each ID is paired with the texture at the same position by walking hashId in its
				// enumeration order, alongside the order in which paths were added.
				foreach (var id in hashId)
				{
					EL_Singleton<GameManager>.I.SetShoutTexture(id, textureArray[j]);
					++j;
				}
			});
		}
	}

    private void ShowMemberRankng()
	{
		// Set before UpdateMemberStatus below, because that method returns early while this flag
		// is false.
		m_isShowedRanking = true;

		//順位計算に使用
		DefenceDamageRankingData defDamageRankingData = EL_Singleton<GameManager>.GetInstance().GetDefDamageRankingData();

		// メンバー順位
		List<RaidManager.RaidMemberCtrlData> memberDataList;
		if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
		{
			// 戦闘貢献度 (通常版)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByPoint();
		}
		else
		{
			// スコア (判定機VERSION)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByNumber();
		}
		int memberCount = memberDataList.Count;
		int rankingCount = defDamageRankingData.rankingList.Count;

		// メンバー別のランク情報を取得する
		UpdateMemberStatus();

		for( int i = 0 ; i < rankingCount ; ++i )
		{
			for( int j = (memberCount - 1) ; j >= 0 ; --j )
			{
				if(memberDataList[j].memberID == 0){
					continue;
				}

				// メンバーが同じなら
                if ( defDamageRankingData.rankingList[i].memberID == memberDataList[j].memberID )
				{
					// Number mode uses the normal item prefab; ranking mode swaps in the ranking
					// item prefab.
					string prefabName = "RaidRankingNormalItem"; // 判定機バージョン
					if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
					{ // 通常バージョン
						prefabName = "RaidRankingItem";
					}
					GameObject rankingper = (GameObject) Instantiate( Resources.Load("Prefabs/Battle/RaidBattle/" + prefabName) );
					rankingper.transform.parent = this.transform;
					rankingper.transform.localScale = Vector3.one;
					rankingper.transform.localRotation = Quaternion.identity;
					// Y is 228 - 89*(n-1): n = 1 gives 228, 3 gives 50, 5 gives -128. Number mode
					// uses playerNo for n.
					float height = 228 - (89*(memberDataList[j].playerNo-1)); //上から228,139,50,-39,-128 が正しい位置
					if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
					{ // 順位順に並んでいる
						// In ranking mode the rank is used for n instead, so rows stack in rank
						// order.
						height = 228 - (89*(defDamageRankingData.rankingList[i].ranking-1)); //上から228,139,50,-39,-128 が正しい位置
					}
					// Rows start at x 700, and the tween below moves them to x 0.
					rankingper.transform.localPosition = new Vector3(700, height,-260);

					RaidRankingItem item = rankingper.GetComponent<RaidRankingItem>();
					// Passes OnPressedMemberIcon so each row can report a press on its member
					// icon.
					item.SetData(defDamageRankingData.rankingList[i], memberDataList[j], this.OnPressedMemberIcon);
					m_memberList.Add(item);

					// Staggers the slide-ins by rank: rank 1 starts at 0 s and rank 3 at 0.2 s.
					float time = (defDamageRankingData.rankingList[i].ranking-1)*0.1f;

					// 1位の場合は、スライドイン完了後にメダル表示を開始する
					if( defDamageRankingData.rankingList[i].ranking == 1 )
				    {
						// Only the rank-1 tween has an oncomplete, so that row alone starts the
						// medal chain; if no row has rank 1, nothing here starts OnShowMedal.
						iTween.MoveTo( rankingper,
						               iTween.Hash( "x",0, "time",0.5f, "delay",time,
									               "easetype",  iTween.EaseType.easeOutQuad,
									               "onstart", "OnStartSlideIn", "onstarttarget", this.gameObject,
										  		   "oncomplete", "OnCompleteSlideIn", "oncompletetarget", this.gameObject) );
					}
					else
					{
						iTween.MoveTo( rankingper,
						              iTween.Hash( "x",0, "time",0.5f, "delay",time,
									              "easetype",  iTween.EaseType.easeOutQuad,
									              "onstart", "OnStartSlideIn", "onstarttarget", this.gameObject) );
	                }
                }
            }
        }
    }

	private void OnStartSlideIn()
	{
		// Called once per row as each slide-in starts.
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Set );		// スライドインする音を再生する
	}

	private void OnCompleteSlideIn()
	{
	    // Started by name, so the string must match the coroutine method's name.
	    StartCoroutine("OnShowMedal");
	}

	/// <summary>
	/// After 0.5 s, calls SetMedal on each row in list order and waits for the duration it returns
	/// before going to the next row.
	/// </summary>
	private IEnumerator OnShowMedal()
	{
		// 少し待つ
		yield return new WaitForSeconds(0.5f);

		float time = 0;
        foreach( var _data in m_memberList ) {
			time = _data.SetMedal();

			if (time > 0f) {
				yield return new WaitForSeconds(time);
			}
		}
		// time holds only the last row's value, so the extra 1 s pause happens only when that last
		// row returned a positive time.
		if (time > 0f) {
			yield return new WaitForSeconds(1f);
        }
        StartCoroutine("OnShowMVP");
	}

	/// <summary>
	/// Builds iconList in step with mvpList, one entry per decoded bit in the same order, for the
	/// MVP window.
	/// </summary>
	private IEnumerator OnShowMVP()
	{
		// MVP取得メダルを並び替えたリスト
		List<DefenceDamageRankingData.RewardBit> mvpList = DefenceDamageRankingData.GetRewardBitsList(this.m_myMVPbits);
		// 並び替えたMVPタイプと一致するようにする
		List<DefenceDamageRankingData.MedalRewardIconData> iconList = new List<DefenceDamageRankingData.MedalRewardIconData>();
		if (mvpList.Count != m_RewardIconData.Count)
		{	// 報酬リストとマスターデータの列挙数が合わない
		}
		// Each reward bit is mapped to its MVP type; bits without a case map to NONE.
		for (int i = 0; i < mvpList.Count; i++)
		{
			DefenceDamageRankingData.MVP_TYPE type = DefenceDamageRankingData.MVP_TYPE.NONE;
			switch (mvpList[i])
			{
				case DefenceDamageRankingData.RewardBit.RWD_DAMAGE_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.ATTACKER;	// レッドメダル
					break;
				case DefenceDamageRankingData.RewardBit.RWD_HEAL_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.HEALER;	// グリーンメダル
					break;
				case DefenceDamageRankingData.RewardBit.RWD_SINGLE_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.INTELLIGENT;	// ブルーメダル
					break;
				case DefenceDamageRankingData.RewardBit.RWD_FAST_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.SPEED;				// スピードメダル
					break;
				case DefenceDamageRankingData.RewardBit.RWD_SUPPORT_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.SUPPORT;	// イエローメダル
					break;
				case DefenceDamageRankingData.RewardBit.RWD_ASSIST_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.ASSIST;	// オレンジメダル
					break;
				case DefenceDamageRankingData.RewardBit.RWD_FAST2_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.SPEED2;			// スピードメダル2
					break;
				case DefenceDamageRankingData.RewardBit.RWD_QUIZ_MASTER:
					type = DefenceDamageRankingData.MVP_TYPE.QUIZMASTER;	// パープルメダル
					break;
				case DefenceDamageRankingData.RewardBit.RWD_PERFECT_MVP:
					type = DefenceDamageRankingData.MVP_TYPE.PERFECT;	// ゴールドメダル(フルコンのみ)
					break;
			   default:
					type = DefenceDamageRankingData.MVP_TYPE.NONE;
					break;
			}

			bool addFlag = false;
			if ( type != DefenceDamageRankingData.MVP_TYPE.NONE )
			{	// 並び替えた順で、リストに渡すデータも並び替える
			    // Moves matching entries out of m_RewardIconData into iconList, so an icon taken
			    // here cannot be matched by a later bit.
			    for (int j = 0; j < m_RewardIconData.Count; j++)
			    {	// 並び替えlistのMVPタイプとRewardIconDataのMVPタイプが同じなら、そのデータを渡してRewardIconDataを削除する
					if(m_RewardIconData[j].mvpType == type)
					{
						iconList.Add(m_RewardIconData[j]);
						m_RewardIconData.RemoveAt(j);
						addFlag = true;	// データ追加済み
					}
				}
			}
			//表彰されているメダルでない物にはこのルートが入る
			if( !addFlag ){
				DefenceDamageRankingData.MedalRewardIconData dat = new DefenceDamageRankingData.MedalRewardIconData();
				dat.mvpType = DefenceDamageRankingData.MVP_TYPE.NONE;
				dat.rewardType = Consts.REWARD_DISP_TYPE.NONE;
				iconList.Add(dat);
			}
		}

		// ランキング武勲章対応
		if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() && 
		    mvpList.Count > 0 )
		{
			// 少し待つ
			yield return new WaitForSeconds(0.5f);

			//獲得した武勲章の表示
			GameObject resultGo = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidRankingMVP"));
			// Shown only in ranking mode with at least one decoded bit; its completion callback
			// calls OnResultComplete.
			resultGo.transform.parent = this.transform;

			resultGo.transform.localPosition = new Vector3(0, 0, -360);

			resultGo.GetComponent<RaidResultRankingMVP>().Initialize( mvpList, iconList,
			                                                          ()=>{ this.OnResultComplete(); } );
			// 武勲章SE
			EL_Singleton<SoundManager>.GetInstance().PlayJingle( SoundManager.JINGLE.LevelUp );
		}
		else
		{
			// With no MVP window, the result steps finish at once.
			OnResultComplete();
		}
	}

	/// <summary>
	/// Last step of the result sequence: it shows the submission result if any, unlocks OK, builds
	/// the shout window and enables profile lookups.
	/// </summary>
	private void OnResultComplete()
	{
		RaidSubmissionResultReceiveData raidSmRecvData = EL_Singleton<GameManager>.GetInstance().GetRaidSubmissionResultReceiveData();
		// The submission window is shown only when GameManager returns non-null data.
		bool existRaidSmRecvData = ( raidSmRecvData != null ) ? true : false;
		// 提出結果がが存在するなら表示
		if( existRaidSmRecvData )
		{
			OpenSubmissionResultWindow( raidSmRecvData );
		}

		//OKボタンを押せるようにしておく
		m_buttonOK.GetComponent<EX2D_Button> ().ButtonEnable = true;

        //シャウトウィンドウ作成
        CreateShoutWindow();

		//フレンド詳細の表示ができる
		m_friendDetailEnable = true;

	}

	/// <summary>
	/// Places the submission window at z -360 under this object and passes it the received data.
	/// </summary>
	private void OpenSubmissionResultWindow( RaidSubmissionResultReceiveData raidSmRecvData )
	{
        GameObject resultGo = ( GameObject )Instantiate( Resources.Load("Prefabs/Battle/RaidBattle/RaidSubmission/RaidSubmissionResultWindow") );
		resultGo.transform.parent = this.transform;
		resultGo.transform.localPosition = new Vector3( 0f, 0f, -360f );
		RaidSubmissionResultWindow resultWindow = resultGo.GetComponent<RaidSubmissionResultWindow>();
		resultWindow.Initialize( raidSmRecvData );
	}

	/** OKボタン押された */
    public void OnPressedOK( string _title, System.Action _onCloseComplete )
	{
		// コールバック receive用オブジェクトを除去するために閉じる前に必要
		m_onCloseWindow = _onCloseComplete;

		//シャウト窓を隠す
		HideShoutWindow();

		// ランキング報酬受け取りの確認ダイアログ
		// ランキング報酬は達成しているかどうか受け取っていなければフラグが立っている
		DefenceDamageRankingData defRankingData = EL_Singleton<GameManager>.GetInstance().GetDefDamageRankingData();
		// The reward dialog appears only in ranking mode with ranking data present and a nonzero
		// reward.
		if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() &&
		    defRankingData != null &&
		    defRankingData.reward != 0 )
		{
			// ダイアログ用表記文言
			string dlgMes = string.Empty;
			// Bit 32 alone selects RAID_DAMAGE_RANKING_REWARD, bit 16 alone selects
			// RAID_TEAM_ACCURACY_REWARD, and both bits (for example 48) select the combined text;
			// a nonzero reward with neither bit leaves dlgMes empty.
			if( ( defRankingData.reward & 32 ) != 0 &&
			    ( defRankingData.reward & 16 ) == 0 )
			{
				dlgMes = GameString.GetString( "RAID_DAMAGE_RANKING_REWARD" );
			}
			else if( ( defRankingData.reward & 32 ) == 0 &&
			         ( defRankingData.reward & 16 ) != 0 )
			{
				dlgMes = GameString.GetString( "RAID_TEAM_ACCURACY_REWARD" );
			}
			else if( ( defRankingData.reward & 32 ) != 0 &&
			         ( defRankingData.reward & 16 ) != 0 )
			{
				dlgMes = GameString.GetString( "RAID_MDAMAGE_RANKING_AND_TEAM_ACCURACY_REWARD" );
			}

			// ダイアログ表記用文言が空でないなら
			if( dlgMes.Length > 0 )
			{
				// OKダイアログ
				GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
				// The dialog closes itself, and its close callback calls CloseWindow, so the
				// screen closes only after the player dismisses it.
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, _title, dlgMes );
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( int result )=>
				{ //OK
					CloseWindow();
				} );

				// エフェクト生成
				// フルスクリーンエフェクト(特別演出なので暫定のため特に共通化はしていない)
				GameObject effctObj = ( GameObject )GameObject.Instantiate( Resources.Load( "Prefabs/Quest/QuestClearPresentParticle" ) );
				// The particle effect goes at a fixed world position rather than under this
				// object, and the jingle starts with it.
				effctObj.transform.position = new Vector3( 0f, 2000f, -580f );

				// クエストクリアSEに合わせて再生
				EL_Singleton<SoundManager>.GetInstance().PlayJingle( SoundManager.JINGLE.GuildRankUp );
			}
			// ダイアログ表記用文言が空なら
			else
			{
				CloseWindow();
			}
		}
		// ランキング報酬受け取りのダイアログを通らない場合
		else
		{
			CloseWindow();
		}
	}

	/** ウィンドウを閉じる */
	private void CloseWindow()
	{
		// Badge lights are turned off on every row before the window shrinks.
		for( int i = 0, count = m_memberList.Count; i < count; i++ )
		{
			m_memberList[i].DisableBadgeLights();
		}
		// コールバック
		iTween.ScaleTo( this.gameObject, iTween.Hash("y",0f,"time",0.2f,
						                             "oncomplete","OnWindowClosed","oncompletetarget",this.gameObject) );
	}
	/// <summary>
	/// Runs when the 0.2 s scale-to-zero tween completes; the callback is cleared after firing so
	/// it runs only once.
	/// </summary>
	private void OnWindowClosed()
	{
		// コールバック
		if( m_onCloseWindow != null )
		{
			m_onCloseWindow();
			m_onCloseWindow = null;
		}

		// テクスチャ解放とダウンロードのキャンセル
		EL_Singleton<GameManager>.GetInstance().ReleaseShoutTexture();

		// Pending image downloads are cancelled after cached shout textures are released.
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
	}

	/** MVPアニメーション開始 */
	private IEnumerator ShowMVPAnimation()
	{
		// Waits 0.8 s, then plays the level-up jingle with the MVP display.
		yield return new WaitForSeconds(0.8f);

		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
		
		m_resutlMVP.SetActive(true);
	}

	/** リザルトMVPウィンドウを閉じる */
	private IEnumerator CloseResultMVP()
	{
		yield return new WaitForSeconds(3.0f);

		m_resutlMVP.SetActive(false);

	}

	/** シャウトウィンドウ作成 */
	private void CreateShoutWindow()
	{
		// Returns early when the window already exists, so repeat calls do not create a second
		// one.
		if( m_raidShoutWindow != null )
		{
			return;
		}
		// 一方的に言うよ作成
        m_raidShoutWindow = ((GameObject) Instantiate( Resources.Load("Prefabs/Battle/RaidBattle/RaidEmoCtrl_New") )).GetComponent<RaidEmoCtrl>();
		m_raidShoutWindow.transform.parent = this.transform;
		m_raidShoutWindow.transform.localScale = Vector3.one;
		// The vertical offset depends on the Android screen ratio: -3 for 3:2, -27 for 16:9, and 0
		// otherwise.
		if( Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_3_2)
		{ // 3:2
			m_raidShoutWindow.transform.localPosition = new Vector3( 0.0f, -3.0f, -300.0f );
		}
		else if( Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
		{ // 16:9
			m_raidShoutWindow.transform.localPosition = new Vector3( 0.0f, -27.0f, -300.0f );
		}
		else
		{ // Other
			m_raidShoutWindow.transform.localPosition = new Vector3( 0.0f, 0.0f, -300.0f );
		}

		// pStatus is captured by the lambda below that saves the chosen window type.
		PlayersStatus pStatus = EL_Singleton<PlayersStatus>.I;

		m_raidShoutWindow.Init(
			( int _type )=>
			{	// 一方的に言うよ押された
				// Sends the shout over the websocket and shows it locally at this player's list
				// index, because the OnShout set below only handles shouts from others
				// (commonData.fromID).
				EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendShout( (RaidShoutData.Type)_type );
				float xpoint = -150.0f;
				if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
				{
					xpoint = -122.0f;
				}
				m_raidShoutCtrl.Add( GetRankFromMemberID( EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID() ),
				                     _type, new Vector3( xpoint, 100, 0 ), Vector3.down*90 );
			},
			( type )=>
			{
				// Saves the chosen window type so LoadEmoWindowType restores it next time.
				pStatus.SaveEmoWindowType(type);
			},
			RaidShoutData.Type.RESULT_SHOUT_TOP,	//デフォルト（ここは未使用）
			(RaidEmoCtrl.WINDOW_TYPE)pStatus.LoadEmoWindowType(),	//前回保存したウィンドウを使う
			180 //通信エラーのときLog窓サイズが分からないのでここでサイズ指定しておく
		);

		// シャウトを受け取ったときのレスポンスを設定
		RaidWebSocket webSocket = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
		// Incoming shouts are drawn at the sender's list index; senders not in the list (-1) are
		// ignored.
		webSocket.OnShout = ( commonData, shoutData )=>
		{
			// The balloon x is -122 in ranking mode and -150 otherwise, the same as for the local
			// shout.
			int no = GetRankFromMemberID(commonData.fromID);
			// 見つかれば
			if ( no >= 0 )
			{
				float xpoint = -150.0f;
				if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
				{
					xpoint = -122.0f;
				}
				m_raidShoutCtrl.Add(
					no,
					(int)shoutData.type,
					new Vector3( xpoint, 100, 0 ), Vector3.down*90
				);
			}
		};

		// Only stores the stamp; UpdateShoutDataQueue shows it later, after any download finishes.
		webSocket.OnShoutNew = (commonData, shoutNewData) =>
		{	// 「受け取ったスタンプを末尾に追加」する 
			if(!EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
			{	// スタンプ未更新クライアントは表示しない
				return;
			}

			RaidShoutNewQueue.Data data = new RaidShoutNewQueue.Data();
			data.fromId = commonData.fromID;
			data.shoutType = shoutNewData.shoutType;
			data.shoutId = shoutNewData.shoutID;
			m_newStampQueue.Enqueue(data);
		};

		// Replaces any previous rematch handlers with lambdas that do nothing.
		webSocket.OnRematchRoomData = ( commonData, rematchRoomData )=>
		{
		};

		webSocket.OnRematchReplyData = ( commonData, rematchReplyData )=>
		{
		};

		// OnShoutなどのリセット
		webSocket.ResetReceiveAction();

		//スタンプデータのダウンロード完了待ち
		StartCoroutine(WaitOnDownloadStampImages());

	}

	/** メンバーIDから検索して、RaidRankingItemを取得する */
	private RaidRankingItem SearchRaidRankingItem( long targetMemberId )
	{
		// 検査
		if( targetMemberId <= 0 )
		{
			// IDs of 0 or below are rejected, matching the empty-seat convention of memberID 0.
			return null;
		}
		if( m_memberList == null ||
		    m_memberList.Count <= 0 )
		{
			// A missing or empty row list gives null at once.
			return null;
		}

		// 探索
		foreach( RaidRankingItem val in m_memberList )
		{
			// 検査
			if( val == null )
			{
				continue;
			}

			// 発見
			if( val.GetMemberId() == targetMemberId )
			{
				return val;
			}
		}

		// 見つからなかった
		return null;
	}

	// メンバーiDから順位を求める
	private int GetRankFromMemberID(long memberID)
	{
		// Returns the member's index in the mode's ordered list, not the ranking number: a member
		// third in the list gives 2, and a member not found gives -1.
		List<RaidManager.RaidMemberCtrlData> memberDataList;
		if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
		{
			// 戦闘貢献度 (通常版)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByPoint();
		}
		else
		{
			// スコア (判定機VERSION)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByNumber();
		}

		int memberCount = memberDataList.Count;
		for (int j = 0; j < memberCount; j++)
		{
			if (memberDataList[j].memberID == memberID)
			{
				return j;
			}
		}
		return -1;
	}

	/// <summary>
	/// シャウトの色つき吹き出しを消す
	/// </summary>
	public void CloseRankingShout()
	{
		// Clears both shout handlers, so later shouts and stamps no longer reach this screen.
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().OnShout = null;
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().OnShoutNew = null;
	}

	/// <summary>
	/// Ignores presses before the result sequence ends, while the defender tutorial status is not
	/// -1, and on the player's own icon.
	/// </summary>
	private void OnPressedMemberIcon( int _userID )
	{
		if( !m_friendDetailEnable )
		{
			return;
		}
		if( EL_Singleton<PlayersStatus>.GetInstance().GetDefenderTutorialStatus() != -1 )
		{
			return;
		}
		if( EL_Singleton<PlayersStatus>.GetInstance().UserId == _userID )
		{	// 自分がクリックされたら何もしない
			return;
		}
		
		m_friendUserID = _userID;
		loadFriendData();
	}
	
	/// <summary>
	/// Reads m_friendUserID, so the retry in loadFriendDataComplete requests the same user again.
	/// </summary>
	private void loadFriendData()
	{
		NetworkRequestManager.GetInstance().requestFriendDetail( m_friendUserID, new NetworkRequestManager.FriendDetailDelegate( 
		                                                                                                                        this.loadFriendDataComplete
		                                                                                                                        ));
	}

	private void loadFriendDataComplete( int result, UserData userData, UserStatusData userStatusData, 
	                                    ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, 
	                                    int friendFollowingNum, bool isFollowing, bool isFollower, 
	                                    ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, 
	                                    int bestGenreId, UserDeckData leaderCardDetail )
	{
		if( result < 0 )
		{
			// On a request error, a yes/no dialog appears and any nonzero answer sends the request
			// again.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result,
	                                                                           ( int _result )=>{
				if( _result != 0 ){
					//再送する
					loadFriendData();
				}
			});
			return;
		}

		// ランキング上のプレイヤーの位置を探す
		List<RaidManager.RaidMemberCtrlData> memberList = EL_Singleton<RaidManager>.GetInstance().OrderByPoint();
		// Searches the point-ordered list whatever the mode; rankIndex stays 0 when no userID
		// matches, and it indexes m_memberList to fetch the icon texture.
		int memberCount = memberList.Count;
		int rankIndex = 0;
		for (int i = 0; i < memberCount; i++)
		{
			if( memberList[i].userID == userData.id )
			{
				rankIndex = i;
				break;
			}
		}

		FriendData friendData = new FriendData();
		friendData.userId						 = userData.id;
		friendData.level						 = userStatusData.level;
		friendData.name							 = userData.name;
		friendData.appealComment				 = userData.appealComment;
		friendData.greetingFlag					 = greetingFlag;
		friendData.leaderCardImg				 = userData.leaderCardImg;
		friendData.leaderCardAttr				 = userData.leaderCardAttr;
		friendData.leaderCardSubAttr			 = userData.leaderCardSubAttr;
		friendData.leaderCardRarity				 = userData.leaderCardRarity;
		// The flash icon type is copied only when leader card detail came back.
		if( leaderCardDetail != null ) { //相棒のカードに対しての導入されたスキル（リーダー補正）を確認 
			friendData.leaderCardFlashIconType = (int)leaderCardDetail.flashIconType;
		}
		friendData.isFollowing					 = isFollowing;
		friendData.isFollower					 = isFollower;
		friendData.noReadNum					 = 0;
		friendData.banStatus					 = userData.status;
		
		// Creates the profile prefab, then opens it through ProfileManager; messaging is offered
		// only when allowed and FriendMask is off.
		GameObject.Instantiate( Resources.Load( "Prefabs/System/Profile" ) );
		EL_Singleton<ProfileManager>.GetInstance().Open( friendData
		                                                , m_memberList[rankIndex].GetIconTexture()
		                                                 , userData
		                                                 , userStatusData
		                                                 , userQuizRecordDataList
		                                                 , userBattleRecordData
		                                                 , friendFollowingNum
		                                                 , isFollowing
		                                                 , isFollower
		                                                 , pvnRecordDataList
		                                                 , messagePossibility && !EL_Singleton<PlayersStatus>.GetInstance().FriendMask
		                                                 , bestGenreId
		                                                 , OnCheer
		                                                 , OnFollowOn
		                                                 , OnFollowOff
		                                                 , OnFollowerOff
		                                                 , OnCloseComplete
		                                                 , leaderCardDetail
		                                                 );
	}	
	
	private void OnCheer( int result, int pointTotal )
	{
	}
	
	private void OnFollowOn( int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList )
	{
	}
	
	private void OnFollowOff( int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData )
	{
	}
	
	private void OnFollowerOff( int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData )
	{
	}
	
	private void OnCloseComplete()
	{
	}

	/** レイドショウトウィンドウを隠す */
	public void HideShoutWindow()
	{
		// Deactivates the window instead of scaling it to zero.
		if( m_raidShoutWindow != null )
		{
			//シャウトウィンドウを開いた状態にしてウィンドウを閉じた状態でScaleを0にすると動かなくなるので代替手段
			m_raidShoutWindow.gameObject.SetActive( false );
		}
	}

	/** スタンプ画像ダウンロード完了待ち */
	private IEnumerator WaitOnDownloadStampImages()
	{
		// Non-stamp clients never set up the stamp controller.
		if (!EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
		{	// スタンプ対応クライアントのみ
			yield break;
		}
		// Checks once per frame until the preload callback clears the flag.
		while (isDownloadingStamp)
		{	// ダウンロード完了を待つ
			yield return null;
		}
		// Stops when the shout window was never created.
		if (m_raidShoutWindow == null)
		{	//シャウトウィンドウ未作成
			yield break;
		}
		List<RaidManager.RaidMemberCtrlData> memberList = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
		List<RaidShoutNewElementData> myStampDataList = new List<RaidShoutNewElementData>();
		for( int i = 0; i < memberList.Count; i++ )
        {
			if (memberList[i].stampData == null)
			{
				continue;
			}
			if( !memberList[i].isMe )
			{	// 自分のスタンプのみまとめる
				continue;
			}
			// Collects every stamp entry that belongs to the local member.
			myStampDataList.AddRange(memberList[i].stampData);
		}
		if (myStampDataList.Count > 0)
		{
			RaidShoutNewLocalData shoutNewData = new RaidShoutNewLocalData();
			shoutNewData.shoutType		 		= (int)RaidShoutType.STAMP;
			shoutNewData.shoutElementList		= myStampDataList;
			
			// When a stamp button is pressed, it is sent over the websocket and shown locally at
			// this player's list index.
			m_raidShoutWindow.InitializeStampController(delegate(int shoutID, int shoutType) {	//「最新のスタンプ」ボタンが押されたら
				EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendShoutNew(shoutID, shoutType);
				long myMemberId = EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID();
				this.AddNewShout(GetRankFromMemberID(myMemberId), shoutID);
			}, shoutNewData);
		}
	}

	// 残っているメンバーからリーダーを決め、再挑戦ボタンの状態を更新する
	private void UpdateMemberStatus()
	{
		// Keeps the rematch buttons untouched until the ranking rows exist.
		if( !m_isShowedRanking )
		{	// ランキングをまだ表示していない
			return;
		}

		//順位計算に使用
		List<RaidManager.RaidMemberCtrlData> memberDataList;
		if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
		{
			// 戦闘貢献度 (通常版)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByPoint();
		}
		else
		{
			// スコア (判定機VERSION)
			memberDataList = EL_Singleton<RaidManager>.GetInstance().OrderByNumber();
		}

		int memberDataCount = memberDataList.Count;
		// INVALID_LEADER_NO is int.MaxValue, so any real playerNo replaces it, and leaderID stays
		// 0 when no one qualifies.
		int leaderNo = INVALID_LEADER_NO;
		long leaderID = 0;

		// 番号が最小で、ログアウトしていないプレイヤーを探す
		for( int i = 0; i < memberDataCount; i++ )
		{
			// 取得
			RaidManager.RaidMemberCtrlData memberData = memberDataList[i];

			// 検査
			if( memberData == null )
			{
				continue;
			}
			if( memberData.isLogout )
			{	// ログアウト済み
				continue;
			}
			long memberId = memberData.memberID;
			if( memberId == 0 )
			{	// IDがない＝空席
				continue;
			}
			int playerNo = memberData.playerNo;
			// The leader is the lowest playerNo among seated members who are not logged out; for
			// example, with player 1 logged out and players 2 and 4 present, player 2 leads.
			if( playerNo < leaderNo )
			{// さらに順位が上（PlayerNoが低い）
				leaderNo = playerNo;
				leaderID = memberId;
			}
		}

        // リーダー判定
        RaidWebSocket webSock = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		// Rematch buttons need nearing mode, a leader, rematch allowed by GameManager, and no
		// earlier closed-quest error; otherwise the basis group is shown.
		if( webSock.isNearingMode &&
		    leaderID > 0 &&
		    gameManager.IsRaidAgainFlag() && //再挑戦が建てられる状態か
		    m_isValidRematchButton )
		{
            m_buttonGroupFriend.SetActive(true);
            m_buttonGroupBasis.SetActive(false);

            bool appearFlag = false; // 再挑戦ボタンが出現したかどうか
            // Only the leader gets the request button; everyone else gets the agree button.
            if (webSock.GetMyID() == leaderID)
            { // 番号が最小の自分のみリクエストボタン
                m_buttonRematchRequest.SetActive(true);
                m_buttonRematchAgree.SetActive(false);
				appearFlag = true;
			}
			else
			{ // 残ったメンバーは許諾ボタン

				m_buttonRematchAgree.SetActive(true);
				m_buttonRematchRequest.SetActive(false);

				exSprite rematchAgreeButtonSprite = m_buttonRematchAgree.GetComponent<exSprite>();
				EX2D_Button rematchAgreeButton = m_buttonRematchAgree.GetComponent<EX2D_Button>();
				// The agree button becomes pressable only after rematch room data has arrived;
				// until then it shows its off sprite and stays disabled.
				if( webSock.IsExistRematchRoomData ) //ルームデータが受信済なら
				{
					//有効な再挑戦ボタンに
					Utils.ReplaceSpriteByName(rematchAgreeButtonSprite, "btn_more");//ボタン画像を通常の「もう1度!」ボタンに
					rematchAgreeButton.ButtonEnable = true;						//ボタン押せるように
					appearFlag = true;
				}
				else
				{
					//有効か無効かわからない再挑戦ボタン状態
					Utils.ReplaceSpriteByName(rematchAgreeButtonSprite, "btn_more_off");//ボタン画像を無効状態の「はんだん中…」ボタンに
					rematchAgreeButton.ButtonEnable = false;					//ボタン押せないように
				}
			}

			// 再挑戦ボタンが出現した
			if( appearFlag && ( ! m_isPlayedRematchAppearSE ) )
			{
				// 再挑戦ボタン出現音再生
				EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.ItemGet2 );
				// 重複再生防止
				m_isPlayedRematchAppearSE = true;
			}
	    }
	    else
	    {
	        // Because this runs every frame, the buttons change back as soon as any condition
	        // fails.
	        m_buttonGroupBasis.SetActive(true);
            m_buttonGroupFriend.SetActive(false);
			m_buttonRematchRequest.SetActive(false);
			m_buttonRematchAgree.SetActive(false);
	    }
	}

	/**
	 * 再挑戦リクエストボタンが押された
	 */
	public void OnPressedRematchRequest( string questTitle, System.Action _onCloseComplete )
	{
		//クエストタイトル情報を覚えておく
		m_questTitle = questTitle;

		// コールバック receive用オブジェクトを除去するために閉じる前に必要
		m_onCloseWindow = _onCloseComplete;

		// ダイアログ - 再挑戦リクエストボタンを押したことに対する確認を行う
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		// Answer 1 goes on to create the room; any other answer does nothing.
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("RAID_REMATCH_REQUEST_CONFIRM"));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((int _result) => { // OK/NO
			if( _result == 1 ){
				RequestCreateRematchRoom();
			}
		});
	}

	/**
	 * 新規レイド部屋建ててちょうだい試合
	 */
	private void RequestCreateRematchRoom()
	{
		// ボタンの操作無効
		this.EnableButtonAll(false);

		// Locks OK and request while the room request is pending; the failure paths of
		// OnCreateRematchRoom unlock them.
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

		QuestData questData = gameManager.GetCurrentQuestData();
		int deckNo = gameManager.GetMainDeckNo();

		// リクエスト・送信
		NetworkRequestManager networkReqMgr = NetworkRequestManager.GetInstance();
		// OnCreateRematchRoom receives the result and the new room data.
		networkReqMgr.RequestRaidCreateRoom( OnCreateRematchRoom, questData.id, questData.raidDif, 1, deckNo, true );
	}
	/**
	 * 新規部屋建送信  レスポンス・コールバック
	 */
	private void OnCreateRematchRoom( int result, int secondaryResult, RaidRoomData roomData )
	{
		// 失敗時
		if( result < 0 ||
		    roomData == null )
		{
			// ダイアログ
			if( secondaryResult == NETWORK_ERROR_QUEST_CLOSED )
			{	// プレミアムクエスト終了による閉鎖
				// A closed quest ends in an OK dialog that unlocks the buttons and sets
				// m_isValidRematchButton false, so from the next frame UpdateMemberStatus shows
				// only the basis group.
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "RAID_ERROR_QUEST_CLOSED" ) );
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (int dlgResult) =>
				{	// OK
					// ボタンの操作有効
					this.EnableButtonAll( true );
					// 再挑戦ボタン処理無効
					m_isValidRematchButton = false;
				});
			}
			else
			{	// ネットワークエラーダイアログ
				//通信失敗ダイアログ
				//通信エラー表示
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, ( int dlgResult )=>
                { //リトライ
					// Answer 1 sends the room request again; any other answer unlocks the buttons
					// and stays on this screen.
					if( dlgResult == 1 )
                    {	// コンティニュー
						// 再挑戦リクエストを送信し直す
						this.RequestCreateRematchRoom();
					}
					else
                    {	// 再挑戦の依頼モードを解除
						// ボタンの操作有効
						this.EnableButtonAll( true );
					}
				});
			}
		}
		// 成功時
		else
		{	//成功時は接続を維持しているwebsocketからルーム情報を送信して終わり
			// On success the room data goes out over the still-open websocket, GameManager records
			// the rematch room and host flag, and the screen closes through OnPressedOK with the
			// stored title and callback.
			RaidWebSocket ws = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
			ws.SendRematchRoomData( roomData );

			// 次回レイドボスクエストIDの更新
			GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
			// クエストID上書き
			gameManager.SaveRematchQuestID();
			// ルームデータが建った状態にする
			gameManager.SetRematchRoomData( roomData );
			// リーダー切り替え
			gameManager.ActivateRematchHostFlag();

			//再挑戦は切断はしないで情報送信だけして終わり
			OnPressedOK( m_questTitle, m_onCloseWindow );
		}
	}


	/**
	 * 再挑戦許諾使用ボタンが押された
	 */
	public void OnPressedRematchAgree( string questTitle, System.Action _onCloseComplete )
	{
		//クエストタイトル情報を覚えておく
		m_questTitle = questTitle;

		// コールバック receive用オブジェクトを除去するために閉じる前に必要
		m_onCloseWindow = _onCloseComplete;

		// ダイアログ - 再挑戦許諾ボタンを押したことに対する確認を行う
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("RAID_REMATCH_REQUEST_CONFIRM"));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((int _result) => { // OK/NO
			if( _result == 1 ){
				RequestRematchAgree();
			}
		});
	}

	/**
	 * 再挑戦相手に打診する処理
	 */
	private void RequestRematchAgree()
	{
		// The agree path reuses room data the websocket already received, records it in
		// GameManager, and closes through OnPressedOK without a network request.
		RaidWebSocket webSock = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();

		// 受信済みの再挑戦ルームデータを使う
		RaidRoomData newRoomData = webSock.GetRematchRoomData();
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		// クエストID上書き
		gameManager.SaveRematchQuestID();
		// ルームデータが建った状態にする
		gameManager.SetRematchRoomData( newRoomData );

		//レイド準備に進む
		OnPressedOK( m_questTitle, m_onCloseWindow );
	}

	/** 操作ボタン一括設定 */
	private void EnableButtonAll( bool isEnable )
	{
		//OKボタン
		EX2D_Button ex2dButton = m_buttonOK.GetComponent<EX2D_Button>();
		// Only the OK and request buttons are covered; the agree button's state is left to
		// UpdateMemberStatus.
		if( ex2dButton != null )
		{
			ex2dButton.ButtonEnable = isEnable;
		}

		//再挑戦リクエストボタン
		ex2dButton = m_buttonRematchRequest.GetComponent<EX2D_Button>();
		if( ex2dButton != null )
		{
			ex2dButton.ButtonEnable = isEnable;
		}
	}

	/**
	 * シャウトデータリストの更新
	 */
	private void UpdateShoutDataQueue ()
	{
		// Does nothing while the preload is running, when the queue is empty, or when stamps are
		// disabled.
		if (isDownloadingStamp || m_newStampQueue.Count == 0 || !EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
		{	// テクスチャ取得中か、キューが空か、スタンプ未対応なら実行しない
			return;
		}

		// The item is removed from the queue before any checks, so a stamp from an unknown sender
		// or without a cached texture is dropped, not retried.
		RaidShoutNewQueue.Data data = m_newStampQueue.Dequeue();

		// 送信者を探す
		List<RaidManager.RaidMemberCtrlData> memberList = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
		RaidRoomInfoData.RoomMemberData member = null;
		for( int i = 0; i < memberList.Count; i++ )
        {
			if(memberList[i].memberID == data.fromId){
				member = memberList[i];
				break;
            }
        }

		if(member == null){
				//送信者が見つからなかった
			return;
		}

		//キャッシュからテクスチャを取得
		int shoutId = data.shoutId;
		// Uses only textures cached by the preload in Initialize; nothing is fetched here.
		Texture2D texture = EL_Singleton<GameManager>.I.GetShoutTextureByID(shoutId);

		if(texture == null){
			//テクスチャがなければ表示しない
			return;
		}

		//再生処理
		this.AddNewShout(data);
	}
	private void AddNewShout(RaidShoutNewQueue.Data data)
	{
		// Converts the sender ID to a list index and stops when the sender is absent.
		int no = GetRankFromMemberID(data.fromId);
		if (no < 0)
		{	// 対象メンバーが見つからない場合は抜ける
			return;
		}

		int shoutId = data.shoutId;
		AddNewShout(no, shoutId);
	}
	private void AddNewShout(int no, int shoutId)
	{
		if(no >= 0){
			// The stamp x is -81 in number mode and -53 in ranking mode, drawn at y 134.
			float xpoint = -81.0f; //判定機版でのX位置
			//ランキング版判定
			if( EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() )
			{	
				xpoint = -53.0f;
			}
			m_raidShoutCtrl.AddShoutNewObj(no, (int)ShoutNewObj.ShoutType.STAMP, shoutId,
                                           new Vector3( xpoint, 134f, 0f ), Vector3.down*94, ShoutNewObj.Anchor.CENTER);

		}
	}

}
