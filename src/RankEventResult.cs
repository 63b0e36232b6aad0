/*
 * Runs the result screen of a score-attack event as a chain of iTween and coroutine callbacks,
 * with currentState deciding what each shared callback does next. SetupInfo reads
 * ActScoreQuestData and takes one of two paths. resultEventType 1 lays out reward cards and opens
 * the panel after two image requests. Every other type fills in turn, answer-time and point
 * values, loads grade and class icons, and plays an optional opening effect from an asset bundle
 * before the panel opens. After that, the rows animate in a fixed order; on the non-1 path the
 * point total then counts up in segments split at rank and class thresholds, pausing for an item
 * cut-in or a class-up dialog at each one. onSkipPressed jumps the current step to its end and
 * calls the same continuation the tween would have called, while isAllowExit, set once the final
 * message dialog is closed or not needed, gates the OK and Retry buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System; // for Math

/** <summary>
 * スコアアタックイベント用リザルト.
 */
public class RankEventResult : MonoBehaviour
{
	/// <summary>
	/// Steps of the result sequence in the order they run. The iTween completion callbacks and
	/// onSkipPressed both switch on the current value, so the state has to be set before the tween
	/// whose callback reads it is started.
	/// </summary>
	private enum STATE
	{
		STATE_INIT,                 // 初期状態
		STATE_START,                // 開始時演出
		STATE_MOVE_TURN,            // ターン数アニメーション
		STATE_COUNT_TURN,           // ターン回数数値カウントアニメーション
		STATE_MOVE_ANSWERTIME_POINT,// 平均回答時間アニメーション
		STATE_COUNT_ANSWERTIME_POINT,// 平均回答時間数値カウントアニメーション
		STATE_DISPLAY_TOTAL_RANK,   // 戦闘勝利ランク表示
		STATE_COUNT_TOTAL_POINT,    // 戦闘勝利ポイントカウントアニメーション
		STATE_COUNT_RANK_POINT,     // 得点獲得ランクアップ表示
		STATE_SHOW_REWARD_CARD,     // 報酬ゲット
	}

	/// <summary>
	/// Kind of segment being counted in STATE_COUNT_RANK_POINT, set by setNextCountValue.
	/// OnCountAnimationFinish uses it to choose between the closing message, the item cut-in and
	/// the class-up dialog.
	/// </summary>
	private enum COUNT_STATE
	{
		COUNT_STATE_NONE,			// ギミックなし
		COUNT_STATE_NORMAL,			// 折り返し地点もクラス変更もないカウントアップ
		COUNT_STATE_RANK_UP,		// 折り返し地点であるカウントアップ
		COUNT_STATE_CLASS_UP,		// クラスが上がるライン?を越えるときのカウントアップ
	}

	/// <summary>
	/// Local x that the answer-time root and area slide to on the non-1 path; the type-1 path moves
	/// the root to -50 instead.
	/// </summary>
	private const int AVGANSWERROOT_POS_X = -130;

    [SerializeField]
    private GameObject m_Bg;
    [SerializeField]
    private GameObject m_root;
    [SerializeField]
    private GameObject m_rankRoot;
    [SerializeField]
    private GameObject m_AvgAnswerRoot;
    [SerializeField]
    private GameObject m_TurnRoot;
    [SerializeField]
    private GameObject m_TotalPointArea;
    [SerializeField]
    private exSpriteFont m_TurnCount;
    [SerializeField]
    private exSpriteFont m_TurnPoint;
    [SerializeField]
    private exSpriteFont m_TurnPtLabel;
    [SerializeField]
    private Renderer m_TurnRank;
    [SerializeField]
    private exSpriteFont m_AvgAnswerTime;
    [SerializeField]
    private exSpriteFont m_AvgAnswerPoint;
    [SerializeField]
    private Renderer m_AvgAnswerRank;
    [SerializeField]
    private exSpriteFont m_BattlePoint;
    [SerializeField]
    private exSpriteFont m_NextPoint;
    [SerializeField]
    private exSpriteFont m_PtLabel;
    [SerializeField]
    private Renderer m_BattleRank;
    [SerializeField]
    private exSpriteBorder m_RankGauge;
    [SerializeField]
    private Renderer m_EventIconRenderer;
    [SerializeField]
    private Renderer m_CharaIconRenderer;
    [SerializeField]
    private GameObject m_AvgAnswerArea;
    [SerializeField]
    private GameObject m_TurnArea;
    [SerializeField]
    private GameObject m_rewardCardRoot;

    [SerializeField]
    private GameObject m_totalTimeScore = null;

    [SerializeField]
    private exSpriteFont m_totalTimeScoreFont = null;

    [SerializeField]
    private exSprite m_windowBottom = null;

    [SerializeField]
    private GameObject		m_buttomOK = null;
    [SerializeField]
    private GameObject		m_buttomRetry = null;

	/// <summary>
	/// Current item cut-in instance. It is replaced on each rank-up and destroyed when the cut-in
	/// ends or is skipped.
	/// </summary>
	private GameObject m_itemGetBanner;

	/// <summary>
	/// Effect spawned over the class icon at a class-up and destroyed when the class-up dialog
	/// closes.
	/// </summary>
	private GameObject m_rewardGetGaugeEffect;
	/// <summary>
	/// Set to true by any count update and cleared when the count tween completes. In
	/// STATE_COUNT_RANK_POINT, skip uses it to tell a running count from a cut-in wait.
	/// </summary>
	private bool isCounting;
	private ResultManager m_Manager;
    private float m_PreRankGaugewidth;
    /// <summary>
    /// Full gauge width read from the scene before SetupInfo scales it; every later gauge width is
    /// a fraction of this.
    /// </summary>
    private float m_DefaultRankGaugewidth;
	/// <summary>
	/// Points held before this battle, totalPoint minus getPoint. It is the gauge's starting value
	/// and the first value of the rank count.
	/// </summary>
	private float m_preBattlePoint;
    private STATE currentState = STATE.STATE_INIT; // 現在の処理モード

    /// <summary>
    /// Set once the final message dialog closes, or at once when there is no message; OK and Retry
    /// do nothing until then.
    /// </summary>
    private bool isAllowExit = false;
    /// <summary>
    /// Asset bundle resources for the opening effect, kept so that OnDestroy can dispose them.
    /// </summary>
    private Dictionary<string, ResourceHolder> m_OpeningEffectDict = null;
	/// <summary>
	/// One number sprite per character of getPoint. Index 0 is the ones digit and is placed
	/// rightmost.
	/// </summary>
	private List<exSpriteAnimation> totalNumber = new List<exSpriteAnimation>();
	private ActScoreQuestData m_actScoreQuestData;
	/// <summary>
	/// Character count of getPoint, which is also the number of digit sprites created.
	/// </summary>
	private int m_digit;
	/// <summary>
	/// Next rank threshold still to be reached, or 0 when none is left; the rank count stops at
	/// this value so the item cut-in can play.
	/// </summary>
	private int m_rankUpPoint;
	/// <summary>
	/// Next class threshold still to be reached, or 0 when none is left; reaching it opens the
	/// class-up dialog.
	/// </summary>
	private int m_classUpPoint;
	/// <summary>
	/// Index of the next rankDataList entry to read, one past the entry loaded into m_rankUpPoint;
	/// classCurrentIdx follows the same rule for classDataList.
	/// </summary>
	private int rankCurrentIdx;
	private int classCurrentIdx;

