/*
 * Shows the PVN event headquarters menu: Start reads the event data from GameManager, creates one
 * rank item per team under the scroll root and places it by team order, shifts the rank list when
 * there are more than three teams, asks for the player's guild background, and starts voice
 * downloads for every team. Control moves through state: the image callback sets INIT, Update
 * turns INIT into MAIN, and the button handlers only act in MAIN. The ranking buttons set REQ and
 * ask GuildManager for data; its callback loads images and then changes scene. Tapping a team
 * banner stops the current voice and plays that team's voice, chosen by its order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PVNイベント
/// </summary>
public class PvnOlyHQMenu : MonoBehaviour {
    /// <summary>
    /// 状態
    /// </summary>
    public enum STATE : int
    {
        /// <summary>
        /// WAIT_LOAD is value 0, which is also the default of the state field, so the screen sits
        /// here until the background image request in Start answers; if Start returns early on
        /// missing event data, it never leaves this state.
        /// </summary>
        WAIT_LOAD = 0,  //  待ち
        INIT = 1,		//！ 初期化
		MAIN = 2,			//！ メイン
        /// <summary>
        /// Set while a ranking request is in flight; because every handler needs MAIN, further
        /// presses are ignored, and the completion path changes scene rather than going back to
        /// MAIN.
        /// </summary>
        REQ = 3,        // 情報要求中
    };
	
	/// <summary>
	/// Rank list lift per team beyond the three shown, e.g. 5 teams raise the list root by 2 × 32 =
	/// 64; StartCharaFadeIn also reuses it as its horizontal slide distance.
	/// </summary>
	const float TEAMRANK_OFFSET_Y = 32.0f;
    const int   TEAMRANK_DISP_NUM = 3;

	[SerializeField] private GameObject		m_eventObjRoot		= null;
	[SerializeField] private GameObject		m_teamRankListRoot		= null;
	[SerializeField] private GameObject		m_scrollRoot		= null;
	[SerializeField] private UnityEngine.Transform m_swipeAreaLT;
	[SerializeField] private UnityEngine.Transform m_swipeAreaRB;

    [SerializeField] exSprite m_bgSprite = null;			//! 背景画像
    [SerializeField] private GameObject obj_chara = null;
    [SerializeField] EX2D_Button m_history = null;
    [SerializeField] private GameObject m_banner = null;
    [SerializeField] private SysFontText m_restTimeText = null;

	STATE state;					//!< シーン状態
	bool m_isEvent                  = false;
    bool m_isEndDownloadVoice       = false;

    /// <summary>
    /// Stays 3 unless Start finds a scroll root and a non-empty ranking, in which case it becomes
    /// the ranking count.
    /// </summary>
    private int m_teamCount = TEAMRANK_DISP_NUM;

    /// プレゼント受け取りキュー
    Queue<PresentQueueData> m_presentQue = new Queue<PresentQueueData>();

    /// プレゼント受け取りデータ
    class PresentQueueData
    {
        public PresentType type;
        public int index;
    }

    /// プレゼント受け取りの種類
    enum PresentType
    {
        PERSONAL,   // 個人
        DAILY,      // デイリー
        TOTAL,      // 最終
    };


	// Use this for initialization
	void Start ()
	{
        // エビフライキャラは止めとく
        obj_chara.SetActive(false);

        // With no event data the root object is never activated and state stays WAIT_LOAD, so the
        // buttons stay inert.
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        if (evData == null) {
            return;
        }

        PvnOlyEvData.TeamInfo teamInfo = evData.teamInfo;

        m_eventObjRoot.SetActive( true );

        // バナーイメージセット
        if (m_banner != null)
        {
            // バナーイメージセット
            m_banner.renderer.material.mainTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvOBanner();
        }

        // 残り時間
        if (m_restTimeText != null)
        {
            m_restTimeText.Text = evData.msg2;
        }

        //プレイヤーランキングをセット
        if ( m_scrollRoot != null && evData.teamRanking.Count > 0) {
            m_teamCount = evData.teamRanking.Count;

            for (int i=0 ; i<m_teamCount ; ++i) {
                PvnOlyEvData.TeamInfo info = evData.teamRanking[i];

                // The prefab is loaded from Resources and instantiated once per team, then
                // parented under the scroll root.
                GameObject textObject	= UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/Guild/PvnOly/PvnOlyHQRankItem" ) ) as GameObject;
                UnityEngine.Transform trans		= textObject.transform;
                trans.parent = m_scrollRoot.transform;

				// ポジションとスケールで配置
                float[] ofsset = new float[] {0f, -160f, 160f};
                // Rows sit at y 0, -96 and -192 for orders 1 to 3; beyond that y is -96 × index,
                // e.g. order 5 gives index 4 and y -384.
                float[] posY  = new float[] { 0f, -96f,   -192f };
                // Order is 1-based; subtracting one and clamping keeps the index between 0 and the
                // last team, so a bad order such as 0 lands on the top row.
                int order = Mathf.Clamp(info.order - 1, 0, m_teamCount - 1);
                trans.localPosition = new Vector3(0f, order < posY.Length ? posY[order] : posY[1] * order, -1.0f);

                PvnOlyHQRankItem rankInfo = textObject.GetComponent<PvnOlyHQRankItem>();
                if (rankInfo != null)
                {
                    // The fourth argument marks the player's own team by comparing ids, and banner
                    // taps are routed to OnPressedTeamBanner.
                    rankInfo.SetupInfoAsync(info, evData.personalInfo, info.id == teamInfo.id,
                        OnPressedTeamBanner, () =>
                        {
                            // タップされた
                        });
                    rankInfo.AdjustByOrder(order, m_teamCount - 1, 0.5f);
                }
            }
        }

		// Skipped when the ranking has three or fewer teams, or when it was empty and m_teamCount
		// kept its default.
		if (m_teamRankListRoot != null && m_teamCount > TEAMRANK_DISP_NUM) {

            int scrollNum = m_teamCount - TEAMRANK_DISP_NUM;

			m_teamRankListRoot.transform.localPosition += new Vector3(0f, scrollNum*TEAMRANK_OFFSET_Y, 0f);
		}
	
        List<string> imgPathList = new List<string>();
        imgPathList.Add(PvnOlyUtils.GetGuildBGPath(teamInfo.guildBgImg));
        // The callback moves to INIT even on failure (negative result or no textures), so the menu
        // becomes usable with no background set.
        NetworkRequestManager.GetInstance().requestImagesByPath(imgPathList.ToArray(),
            (int result, Texture2D[] texList) =>
            {
                if (result < 0 || texList.Length <= 0)
                {
                    ChangeState(STATE.INIT);
                    return;
                }

                // 背景イメージセット
                if (m_bgSprite != null)
                {
                    m_bgSprite.renderer.material.mainTexture = texList[0];
                    m_bgSprite.Commit();
                }

                // 状態変化
                ChangeState(STATE.INIT );
            }, 0
        );

        // 血盟主ボイスのダウンロード
        m_isEndDownloadVoice = false;
        List<string> downloadDataNameList = new List<string>();
        foreach (var item in evData.teamRanking) {
            // Each team's voice is picked by its ranking order, so the files downloaded match what
            // OnPressedTeamBanner plays later.
            downloadDataNameList.Add(PvnOlyUtils.GetVoiceBundleName(item, TeamOrderToVoiceID(item.order)));
        }
        EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(
            downloadDataNameList,
            SoundManager.VOICE_GROUP.Talk,
            (int state) => { m_isEndDownloadVoice = true; },
            true
        );
    }

    /// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// INIT becomes MAIN one frame after the image callback; MAIN and REQ need no per-frame
		// work.
		switch( state )
		{
		case STATE.INIT:
			ChangeState( STATE.MAIN );
			break;

		case STATE.WAIT_LOAD:
			break;
		}
    }

    /// <summary>
    /// 破棄された
    /// </summary>
    void OnDestroy()
    {
        // Frees the guild master voices played from this screen when it goes away.
        PvnOlyUtils.ReleaseGuildMasterVoice();
    }
  
    /// <summary>
    /// PVNイベント「全チームランキングボタン」ボタンが押された
    /// </summary>
    void OnPressedEventRanking( EX2D_Button button )
    {
        if (state != STATE.MAIN) { return; }

        ChangeState(STATE.REQ);
        setButtanStateAll(false);

        // ランキング処理へ
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        // Requests page 1 of the daily ranking for the player's team; OnPvnEventRankingComplete
        // then loads images and OnPvnEventRankingLoadImg switches scene.
        EL_Singleton<GuildManager>.GetInstance().loadRankingDataByTeam( GuildManager.RankingType.DAILY, 1, evData.teamInfo.id, OnPvnEventRankingComplete );
    }
    void OnPressedRuleRanking( EX2D_Button button )
    {
        if (state != STATE.MAIN) { return; }

        // エリアルール取得
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        // With no area data nothing happens and state stays MAIN, so the button can be pressed
        // again.
        if (evData.areaList == null || evData.areaList.Count <= 0) { return; }

        ChangeState(STATE.REQ);
        setButtanStateAll(false);

        // Only the first area's rule is used, cast to the PVN_EV_RULE enum.
        EL_Singleton<GuildManager>.GetInstance().loadRankingDataByRule( 
            GuildManager.RankingType.DAILY, 1, (global::Consts.PVN_EV_RULE)evData.areaList[0].rule, OnPvnRuleRankingComplete );
    }
    /// <summary>
    /// イベント特設ページ「特設ページ」ボタンが押された
    /// </summary>
    void OnPressedEventRules( EX2D_Button button )
	{
        if (state != STATE.MAIN) { return; }

        // 特設ページ通知を呼ぶ
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
        // The notification prefab is instantiated before NotificationManager opens the page, whose
        // address is HOST joined with the event's url.
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData().url, GameString.GetString("PVN_EV_RULE"));
    }
    /// <summary>
	/// Pvnイベントランキング情報の読込完了
	/// </summary>
	void OnPvnEventRankingComplete()
	{
        // 画像読み込み
        EL_Singleton<GuildManager>.GetInstance().loadRankingImg( OnPvnEventRankingLoadImg );
	}

	/// <summary>
	/// Pvn対戦ランキング画像の読込完了
	/// </summary>
	void OnPvnEventRankingLoadImg()
	{
        // シーン移動
        EL_Singleton<GuildManager>.GetInstance().ChangeScene( GuildManager.SCENE.PVN_OLY_PERSONAL_RANKING, false );
	}


	/// <summary>
	/// Pvn目的ランキング情報の読込完了
	/// </summary>
	void OnPvnRuleRankingComplete()
	{
        // 画像読み込み
        EL_Singleton<GuildManager>.GetInstance().loadRankingImg( OnPvnRuleRankingLoadImg );
	}

	/// <summary>
	/// Pvn対戦目的画像の読込完了
	/// </summary>
	void OnPvnRuleRankingLoadImg()
	{
        // シーン移動
        EL_Singleton<GuildManager>.GetInstance().ChangeScene( GuildManager.SCENE.PVN_OLY_RULE_RANKING, false );
	}
   
    /// <summary>
    /// PVNイベント「履歴」ボタンが押された
    /// </summary>
    void OnPvnEventHistory()
    {
        if (state != STATE.MAIN) return;

        EL_Singleton<GuildManager>.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_HISTORY, false);
    }

    /// <summary>
    /// Raidのトップへ
    /// </summary>
    void OnEventRaidTop()
    {
        if (state != STATE.MAIN) return;
    }

    /// <summary>
    /// チームのバナーが押された
    /// </summary>
    void OnPressedTeamBanner(PvnOlyEvData.TeamInfo teamInfo)
    {
        // A null team is ignored, so no voice is stopped or played.
        if (teamInfo == null) {
            return;
        }

        // The current voice is stopped first so repeated taps don't play on top of each other.
        EL_Singleton<SoundManager>.GetInstance().StopVoice();
        PvnOlyUtils.PlayGuildMasterVoice(teamInfo, TeamOrderToVoiceID(teamInfo.order));
    }

    /// <summary>
    /// 画面戻る
    /// </summary>
    void OnBackButton()
    {
        // ギルドメインへ
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
    }

    /// <summary>
    /// ボタン押下制御
    /// </summary>
    private void setButtanStateAll(bool isEnable)
    {
    }

    /// <summary>
    /// 状態変化
    /// </summary>
    /// <param name="next_state"></param>
    private void ChangeState( STATE next_state )
    {
        // The only place that writes state; Update and the button guards read it.
        state = next_state;
    }

    /// <summary>
    /// エビフライキャラのフェードイン
    /// </summary>
    /// <returns></returns>
    IEnumerator StartCharaFadeIn()
    {
        // Ends the coroutine at once when there is no character object or material to animate.
        if (obj_chara == null || obj_chara.renderer.material == null)
        {
            yield break;
        }

        UnityEngine.Transform trans = obj_chara.transform;
        Vector3 orgPos = trans.localPosition;
        Vector3 diff = new Vector3(TEAMRANK_OFFSET_Y, 0.0f, 0f);
        Color initColor = new Color(1f, 1f, 1f, 0f);
        Material mat = obj_chara.renderer.material;

        const float TARGET_SEC = 0.25f;
        float sec = 0.0f;
        float ratio = 0.0f;
        while (sec < TARGET_SEC)
        {
            // Uses the ratio from the previous pass, so the first frame draws the start pose:
            // shifted 32 units right and fully transparent.
            trans.localPosition = Vector3.Lerp(orgPos + diff, orgPos, (ratio * ratio));
            mat.color = Color.Lerp(initColor, Color.white, (ratio * ratio));

            // Ratio = 1 - ((0.25 - sec) / 0.25)², e.g. at sec 0.125 it is 1 - 0.25 = 0.75, and the
            // lerps above square it to 0.5625 on the next frame.
            ratio = Mathf.Clamp01(1.0f - Mathf.Pow((TARGET_SEC - sec) / TARGET_SEC, 2));
            sec += Time.deltaTime;

            yield return 0;
        }

        // Snaps to the exact end pose, because the loop stops before ratio reaches 1.
        trans.localPosition = orgPos;
        mat.color = Color.white;
    }

    // チームの順位で、引用するボイスを変える
    private string TeamOrderToVoiceID(int order)
    {
        // Order 1 maps to HQ_01, order 2 to HQ_02, and every other value, including 0 or
        // negatives, to HQ_03.
        switch (order)
        {
        case 1: return PvnOlyConsts.VOICE_KEYS.HQ_01;
        case 2: return PvnOlyConsts.VOICE_KEYS.HQ_02;
        default: return PvnOlyConsts.VOICE_KEYS.HQ_03;
        }
    }
	
}