	/// <summary>
	/// Point value the rank count has reached. It is seeded with m_preBattlePoint when the rank
	/// count starts and updated by RefreshTotalPoint.
	/// </summary>
	private int m_currentCountValue;
	/// <summary>
	/// End value of the segment now being counted; skip jumps the count straight to it.
	/// </summary>
	private int m_targetValue;
	/// <summary>
	/// Index into rankDataList of the next item cut-in. Each rank threshold crossed shows one
	/// cut-in.
	/// </summary>
	private int m_showItemCount = 0;
	/// <summary>
	/// Index into classDataList of the next class-up dialog. It advances when that dialog closes.
	/// </summary>
	private int m_showClassUpDialogCount = 0;
	/// <summary>
	/// Point value at the last class-up, used as the gauge's zero point for the current class
	/// segment. It stays 0 until the first class-up.
	/// </summary>
	private int m_preCountClassPoint;
	private COUNT_STATE currentCountState = COUNT_STATE.COUNT_STATE_NONE;

	private Texture2D m_nextRankIcon;
	/// <summary>
	/// True while NextGaugeUp waits between a rank cut-in and the next step, so that skip can end
	/// the wait early.
	/// </summary>
	private bool m_nextGaugeUpIsRunning;

	/// <summary>
	/// Display caps: 999 for turn counts and 99999 for the point values passed through
	/// GetDisplayLimiteValue.
	/// </summary>
	private const int DISPLAYCOUNT = 999;
	private const int DISPLAYPOINT = 99999;
	private const int DISPLAYBATTLE = 99999;
	/// <summary>
	/// Blocks skip input and setNextCountValue. It stays false until the panel has opened, and is
	/// false again while a class-up dialog is open.
	/// </summary>
	private bool m_allowSkip = false;
	/// <summary>
	/// Reward cards built on the type-1 path, in itemDataList order.
	/// </summary>
	private RewardCard[] m_rewardCardArray = null;

    /** <summary>
     * セットアップ
     * </summary>
     */
    public void SetupInfo(ResultManager manager)
    {
        // Everything below depends on asynchronous image and bundle requests. A negative result
        // from an image request ends that callback without opening the panel.
        m_Manager = manager;

        m_actScoreQuestData = EL_Singleton<GameManager>.GetInstance().GetActScoreQuestData();

        switch (m_actScoreQuestData.resultEventType)
        {
            // resultEventType 1, the same test IsTimeAttackEvent makes, hides the rank area, shows
            // reward cards and keeps only the turn count and clear time. The grade icons and the
            // answer-time area are hidden because later steps skip their animations on this path.
            case 1:
                m_rankRoot.SetActive(false);
                m_rewardCardRoot.SetActive(true);

                int clearTurn = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT);
                m_TurnCount.text = clearTurn.ToString();
                m_TurnCount.Commit();

                // Shorter window, with the OK button moved up to fit this layout.
                m_windowBottom.height = 330f;
                m_buttomOK.transform.localPosition = new Vector3(0, -257, -50);

                m_AvgAnswerRank.gameObject.SetActive(false);
                m_TurnRank.gameObject.SetActive(false);
                m_AvgAnswerArea.SetActive(false);

                // Clear time is shown as minutes and seconds; for example, 125.5 becomes 02:05.50.
                m_AvgAnswerTime.text = ConvertTimeScore(m_actScoreQuestData.clearTime);
                m_AvgAnswerTime.Commit();
                

                // Paths are collected only for items that have a small image. The returned
                // textures therefore line up with those items alone, not with itemDataList.
                List <string> paths = new List<string>();
                List <ActScoreQuestItemData> itemDataList = m_actScoreQuestData.itemDataList;
                if (itemDataList.Count > 0)
                {
                    foreach (ActScoreQuestItemData data in itemDataList)
                    {
                        if (!string.IsNullOrEmpty(data.cardData.smallImg))
                        {
                            paths.Add(Cards.GetImagePath(data.cardData.smallImg));
                        }
                    }
                }
                
                NetworkRequestManager.GetInstance().requestImagesByPath(paths,
                delegate (int result1, Texture2D[] reawrdTex)
                {
                    if (result1 < 0)
                    {
                        return;
                    }
                    GameObject dlg = (GameObject)Resources.Load("Prefabs/Result/RewardCard");
                    // Card layout: x starts at -50 and each card adds 85, so the first five cards
                    // sit at 35, 120, 205, 290 and 375. The sixth resets x to 0 and drops y by 60,
                    // starting a second row at 0, 85 and so on.
                    Vector3 pos = new Vector3(-50, 0, -10);
                    m_rewardCardArray = new RewardCard[itemDataList.Count];
                    int texIdx = 0;
                    for (int i = 0; i < itemDataList.Count; ++i)
                    {
                        CardData card_data = itemDataList[i].cardData;
                        if (card_data == null)
                        {
                            break;
                        }
                        pos.x += 85;
                        if (i == 5)
                        {
                            pos.x = 0;
                            pos.y -= 60;
                        }
                        m_rewardCardArray[i] = ((GameObject)Instantiate(dlg)).GetComponent<RewardCard>();
                        m_rewardCardArray[i].IsTreasure = false;
                        // texIdx advances only for cards that have a small image, which keeps it
                        // in step with the filtered path list; cards without one get no texture.
                        card_data.smallTexture = string.IsNullOrEmpty(card_data.smallImg) ? null : reawrdTex[texIdx++];
                        m_rewardCardArray[i].SetCardData(card_data);

                        m_rewardCardArray[i].transform.parent = m_rewardCardRoot.transform;
                        m_rewardCardArray[i].transform.localPosition = pos;
                        m_rewardCardArray[i].transform.localScale = Vector3.one;
                    }


                    // The second request fetches the event icon and the clear grade; indices 0 and
                    // 1 of the result follow this list order.
                    List<string> imagePathList = new List<string>
                        {
                            m_actScoreQuestData.topIconImg,
                            m_actScoreQuestData.clearGrade,
                        };

                    NetworkRequestManager.GetInstance().requestImagesByPath(imagePathList,
                    delegate (int result2, Texture2D[] texList)
                    {
                        if (result2 < 0)
                        {
                            return;
                        }

                        if (texList.Length > 0)
                        {
                            m_EventIconRenderer.material.mainTexture = m_actScoreQuestData.topIconTexture = texList[0];
                            m_EventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
                            // The icon is scaled to its pixel size divided by 100, so a 256x128
                            // texture gives a scale of 2.56 by 1.28.
                            var x = m_actScoreQuestData.topIconTexture.width / 100f;
                            var y = m_actScoreQuestData.topIconTexture.height / 100f;
                            m_EventIconRenderer.transform.localScale = new Vector3(x, y, 1);

                            m_BattleRank.material.mainTexture = m_actScoreQuestData.clearGradeTexture = texList[1];
                            m_BattleRank.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
                        }
                        // The type-1 path opens the panel directly, without the asset-bundle
                        // opening effect.
                        m_Bg.SetActive(true);
                        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();

                        openScorePanel();
                    }
                    , 0, false);
                }
                , 0, false);
                break;

            default:
                m_rankRoot.SetActive(true);
                m_rewardCardRoot.SetActive(false);

                m_preBattlePoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
                m_DefaultRankGaugewidth = m_RankGauge.width;
                // m_digit fixes how many digit sprites exist. Counted values never exceed getPoint
                // capped at 99999, so they never need more characters than this.
                m_digit = m_actScoreQuestData.getPoint.ToString().Length;

                int point = m_actScoreQuestData.getPoint;
                for (int i = 0; i < m_digit; i++)
                {
                    GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
                    exSpriteAnimation sprite = obj.GetComponent<exSpriteAnimation>();
                    sprite.SetFrame("GuildEventNumber", 0);
                    totalNumber.Add(sprite);
                    obj.transform.parent = m_TotalPointArea.transform;
                    // Sprites step 50 to the left from x 36, so index 0 (ones) is rightmost: three
                    // digits sit at 36, -14 and -64. They stay hidden until the count reaches
                    // them.
                    float xPos = 36 - i * 50;
                    obj.transform.localPosition = new Vector3(xPos, -6, -1);
                    obj.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                    obj.SetActive(false);
                    point /= 10;
                }

                int turn = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT);
                m_TurnCount.text = turn.ToString();
                m_TurnCount.Commit();

                // Average answer time is capped at 999.99 and shown with two decimals.
                float answerTime = m_actScoreQuestData.avgAnswerTimeCount;
                if (answerTime > 999.99f)
                    answerTime = 999.99f;
                string answerTimeText = string.Format("{0:f2}", answerTime);
                m_AvgAnswerTime.text = answerTimeText;
                m_AvgAnswerTime.Commit();

                // The battle point label starts at the pre-battle total; RefreshTotalPoint raises
                // it during the rank count.
                m_BattlePoint.text = (m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint).ToString();
                m_BattlePoint.Commit();
                
                
                // The class icon shown first is the first class entry's beforeRankIcon when
                // classDataList has entries, and classIcon otherwise.
                string currentTexturePath = m_actScoreQuestData.classIcon;
                if (m_actScoreQuestData.classDataList.Count > 0)
                {
                    currentTexturePath = m_actScoreQuestData.classDataList[0].beforeRankIcon;
                }

                // The order of this list fixes the texture indices used in the callback below: 0
                // event icon, 1 turn grade, 2 answer-time grade, 3 class icon, 4 clear grade, 5
                // optional banner.
                List<string> imagePaths = new List<string>
                {
					m_actScoreQuestData.topIconImg,
                    m_actScoreQuestData.clearTurnGrade,
                    m_actScoreQuestData.avgAnswerTimeGrade,
                    currentTexturePath,
					m_actScoreQuestData.clearGrade,
                };

				if (!string.IsNullOrEmpty(m_actScoreQuestData.itemBgBanner))
				{
					imagePaths.Add(m_actScoreQuestData.itemBgBanner);
				}
                string[] pathArray = imagePaths.ToArray();

                // Loads the first rank and class thresholds. Afterwards each index points at the
                // entry that setNextCountValue will read next.
                if (m_actScoreQuestData.rankDataList.Count > 0)
                {
                    m_rankUpPoint = m_actScoreQuestData.rankDataList[rankCurrentIdx].nextRankPoint;
                    rankCurrentIdx++;
                }

                if (m_actScoreQuestData.classDataList.Count > 0)
                {
                    m_classUpPoint = m_actScoreQuestData.classDataList[classCurrentIdx].nextClassPoint;
                    classCurrentIdx++;
                }

                // The initial gauge fill is pre-battle points over the first class threshold, or
                // over nextPoint when there is no class threshold; for example, 300 of 1000 fills
                // 30%. With neither nextPoint nor classes, the fill stays at 1 and the gauge is
                // full.
                float gaugeWidth = 1;
                if (m_actScoreQuestData.nextPoint != 0 || m_actScoreQuestData.classDataList.Count > 0)
                {
                    if (m_classUpPoint == 0)
                    {
                        gaugeWidth = m_preBattlePoint / m_actScoreQuestData.nextPoint;
                    }
                    else
                    {
                        gaugeWidth = m_preBattlePoint / m_classUpPoint;
                    }
                }

                m_PreRankGaugewidth = m_RankGauge.width * gaugeWidth;
                m_RankGauge.width = m_PreRankGaugewidth;
                m_RankGauge.Commit();

                // Remaining points to the same threshold; for example, 1000 - 300 = 700. When
                // there is nothing left to reach, this stays 0 and SetMaxInfo replaces the label
                // with MAX.
                int nextPoint = 0;
                if (m_actScoreQuestData.nextPoint != 0 || m_actScoreQuestData.classDataList.Count > 0)
                {
                    if (m_classUpPoint != 0)
                    {
                        nextPoint = m_classUpPoint - (int)(m_preBattlePoint);
                    }
                    else
                    {
                        nextPoint =  m_actScoreQuestData.nextPoint - (int)(m_preBattlePoint);
                    }
                    
                }

                m_NextPoint.text = nextPoint.ToString();
                m_NextPoint.Commit();

                if (m_actScoreQuestData.nextPoint == 0 && m_actScoreQuestData.classDataList.Count == 0)
                {
					SetMaxInfo();
                }

				// Retry is grayed out unless all of these hold: the retry data exists, canAgain is
				// true and CanAgainLimitType(8) is true; the game is neither coop 2P nor in PVN
				// mode; retryStatus is 1; and there is no stage-clear talk text.
				QuestRetryData userQuestRetryData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestRetryData();
				bool retryOK = false;
				if( userQuestRetryData != null )
				{
					retryOK = userQuestRetryData.canAgain && userQuestRetryData.CanAgainLimitType(8);
				}
				if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() )
				{
					retryOK = false;
				}
				if (EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN || EL_Singleton<PlayersStatus>.GetInstance().retryStatus != 1 || !string.IsNullOrEmpty(EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText()) || retryOK == false)
				{
					EX2D_Button button = m_buttomRetry.GetComponent<EX2D_Button>();
					if(button != null)
					{
						Utils.SetButtonEnableWithGrayScale(button);
					}
				}

                // A negative result ends the callback, so neither the opening effect nor the panel
                // starts from this request.
                NetworkRequestManager.GetInstance().requestImagesByPath(pathArray,
                delegate (int result, Texture2D[] texList)
                {
                    if (result < 0)
                    {
                        return;
                    }

                    if (texList.Length > 0)
                    {
                        m_EventIconRenderer.material.mainTexture = m_actScoreQuestData.topIconTexture = texList[0];
                        m_EventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
                        var x = m_actScoreQuestData.topIconTexture.width / 100f;
                        var y = m_actScoreQuestData.topIconTexture.height / 100f;
                        m_EventIconRenderer.transform.localScale = new Vector3(x, y, 1);
                        

                        m_TurnRank.material.mainTexture = m_actScoreQuestData.clearTurnGradeTexture = texList[1];
                        m_TurnRank.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

                        m_AvgAnswerRank.material.mainTexture = m_actScoreQuestData.avgAnswerTimeGradeTexture = texList[2];
                        m_AvgAnswerRank.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

                        m_CharaIconRenderer.material.mainTexture = m_actScoreQuestData.classIconTexture = texList[3];
                        m_CharaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

                        m_BattleRank.material.mainTexture = m_actScoreQuestData.clearGradeTexture = texList[4];
                        m_BattleRank.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

						// Index 5 exists only when the banner path was appended above.
						if (!string.IsNullOrEmpty(m_actScoreQuestData.itemBgBanner))
						{
							m_actScoreQuestData.itemBgBannerTexture = texList[5];
						}
                    }

                    // The opening effect loads only after every texture is assigned, because the
                    // panel that follows shows them.
                    DownOpeningAssetBundle();
                }
                , 0, false);

                break;
        }
    }

    /** <summary>
     * アセットバンドル演出読み込み
     * </summary>
     */
	private void DownOpeningAssetBundle()
	{
		List<LoadCommand> commands = new List<LoadCommand>();
        // The bundle name gets an eact_ prefix. Show looks the resource up under the same key, so
        // both places must build it the same way.
        string resourceName = "eact_" + m_actScoreQuestData.assetBundleName;
		commands.Add(new LoadCommand(resourceName, m_actScoreQuestData.assetBundleVer));

        // ダウンロードコマンド開始
		EL_Singleton<ResourceManager>.GetInstance().Load(commands, delegate(Dictionary<string, ResourceHolder> loadedResourceList)
		{
            // A null or empty result falls back to opening the panel without the effect.
            if (loadedResourceList != null && loadedResourceList.Count > 0)
            {
                m_OpeningEffectDict = loadedResourceList;
                Show();
            }
            else
            {
                m_Bg.SetActive(true);

                EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                openScorePanel();
            }
		});
	}

    /** <summary>
     * リザルト開始
     * </summary>
     */
    private void openScorePanel()
    {
        // The panel opens by scaling m_root's y to 1 over 0.4 s. OnStartComplete runs on
        // completion and starts the result rows.
        currentState = STATE.STATE_START;
        iTween.ScaleTo(m_root, iTween.Hash("y", 1.0f, "time", 0.4f,
                                           "oncomplete", "OnStartComplete", "oncompletetarget", gameObject));
    }

    /** <summary>
     * 表示
     * </summary>
     */
	private void Show()
	{
        // Resolves the same key as DownOpeningAssetBundle. A null holder opens the panel directly
        // instead of playing the effect.
        if (m_OpeningEffectDict != null)
        {
            string resourceName = "eact_" + m_actScoreQuestData.assetBundleName;
            ResourceHolder resourceHolder = null;
            if (m_OpeningEffectDict.TryGetValue(resourceName, out resourceHolder))
            {
                if (resourceHolder == null)
                {
                    m_Bg.SetActive(true);

					EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                    openScorePanel();
                    return;
                }

                GameObject resource = (GameObject)Instantiate(resourceHolder.Resource);

                // Children are searched including inactive ones. First gets a player component and
                // drives the first effect, Second is hidden until the first one ends, and a child
                // named BG hides this screen's own background.
                Transform[] transforms = resource.GetComponentsInChildren<Transform>(true);
                GameObject secondAnimationGameObject = null;
                AnimationBundleController bundleController = null;
                foreach (Transform trans in transforms)
                {
                    string name = trans.name;
                    switch (name)
                    {
                        // 一回目のエフェクト
                        case "First":
                            bundleController = trans.gameObject.AddComponent<AnimationBundleController>();
                            break;
                        // 二回目のエフェクト
                        case "Second":
                            secondAnimationGameObject = trans.gameObject;
                            trans.gameObject.SetActive(false);
                            break;
                        case "BG":
                            m_Bg.SetActive(false);
                            break;
                    }
                }

                resource.transform.parent = transform;
                resource.transform.localPosition = new Vector3(0, 0, 0);
                resource.transform.localScale = Vector3.one;

                // The score panel is opened from PlayStartAnimation, so opening it through this
                // path depends on a First child having been found.
                if (bundleController != null)
                {
                    StartCoroutine(PlayStartAnimation(bundleController, secondAnimationGameObject));
                }
            }
        }
        // The fade-in happens whether or not the effect starts.
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
	}

	private IEnumerator PlayStartAnimation(AnimationBundleController bundleCtrl, GameObject secondAnimationGameObject)
	{
        // After a one-second pause, the first effect plays and the coroutine polls each frame
        // until its completion callback sets the flag.
        yield return new WaitForSeconds(1);

        bool isFirstEnd = false;

        // 一回目のアセットバンドルエフェクト
        bundleCtrl.Play(() =>
        {
            isFirstEnd = true;
        });

        // 一回目が終わるまで待機
        while (isFirstEnd == false)
        {
            yield return 0;
        }

        // 二回目のエフェクトが無い場合
        if (secondAnimationGameObject == null)
        {
            // Without a Second child, the panel opens as soon as the first effect ends.
            openScorePanel();
            yield break;
        }

        // The second effect's default clip is sampled each frame. The panel opens once the clip is
        // 90% through, so the panel overlaps the clip's tail.
        secondAnimationGameObject.SetActive(true);
        Animation secondAnimation = secondAnimationGameObject.GetComponent<Animation>();
        AnimationState secondAnimationState = secondAnimation[secondAnimation.clip.name];

        while (secondAnimationState.normalizedTime < 0.9f)
        {
			yield return 0;
        }

		openScorePanel();

		if(currentState != STATE.STATE_START)
		{
			//	スキップされてる場合
			openScorePanel();
		}
    }

    /** <summary>
     * 開始アニメーションが終了した時
     * </summary>
     */
	private void OnStartComplete()
	{
		// Skip is enabled only from here on, so input during the opening effect and the panel
		// scale-in is ignored.
		currentState = STATE.STATE_MOVE_TURN;

		m_allowSkip = true;

        // ターン数アニメーション
		MoveAnimation(m_TurnRoot, 0, "OnMoveAnimationFinish");
	}

    /** <summary>
     * 移動アニメーション
     * </summary>
     */
    private void MoveAnimation(GameObject target, float x, string callBackMethod = "OnMoveAnimationFinish")
    {
        // Moves only x, over 0.5 s after a 0.2 s delay. iTween calls the named callback on this
        // GameObject, so callBackMethod must name a method of this class.
        iTween.MoveTo(target, iTween.Hash("x", x, "time", 0.5f, "delay", 0.2,
                                                "oncomplete", callBackMethod, "oncompletetarget", gameObject));
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
    }

    /** <summary>
     * 回転拡大アニメーション
     * </summary>
     */
    private void StartRankScaleAnimation(Renderer rank)
    {
		// The grade icon starts at 3x and shrinks to 0.4x while spinning 720 degrees, both over
		// 0.4 s; only the rotation carries the completion callback. Two full turns end where they
		// began, which is why skip can reset the rotation to zero.
		rank.transform.localScale = new Vector3(3, 3f, 1f);
		iTween.ScaleTo(rank.gameObject, iTween.Hash("x", 0.4f, "y", 0.4f,
                                                            "easetype", iTween.EaseType.easeInQuint, "time", 0.4f));
		iTween.RotateAdd(rank.gameObject, iTween.Hash("z", 720.0f, "time", 0.4f,
                                                             "easetype", iTween.EaseType.easeOutQuint,
                                                             "oncomplete", "FinishedRankScaleAnimation", "oncompletetarget", gameObject));
    }

    /** <summary>
     * ランク表示が終了した時の処理
     * </summary>
     */
    private void FinishedRankScaleAnimation()
    {
        // Runs after a grade icon lands, after skip, or directly on the type-1 path where the
        // icons are not animated. It moves to the counting state for the same row.
        switch (currentState)
        {
            case STATE.STATE_MOVE_TURN:
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
				currentState = STATE.STATE_COUNT_TURN;
                MoveAnimation(m_TurnArea, 0, "FinishedAreaMoveAnimation");
                break;

            case STATE.STATE_MOVE_ANSWERTIME_POINT:
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
				currentState = STATE.STATE_COUNT_ANSWERTIME_POINT;
		// Type 1 counts no answer-time points, so OnCountAnimationFinish is called at once and
		// moves straight on to the total.
		if (IsTimeAttackEvent())
		{
	        OnCountAnimationFinish();
		} else
		{
				MoveAnimation(m_AvgAnswerArea, AVGANSWERROOT_POS_X, "FinishedAreaMoveAnimation");
		}
                break;
        }
    }

    /** <summary>
     * 数値表示アニメーションが終了した時
     * </summary>
     */
    private void FinishedAreaMoveAnimation()
    {
		// Counts the row's points up from 0. On type 1, the turn row counts clearTurnAddTime
		// truncated to a whole number.
		int val = 0;
		switch (currentState)
		{
			case STATE.STATE_COUNT_TURN:
				val = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
				if (IsTimeAttackEvent())
				{
					val = (int)m_actScoreQuestData.clearTurnAddTime;
				}
				CountAnimation(0, val);
				break;
			case STATE.STATE_COUNT_ANSWERTIME_POINT:
				val = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimePoint, VALUE_TYPE.VALUE_TYPE_AVG_POINT);
				CountAnimation(0, val);
				break;
		}
    }

    /** <summary>
     * 移動アニメーション終了
     * </summary>
     */
    private void OnMoveAnimationFinish()
    {
        // Called when a row has slid in. Type 1 skips the grade icon spin, since those icons were
        // hidden in SetupInfo.
        switch (currentState)
        {
            case STATE.STATE_MOVE_TURN:
		if (IsTimeAttackEvent()) {
			FinishedRankScaleAnimation();
		} else {
			StartRankScaleAnimation(m_TurnRank);
		}
                break;
            case STATE.STATE_MOVE_ANSWERTIME_POINT:
		if (IsTimeAttackEvent())
		{
	                	FinishedRankScaleAnimation();
		} else {
				StartRankScaleAnimation(m_AvgAnswerRank);
		}
                break;
        }
    }

    /** <summary>
     * 戦闘勝利ランク拡大終了
     * </summary>
     */
    private void onFinishedScaleTo()
    {
		// Starts the total count from 0. Type 1 counts totalTime and shows it as a clock; other
		// types count getPoint, capped at 99999, on the digit sprites.
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		currentState = STATE.STATE_COUNT_TOTAL_POINT;

		if (IsTimeAttackEvent())
		{
			float total = m_actScoreQuestData.totalTime;
			CountAnimationTimeScore(0, total, true);
		} else {
		int val = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_BATTLE_POINT);
			CountAnimation(0, val, true);
		}
    }

    /** <summary>
     * 次の値の設定
     * </summary>
     */
    private void setNextCountValue()
    {
		// While a class-up dialog is open this returns at once, and the dialog's close handler
		// calls it again.
		if(m_allowSkip == false)
		{
			return;
		}

        // The next segment ends at the lowest of the pending rank threshold, the class threshold
        // and totalPoint, ignoring thresholds of 0. For example, rank 500, class 800 and total 650
        // give 500 (RANK_UP, rank advances); the next call, with rank now 1000, gives 650
        // (NORMAL).
        currentCountState = COUNT_STATE.COUNT_STATE_NONE;
        //折り返し点もクラス変更もない場合
        if (m_rankUpPoint == 0 && m_classUpPoint == 0)
        {
            currentCountState = COUNT_STATE.COUNT_STATE_NORMAL;
            m_targetValue = m_actScoreQuestData.totalPoint;
            CountAnimation(m_currentCountValue, m_actScoreQuestData.totalPoint);
            return;
        }

        if(m_rankUpPoint == 0)
        {
            m_targetValue = Math.Min(m_classUpPoint, m_actScoreQuestData.totalPoint);
        }
        else if(m_classUpPoint == 0)
        {
            m_targetValue = Math.Min(m_rankUpPoint, m_actScoreQuestData.totalPoint);
        }
        else
        {
            m_targetValue = Math.Min(Math.Min(m_classUpPoint, m_actScoreQuestData.totalPoint), m_rankUpPoint);
        }

        // On a tie, the rank branch wins. A class threshold equal to the rank threshold is not
        // advanced here; onFinishedCutIn picks it up after the cut-in.
        if(m_targetValue == m_rankUpPoint)
        {
            currentCountState = COUNT_STATE.COUNT_STATE_RANK_UP;
            if (m_actScoreQuestData.rankDataList.Count > rankCurrentIdx)
            {
                m_rankUpPoint = m_actScoreQuestData.rankDataList[rankCurrentIdx].nextRankPoint;
                rankCurrentIdx++;
            }
            else
            {
                m_rankUpPoint = 0;
            }
        }
        else if(m_targetValue == m_classUpPoint)
        {
            currentCountState = COUNT_STATE.COUNT_STATE_CLASS_UP;
            if (m_actScoreQuestData.classDataList.Count > classCurrentIdx)
            {
                m_classUpPoint = m_actScoreQuestData.classDataList[classCurrentIdx].nextClassPoint;
                classCurrentIdx++;
            }
            else
            {
                m_classUpPoint = 0;
            }
        }
        else if(m_targetValue == m_actScoreQuestData.totalPoint)
        {
            currentCountState = COUNT_STATE.COUNT_STATE_NORMAL;
        }

        // The count runs on from where the previous segment stopped.
        CountAnimation(m_currentCountValue, m_targetValue);
    }

    /** <summary>
     * カウントアニメーション
     * </summary>
     */
    private void CountAnimation(float fromValue, float toValue, bool isTotalScore = false)
    {
        // Duration depends on the end value, not on the distance counted: 0.001 s per unit up to 1
        // s, or 0.002 s per unit up to 1.8 s for the total. For example, counting to 650 takes
        // 0.65 s, a total of 400 takes 0.8 s, and a total of 5000 is capped at 1.8 s.
        float time;
		if (isTotalScore) {
			time = Mathf.Min(toValue * 0.002f, 1.8f);
		} else {
			time = Mathf.Min(toValue * 0.001f, 1.0f);
		}

        // The value tween runs on this GameObject, so iTween.Stop(gameObject) in onSkipPressed
        // halts it.
        iTween.ValueTo(gameObject, iTween.Hash("from", fromValue, "to", toValue,
                                               "time", time,
                                               "onupdate", "OnCountAnimationUpdate", "onupdatetarget", gameObject,
                                               "oncomplete", "OnCountAnimationFinish", "oncompletetarget", gameObject));
    }
	/// <summary>
	/// Uses the same timing as CountAnimation, but sends updates to OnCountTimeAnimationUpdate so
	/// that the values are drawn as a clock.
	/// </summary>
	private void CountAnimationTimeScore(float fromValue, float toValue, bool isTotalScore = false)
	{
		float time;
		if (isTotalScore) {
			time = Mathf.Min(toValue * 0.002f, 1.8f);
		} else {
			time = Mathf.Min(toValue * 0.001f, 1.0f);
		}

		iTween.ValueTo(gameObject, iTween.Hash("from", fromValue, "to", toValue,
			"time", time,
			"onupdate", "OnCountTimeAnimationUpdate", "onupdatetarget", gameObject,
			"oncomplete", "OnCountAnimationFinish", "oncompletetarget", gameObject));
	}
	/** <summary>
	 * カウントアニメーション更新
	 * </summary>
	 */
	private void OnCountTimeAnimationUpdate(float _val)
	{
		// The turn row shows truncated whole numbers; the answer-time and total rows are formatted
		// by ConvertTimeScore.
		switch (currentState)
		{
			case STATE.STATE_COUNT_TURN:
				m_TurnPoint.text = (int)_val + "";
				m_TurnPoint.Commit();
				break;
			case STATE.STATE_COUNT_ANSWERTIME_POINT:
				m_AvgAnswerPoint.text = ConvertTimeScore(_val);
				m_AvgAnswerPoint.Commit();
				break;
			case STATE.STATE_COUNT_TOTAL_POINT:
				m_totalTimeScoreFont.text = ConvertTimeScore(_val);
				m_totalTimeScoreFont.Commit();
				break;
		}
	}

	/// <summary>
	/// Splits seconds into whole minutes and a remainder: 125.5 gives 02:05.50. Minutes above 99
	/// print in full, so 6000 gives 100:00.00.
	/// </summary>
	private string ConvertTimeScore(float time)
	{
		int minutes = (int)(time / 60);
		float seconds = time - (minutes * 60);
		return string.Format("{0}:{1}", minutes.ToString("00"), seconds.ToString("00.00"));
	}

    /** <summary>
     * カウントアニメーション更新
     * </summary>
     */
    private void OnCountAnimationUpdate(float _val)
    {
    	isCounting = true;
        switch (currentState)
        {
            case STATE.STATE_COUNT_TURN:
                m_TurnPoint.text = (int)_val + "";
                m_TurnPoint.Commit();
                break;
            case STATE.STATE_COUNT_ANSWERTIME_POINT:
                m_AvgAnswerPoint.text = (int)_val + "";
                m_AvgAnswerPoint.Commit();
                break;
            case STATE.STATE_COUNT_RANK_POINT:
                RefreshTotalPoint((int)_val);
                break;
            case STATE.STATE_COUNT_TOTAL_POINT:
                // Digits are reversed so that index 0 is the ones digit, matching sprite index 0.
                // For example, 42 with three sprites sets frames 2 and 4 and hides the third; each
                // frame number is the digit's value.
                char[] array = ((int)_val).ToString().ToCharArray();
                Array.Reverse(array);
                string num = new string(array);
                int digitCount = num.Length;
                for (int i = 0; i < m_digit; i++)
                {
                    exSpriteAnimation sprite = totalNumber[i];
                    if (i <= digitCount - 1)
                    {
                        string strNumber = num[i].ToString();
                        if (sprite)
                        {
                            sprite.gameObject.SetActive(true);
                            sprite.SetFrame("GuildEventNumber", System.Int32.Parse(strNumber));
                        }
                    }
                    else
                    {
                        if (sprite)
                        {
                            sprite.gameObject.SetActive(false);
                        }
                    }
                }
                break;
        }
    }

    /** <summary>
     * カウントアニメーション終了
     * </summary>
     */
    private void OnCountAnimationFinish()
    {
		isCounting = false;
        switch (currentState)
        {
            case STATE.STATE_COUNT_TURN:
                currentState = STATE.STATE_MOVE_ANSWERTIME_POINT;
                // The answer-time root slides to -50 on type 1 and to AVGANSWERROOT_POS_X
                // otherwise.
                MoveAnimation(m_AvgAnswerRoot, IsTimeAttackEvent() ? -50 : AVGANSWERROOT_POS_X, "OnMoveAnimationFinish");
                break;

            case STATE.STATE_COUNT_ANSWERTIME_POINT:
                currentState = STATE.STATE_DISPLAY_TOTAL_RANK;

				// Type 1 shows the clock total; other types show the digit sprites.
				if (IsTimeAttackEvent())
				{
					m_TotalPointArea.SetActive(false);
					m_totalTimeScore.SetActive(true);
				}
				else
				{
					m_TotalPointArea.SetActive(true);
					m_totalTimeScore.SetActive(false);
				}

                // The clear grade drops from 3x to 0.9x with two spins over 0.7 s, and then
                // onFinishedScaleTo starts the total count.
                m_BattleRank.gameObject.transform.localScale = new Vector3(3f, 3f, 1f);
                m_BattleRank.gameObject.SetActive(true);

                iTween.ScaleTo(m_BattleRank.gameObject, iTween.Hash("scale", new Vector3(0.9f, 0.9f, 1f),
                                                               "easetype", iTween.EaseType.easeInQuint, "time", 0.7f));
                iTween.RotateAdd(m_BattleRank.gameObject, iTween.Hash("z", 720.0f, "time", 0.7f,
                                                                 "easetype", iTween.EaseType.easeOutQuint,
                                                                 "oncomplete", "onFinishedScaleTo", "oncompletetarget", gameObject));
                break;

            case STATE.STATE_COUNT_TOTAL_POINT:
                // The rank count starts from the pre-battle points, so the gauge continues from
                // where SetupInfo drew it.
                if (m_currentCountValue == 0)
                {
                    m_currentCountValue = (int)m_preBattlePoint;
                }

				// Type 1 ends with the reward cards; other types go on to count points through the
				// rank and class thresholds.
				if (IsTimeAttackEvent())
				{
					currentState = STATE.STATE_SHOW_REWARD_CARD;
					StartShowRewordCard();
				} else 
				{
	                currentState = STATE.STATE_COUNT_RANK_POINT;
	                setNextCountValue();
				}
                break;

            case STATE.STATE_COUNT_RANK_POINT:
                // How the segment ended decides what follows: reaching totalPoint shows the result
                // message, a rank threshold shows the item cut-in, and a class threshold shows the
                // class-up dialog.
                switch (currentCountState)
                {
                    case COUNT_STATE.COUNT_STATE_NORMAL:
                        checkDialog();
                        break;
                    case COUNT_STATE.COUNT_STATE_RANK_UP:
						ShowGetItemCutIn();
                        break;
                    case COUNT_STATE.COUNT_STATE_CLASS_UP:
						ShowClassUpDialog();
                        break;
                }
                break;
            case STATE.STATE_SHOW_REWARD_CARD:
		
		StartShowRewordCard();
                break;
        }
    }

	/// <summary>
	/// Cut-ins are shown in rankDataList order, one per rank threshold crossed; any earlier banner
	/// is cleared first.
	/// </summary>
	private void ShowGetItemCutIn()
	{
		if (m_itemGetBanner != null)
		{
			m_itemGetBanner.GetComponent<ScoreEventResultItemGet>().Destroy();
			Destroy(m_itemGetBanner);
			m_itemGetBanner = null;
		}

		m_itemGetBanner = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ScoreEventResultItemGet"));
		m_itemGetBanner.transform.parent = transform;
		m_itemGetBanner.transform.localPosition = new Vector3(0, 0, -900);
		m_itemGetBanner.GetComponent<ScoreEventResultItemGet>().Initialize(m_actScoreQuestData.rankDataList[m_showItemCount], m_actScoreQuestData.itemBgBannerTexture);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
		m_showItemCount++;
		// Started by name, so that onSkipPressed can end it with StopCoroutine("NextGaugeUp").
		StartCoroutine("NextGaugeUp");
	}

	IEnumerator NextGaugeUp()
	{
		m_nextGaugeUpIsRunning = true;
		// The cut-in stays up for 1.8 s before the count continues.
		yield return new WaitForSeconds(1.8f);
		onFinishedCutIn();
	}

	private void ShowClassUpDialog()
	{
		// Skip and setNextCountValue stay blocked until the dialog closes.
		m_allowSkip = false;
		// Reads entry m_showClassUpDialogCount, so the dialogs appear in classDataList order.
		string[] pathArray = new string[]{ m_actScoreQuestData.classDataList[m_showClassUpDialogCount].nextRankIcon };

		NetworkRequestManager.GetInstance().requestImagesByPath(pathArray,
		delegate (int result, Texture2D[] texList) {
        		if (result < 0)
        		{
        		    return;
        		}
		
		        if (texList.Length > 0)
		        {
				m_nextRankIcon = texList[0];
				m_actScoreQuestData.rankIconTextureList.Add(texList[0]);

		        	string message = m_actScoreQuestData.classDataList[m_showClassUpDialogCount].message;
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, message);
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					// On close: for the last class entry with no nextPoint, the label becomes MAX;
					// otherwise the gauge empties for the next class segment. The effect is then
					// removed and the count resumes.
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int dialogResult) =>
					{
						m_allowSkip = true;
						if (m_actScoreQuestData.nextPoint == 0 && m_actScoreQuestData.classDataList.Count == m_showClassUpDialogCount + 1)
						{
							SetMaxInfo();
						}
						else
						{
							m_RankGauge.width = 0;
						}

						if (m_rewardGetGaugeEffect != null)
						{
							Destroy(m_rewardGetGaugeEffect);
							m_rewardGetGaugeEffect = null;
						}

						m_showClassUpDialogCount ++;
						setNextCountValue();
					});
				// The new gauge baseline is the class threshold just reached, so RefreshTotalPoint
				// measures the next segment from here. Until the dialog closes, the gauge shows
				// full and the remaining count reads 0.
				m_preCountClassPoint = m_currentCountValue;
				m_RankGauge.width = m_DefaultRankGaugewidth;
				m_NextPoint.text = "0";
				m_rewardGetGaugeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico"));
				m_rewardGetGaugeEffect.transform.localScale = new Vector3(2,2,1);
				m_rewardGetGaugeEffect.transform.parent = m_CharaIconRenderer.transform.parent;
				m_rewardGetGaugeEffect.transform.localPosition = m_CharaIconRenderer.transform.localPosition;
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
				// The icon squashes to zero height; OnIconSmall then swaps in the new rank icon
				// and stretches it back.
				iTween.ScaleTo(m_CharaIconRenderer.gameObject, iTween.Hash("y", 0f, "time", 0.3f,
                                                                  "oncomplete", "OnIconSmall", "oncompletetarget", gameObject));
			}
		}
		, 0, false);

	}

	private void OnIconSmall()
	{
		// The texture is the one fetched in ShowClassUpDialog, and the final y scale is 1.3.
		m_CharaIconRenderer.material.mainTexture = m_nextRankIcon;
		m_CharaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
		iTween.ScaleTo(m_CharaIconRenderer.gameObject, iTween.Hash("y", 1.3f, "time", 0.3f));
	}

    /** <summary>
     * ダイアログチェック
     * </summary>
     */
    private void checkDialog()
    {
        // ダイアログを表示するか検査
        if (string.IsNullOrEmpty(m_actScoreQuestData.resultMessage) == false)
        {
            // Exit unlocks only after the message dialog has closed.
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, m_actScoreQuestData.resultMessage);
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
            {
                isAllowExit = true;
            });
        }
        else
        {
            isAllowExit = true;
        }
    }

    /** <summary>
     * OKボタンコールバック
     * </summary>
     */
    private void OnOKPressed(EX2D_Button button)
    {
        // OK and Retry do nothing until checkDialog has allowed exit.
        if (isAllowExit == false)
        {
            return;
        }
        if (m_Manager != null)
        {
            m_Manager.shownScoreDialog();
        }
    }

    void OnDestroy()
    {
        // Disposes every non-null holder from the opening bundle.
        if (m_OpeningEffectDict != null)
        {
            foreach (ResourceHolder resource in m_OpeningEffectDict.Values)
            {
                if (resource != null)
                {
                    resource.Dispose();
                }
            }
            m_OpeningEffectDict.Clear();
            m_OpeningEffectDict = null;
        }
    }

    /** <summary>
     * スキップ
     * </summary>
     */
    private void onSkipPressed(EX2D_Button button)
    {
		// Each case sets the step's tweens to their end values and calls the continuation iTween
		// would have called, so the next step starts as usual.
		if(m_allowSkip == false)
		{
			return;
		}
        // アニメーションをスキップ
        switch (currentState)
        {
            case STATE.STATE_MOVE_TURN:  // ターン数移動アニメーション中
                // The slide and the grade spin may both be running, so both are stopped and set to
                // their final values.
                iTween.Stop(m_TurnRoot);
                Vector3 pos = m_TurnRoot.transform.localPosition;
                m_TurnRoot.transform.localPosition = new Vector3(0, pos.y, pos.z);
                iTween.Stop(m_TurnRank.gameObject);
                m_TurnRank.transform.localScale = new Vector3(0.4f, 0.4f, 1);
                m_TurnRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
                FinishedRankScaleAnimation();
                break;

            case STATE.STATE_COUNT_TURN: // ターン数カウントアニメーション中

                iTween.Stop(m_TurnArea);
                m_TurnArea.transform.localPosition = Vector3.zero;
                // Stops the count tween, which runs on this GameObject.
                iTween.Stop(gameObject);

                int turnPt = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
		if(IsTimeAttackEvent())
		{
			turnPt = (int)m_actScoreQuestData.clearTurnAddTime;
		}
                m_TurnPoint.text = turnPt.ToString();
                m_TurnPoint.Commit();

                OnCountAnimationFinish();
                break;

            case STATE.STATE_MOVE_ANSWERTIME_POINT: // 平均回答時間移動アニメーション中
                iTween.Stop(m_AvgAnswerRoot);
                pos = m_AvgAnswerRoot.transform.localPosition;
                m_AvgAnswerRoot.transform.localPosition = new Vector3(AVGANSWERROOT_POS_X, pos.y, pos.z);
                iTween.Stop(m_AvgAnswerRank.gameObject);
                m_AvgAnswerRank.transform.localScale = new Vector3(0.4f, 0.4f, 1);
                m_AvgAnswerRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
                FinishedRankScaleAnimation();
                break;

            case STATE.STATE_COUNT_ANSWERTIME_POINT:// 平均回答時間カウントアニメーション中
                iTween.Stop(m_AvgAnswerArea);
                m_AvgAnswerArea.transform.localPosition = Vector3.zero;
                iTween.Stop(gameObject);

                int avgPt = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimePoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                m_AvgAnswerPoint.text = avgPt.ToString();
                m_AvgAnswerPoint.Commit();

                OnCountAnimationFinish();
                break;

            case STATE.STATE_DISPLAY_TOTAL_RANK: // 戦闘勝利ランク表示中
                iTween.Stop(m_BattleRank.gameObject);
                m_BattleRank.transform.localScale = new Vector3(0.9f, 0.9f, 1);
                m_BattleRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
                onFinishedScaleTo();
                break;

            case STATE.STATE_COUNT_TOTAL_POINT: // 戦闘勝利ポイントカウントアニメーション中
                // Writes the final total directly. The digit loop repeats OnCountAnimationUpdate's
                // logic using the capped getPoint.
                iTween.Stop(gameObject);
                if (IsTimeAttackEvent())
                {
                    m_totalTimeScoreFont.text = ConvertTimeScore(m_actScoreQuestData.totalTime);
                    m_totalTimeScoreFont.Commit();
                }

                int battlePt = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_BATTLE_POINT);
                char[] array = battlePt.ToString().ToCharArray();
                Array.Reverse(array);
                string num = new string(array);
                int digitCount = num.Length;
                for (int i = 0; i < m_digit; i++)
                {
                    exSpriteAnimation sprite = totalNumber[i];
                    if (i <= digitCount - 1)
                    {
                        string strNumber = num[i].ToString();
                        if (sprite)
                        {
                            sprite.gameObject.SetActive(true);
                            sprite.SetFrame("GuildEventNumber", System.Int32.Parse(strNumber));
                        }
                    }
                    else
                    {
                        if (sprite)
                        {
                            sprite.gameObject.SetActive(false);
                        }
                    }
                }

               OnCountAnimationFinish();
                break;
	case STATE.STATE_COUNT_RANK_POINT:// ランクアップポイント表示中
		// A running segment count jumps to its end value. Between counts, only a rank cut-in wait
		// can be cut short; during a class-up dialog, skip is already blocked by m_allowSkip.
		if(isCounting == true)
		{
			iTween.Stop(gameObject);
			RefreshTotalPoint(m_targetValue);
	                OnCountAnimationFinish();
		} else if(currentCountState == COUNT_STATE.COUNT_STATE_RANK_UP && m_nextGaugeUpIsRunning == true)
		{
			StopCoroutine("NextGaugeUp");
			onFinishedCutIn();
		}
		break;
	case STATE.STATE_SHOW_REWARD_CARD:
		// Puts every reward card in its final state and runs checkDialog.
		finishShowRewordCard();
		break;
        }
    }

    /** <summary>
     * リトライボタンを押下
     * </summary>
     */
    private void OnRetryButtonPressed(EX2D_Button button)
    {
        if (isAllowExit == false)
        {
            return;
        }
        
        // The retry dialog is parented to this object at z -200 and runs its own request.
        GameObject dlg = (GameObject)Resources.Load("Prefabs/System/RetryDialog");
        GameObject _dialog = (GameObject)Instantiate(dlg);
        RetryDialog retryDialog = _dialog.GetComponent<RetryDialog>();
        _dialog.transform.parent = gameObject.transform;
        _dialog.transform.localPosition = new Vector3(0, 0, -200);
        retryDialog.Request();
    }

	private void onFinishedCutIn()
	{
		// Clears the cut-in banner, then handles a class threshold equal to the rank threshold
		// just passed. With both at 800, setNextCountValue advanced only the rank, so here the
		// count equals the class threshold: the class threshold advances and the class-up dialog
		// follows.
		if (m_itemGetBanner != null)
		{
			m_itemGetBanner.GetComponent<ScoreEventResultItemGet>().Destroy();
			Destroy(m_itemGetBanner);
			m_itemGetBanner = null;
		}

		if (m_classUpPoint != 0 && m_currentCountValue == m_classUpPoint)
		{
			// クラスアップのダイアログ
			if (m_actScoreQuestData.classDataList.Count > classCurrentIdx)
			{
				m_classUpPoint = m_actScoreQuestData.classDataList[classCurrentIdx].nextClassPoint;
				classCurrentIdx++;
			}
			else
			{
				m_classUpPoint = 0;
			}
			ShowClassUpDialog();
		} else {
			//こっちで次セッティング
			setNextCountValue();
		}
		// Cleared only after the next step has started.
		m_nextGaugeUpIsRunning = false;
	}

	private void RefreshTotalPoint(int value)
	{
		// Gauge fill is the share of the current class segment covered: (value - baseline) /
		// (threshold - baseline), where the threshold is the class threshold or else nextPoint.
		// For example, baseline 1000, threshold 2500 and value 1600 give 40%; with baseline 0 this
		// matches SetupInfo's pre-battle fill.
		m_currentCountValue = value;
		m_BattlePoint.text = m_currentCountValue + "";
		if (m_actScoreQuestData.nextPoint != 0)
		{
			int nextPt = 0;
			if (m_classUpPoint != 0)
			{
				nextPt = m_classUpPoint - m_currentCountValue;
				m_RankGauge.width = m_DefaultRankGaugewidth * ((value - m_preCountClassPoint) / ((float)m_classUpPoint - (float)m_preCountClassPoint));
			} else {
				nextPt = m_actScoreQuestData.nextPoint - m_currentCountValue;
				m_RankGauge.width = m_DefaultRankGaugewidth * ((value - m_preCountClassPoint) / ((float)m_actScoreQuestData.nextPoint - (float)m_preCountClassPoint));
			}
			m_NextPoint.text = nextPt.ToString();
		} else if (m_actScoreQuestData.nextPoint == 0 && m_classUpPoint != 0)
		{
			// With no nextPoint, only a pending class threshold drives the gauge; with neither,
			// the gauge and the label stay as they are.
			m_RankGauge.width = m_DefaultRankGaugewidth * ((value - m_preCountClassPoint)/((float)m_classUpPoint - (float)m_preCountClassPoint));
			m_NextPoint.text = (m_classUpPoint - m_currentCountValue).ToString();
		}
	}

	private void StartShowRewordCard()
	{
		// Cards start their animation 0.2 s apart, so the fourth starts after 0.6 s. checkDialog
		// runs at once and does not wait for them.
		for (int cnt = 0; cnt < m_rewardCardArray.Length; ++cnt)
		{
			m_rewardCardArray[cnt].SetAnim(cnt * 0.2f);
		}
		checkDialog();
	}

	private void finishShowRewordCard()
	{
		for (int cnt = 0; cnt < m_rewardCardArray.Length; ++cnt)
		{
			m_rewardCardArray[cnt].SetFix();
		}
		checkDialog();
	}

	private void SetMaxInfo()
	{
		// Hides the remaining-points number and changes the label to MAX.
		m_NextPoint.gameObject.SetActive(false);
		m_PtLabel.text = "MAX";
		m_NextPoint.Commit();
	}

	private int GetDisplayLimiteValue(int value, VALUE_TYPE type)
	{
		// Values above the cap are clamped; smaller or negative values pass through. Every
		// VALUE_TYPE has a case, so the default 0 is reached only by a value outside the enum.
		switch (type)
		{
			case VALUE_TYPE.VALUE_TYPE_TURN_COUNT:
				if (value > DISPLAYCOUNT)
				{
					return DISPLAYCOUNT;
				}
				return value;
			case VALUE_TYPE.VALUE_TYPE_TURN_POINT:
				if (value > DISPLAYPOINT)
				{
					return DISPLAYPOINT;
				}
				return value;
			case VALUE_TYPE.VALUE_TYPE_AVG_POINT:
				if (value > DISPLAYPOINT)
				{
					return DISPLAYPOINT;
				}
				return value;
			case VALUE_TYPE.VALUE_TYPE_BATTLE_POINT:
				if (value > DISPLAYPOINT)
				{
					return DISPLAYPOINT;
				}
				return value;
			default:
				return 0;
		}
	}

	private bool IsTimeAttackEvent()
	{
		// Same test as case 1 in SetupInfo.
		return m_actScoreQuestData.resultEventType == 1;
	}

	/// <summary>
	/// Selects which display cap GetDisplayLimiteValue applies.
	/// </summary>
	private enum VALUE_TYPE
	{
		VALUE_TYPE_TURN_COUNT,
		VALUE_TYPE_TURN_POINT,
		VALUE_TYPE_AVG_POINT,
		VALUE_TYPE_BATTLE_POINT
	}
}
