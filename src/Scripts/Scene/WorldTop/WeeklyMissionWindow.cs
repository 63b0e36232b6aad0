/*
 * Builds and runs a weekly mission panel. It holds a fixed 3-by-4 grid of mission icons and a row
 * of five badges, each badge counted from a received mission that carries a gacha mark. A gacha
 * button changes its look and tappability with the badge count and the gacha's finished flag, and
 * a detail area shows the selected mission. Initialize reads weekly data from the
 * WeeklyMissionController on the parent object, creates the icons once, counts badges, paints the
 * icons and picks the first selection. When the selected icon's reward was just received, chained
 * effect callbacks fly a badge effect into its slot before the badge row and gacha button are
 * refreshed. The detail area's destination button changes scene through GameManager, and first
 * fetches the area list over the network when a sub-scene id is given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///////////////////////////////////////////////////////////

public class WeeklyMissionWindow : AbstractRewardWindow
{
	// スプライト名.
	public	const string	WIZ_ICON_FRAME			= "wiz_icon_off";					// 魔女バッジアイコン(枠).
	public	const string	WIZ_ICON_GET			= "wiz_icon_on";					// 魔女バッジアイコン(獲得).
	public	const string	GACHA_BUTTTON_ON		= "btn_gacha_on";					// ガチャボタン(灰)
	public	const string	GACHA_BUTTTON_OFF		= "btn_gacha_off";					// ガチャボタン(青).
	public	const string	GACHA_HEAD_IMAGE_COMP	= "clear_obi";						// 見出し画像(魔女スタンプ5個貯%& ガチャボタン押した後).

	/// <summary>
	/// Twelve icons fill the grid exactly: MISSION_COLUMN_NUM times MISSION_ROW_NUM, 3 x 4.
	/// </summary>
	public const int	LIST_NUM				= 12;								// ミッションアイコンの総数.
	private const int	WIZ_BADGE_NUM			= 5;								// 魔女バッジの総数.
	/// <summary>
	/// Local-space spacing used by GetCreateIconPosX and GetCreateIconPosY for both the icons and
	/// the selector.
	/// </summary>
	private const int	LIST_SPACE_WIDTH		= 115;								// 各アイコン間の横のスペース.
	private const int	LIST_SPACE_HEIGHT		= 58;								// 各アイコン間の縦のスペース.
	private const int	MISSION_COLUMN_NUM		= 3;								// ミッション枠の列の数(横に並ぶアイコン数).
	private const int	MISSION_ROW_NUM			= 4;								// ミッション枠の行の数(縦に並ぶアイコン数).
	
	// ウィンドウの色んなUIパーツ.
	[SerializeField] private exSpriteFont		m_periodStartDateFont;				// 開催期間の開始日.
	[SerializeField] private exSpriteFont		m_periodEndDateFont;				// 開催期間の終了日.
	[SerializeField] private exSpriteFont		m_periodEndTimeFont;				// 開催期間の終了時間.
	[SerializeField] private SysFontText 		m_headMessage;						// ガチャボタンが無い時表示される文言.
	[SerializeField] private exSprite			m_headTextSprite;					// 見出し画像.
	[SerializeField] private GameObject			m_gachaBG;							// ガチャボタンの背景.
	[SerializeField] private EX2D_Button		m_gachaButton;						// ガチャボタン.
	[SerializeField] private EX2D_Button		m_ruleButton;						// ミッションルールページへ飛ぶボタン.
	[SerializeField] private exSprite[]			m_wizBadgeList;						// 魔女バッジ(5個).
	[SerializeField] private GameObject			m_missionIconListRoot;				// ミッションアイコンを表示させるルート.
	[SerializeField] private GameObject			m_missionInfo;						// ミッションの詳細情報(アイコン、報酬、移動先ボタン など).
	[SerializeField] private GameObject			m_missionSelectIcon;				// 選択されたアイコンの後ろに描画する選択アイコン.
	[SerializeField] private SysFontText		m_completeText;						// ミッション達成報酬を全て受け取った場合に表示される文言.
	[SerializeField] private SysFontText		m_completeSubText;					// 上記の文言の補足文言.
	[SerializeField] private GameObject			m_missionPanel;						// ミッションパネル.
	[SerializeField] private exSpriteFont		m_canNotPlayText;					// 受注できなかったミッションに表示される文言.
	
	/// <summary>
	/// Relative path that is appended to AbstractNetworkAction.HOST when opened; while it stays
	/// empty, SetRuleButton disables the rule button.
	/// </summary>
	private string								m_rulePageUrl			= string.Empty;		// ミッションルールページのURL.
	private string								m_rulePageTitle			= string.Empty;		// ミッションルールページのタイトル.
	/// <summary>
	/// -1 means no selection. It is set by SetInitializeMissionInfo and by icon taps, read by
	/// SetMissionIconImage to find the icon whose reward was just received, and reset to -1 by
	/// PlayGotRewardEffect.
	/// </summary>
	private int									m_selectIconNum			= -1;				// 選択されたアイコンの番号.
	/// <summary>
	/// Target scene kept across the area-list request so DelegateAreaDataList knows which list to
	/// search and which scene to enter.
	/// </summary>
	private GameManager.SceneState				m_SceneState			= GameManager.SceneState.WORLD;
	
	// 色々一時的にセットして後々削除する変数.
	private List<WeeklyMissionIcon> 						m_missionIconList		= new List<WeeklyMissionIcon>();
	/// <summary>
	/// Missions from Initialize as RewardData, indexed by icon number in SetMissionInfoData.
	/// </summary>
	private List<AbstractRewardWindow.RewardData>			m_missionList			= new List<AbstractRewardWindow.RewardData>();
	/// <summary>
	/// Set by InstantiateEffect to the instance created while m_getWizBadge is raised, and moved to
	/// a badge slot by WizBadgeMovingAnim.
	/// </summary>
	private GameObject										m_wizBadgeEffectObj		= null;					// 魔女バッジ移動時に使用する変数.
	/// <summary>
	/// Holds SetWizBadgeProgress. It runs either right after the icons are painted or at the end of
	/// the badge move animation.
	/// </summary>
	private System.Action									wizBadgeAnimDelegate	= null;					// 魔女バッジのアニメーションが終了時に呼び出すデリゲート.
	/// <summary>
	/// Also gives the 1-based slot the moving badge effect lands in.
	/// </summary>
	private int												m_badgeGetNum			= 0;					// 魔女バッジの獲得数.
	private bool											m_getWizBadge			= false;				// 魔女バッジを獲得したかどうか.
	/// <summary>
	/// Keeps the gacha loop effect to one instance per window.
	/// </summary>
	private bool											m_isAlreadyInstanceGachaEffect	= false;				// ガチャボタン集んループエフェクトを起動したかどうか.
	/// <summary>
	/// Sub-scene id for the area lookup; the second id defaults to 1 when zero.
	/// </summary>
	private int												m_jumpSubSceneType		= 0;					// 遷移する階層.
	private int												m_jumpSubSceneType2		= 0;					// 同上(2ワールド目)
	private WeeklyMissionController							m_weeklyMissionCtrl		= null;					// ミッションコントローラー.

	// MissionManagerから渡されるデリゲート.
	private MissionManager.OnLegendModeTapDelegate			m_onTapLegendButtonDelegate	= null;
	
	// ミッションデータを報酬データへ変換する.
	private static System.Converter<TravelJournalMissionBase.JournalMissionData, AbstractRewardWindow.RewardData> s_toRewardData = (TravelJournalMissionBase.JournalMissionData inData) => {
		// Relies on JournalMissionData being assignable or implicitly convertible to RewardData.
		// ConvertAll applies it in order, so list indexes stay aligned with icon indexes.
		return inData;
	};
	
	//********************
	// public
	//********************
	/// <summary>
	/// レジェンドボタンのデリゲート登録
	/// </summary>
	public void SetTapLegendButtonAct(MissionManager.OnLegendModeTapDelegate act)
	{
		m_onTapLegendButtonDelegate	= act;
	}
	
	/// <summary>
	/// Initialize this window.
	/// </summary>
	public void Initialize(List<TravelJournalMissionBase.JournalMissionData> missionData)
	{
		// Expects the parent object to carry a WeeklyMissionController; when it is missing, weekly
		// data stays a fresh empty instance.
		m_weeklyMissionCtrl	= transform.parent.gameObject.GetComponent<WeeklyMissionController>();
		MissionManager instance = EL_Singleton<MissionManager>.GetInstance();
		SetTapLegendButtonAct(instance.GetOnTapLegendButtonAct());
		// Replaces the mission list on every call.
		m_missionList = missionData.ConvertAll(s_toRewardData);
		TravelJournalWeeklyData weeklyData	= new TravelJournalWeeklyData();
		if(m_weeklyMissionCtrl != null){
			weeklyData	= m_weeklyMissionCtrl.GetTravelJournalWeeklyData();

			// 週間ミッションの更新を行った時に一度だけ表示するエフェクト.
			bool isReceiveData	= m_weeklyMissionCtrl.GetIsPlayRenewalAnim ();
			// The flag is cleared before the effect spawns, so the renewal effect plays once even
			// if Initialize runs again.
			if (isReceiveData) {
				m_weeklyMissionCtrl.SetIsPlayRenewalAnim (false);
				InstantiateEffect("UIP_TJ_WeeklyPanel", m_missionPanel);
			}
		}

		SetMissionPeriodText(weeklyData);
		SetRuleButton(weeklyData);

		// Icons are created only on the first call. Later calls reuse them, so repeated
		// initialization does not stack duplicates.
		if (m_missionIconList == null || m_missionIconList.Count <= 0) {
			CreateMissionListIcon();
		}

		List<TravelJournalMissionData>	weeklyMissionDataList	= new List<TravelJournalMissionData> ();
		// The head message and mission list are read only when the controller returned weekly
		// data.
		if (weeklyData != null) {
			// ミッションエリアの見出し部分.
			m_headMessage.Text	= weeklyData.headMessage;
			weeklyMissionDataList	= weeklyData.GetWeeklyMissionData ();
		}

		// Order matters. Badges must be counted before SetMissionIconImage, whose callback and the
		// gacha button read m_badgeGetNum. The selection left from a previous pass decides which
		// icon plays the received effect before SetInitializeMissionInfo picks a new one.
		CalcWizGachaBadge(weeklyMissionDataList);
		SetMissionIconImage(weeklyMissionDataList, SetWizBadgeProgress);
		SetInitializeMissionInfo(weeklyMissionDataList);
	}

	/// <summary>
	/// ミッションの開催期間を表すテキストをセット.
	/// </summary>
	private void SetMissionPeriodText (TravelJournalWeeklyData weeklyData)
	{
		// A null argument leaves the previous period texts in place.
		if (weeklyData == null) {
			return;
		}
		m_periodStartDateFont.text = weeklyData.periodStartDate;
		m_periodEndDateFont.text = weeklyData.periodEndDate;
		m_periodEndTimeFont.text = weeklyData.periodEndTime;
	}

	/// <summary>
	/// ミッションルールボタンをセット.
	/// </summary>
	private void SetRuleButton (TravelJournalWeeklyData weeklyData)
	{
		if (weeklyData != null) {
			m_rulePageUrl = weeklyData.ruleUrl;
			m_rulePageTitle = weeklyData.ruleTitle;
		}
		// A URL kept from an earlier call still enables the button when the new weekly data is
		// null.
		m_ruleButton.ButtonEnable = !string.IsNullOrEmpty (m_rulePageUrl);
	}

	/// <summary>
	/// ミッションルールへ飛ぶボタン(? ボタン)が押されたコールバック.
	/// </summary>
	private void OnPressedRurleButton ()
	{
		// The sound is skipped if no SoundManager instance exists.
		SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
		if (soundMgr != null) {
			soundMgr.PlaySE(SoundManager.SE.Decide);
		}
		Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		// Opens HOST plus the relative rule path with the rule title.
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_rulePageUrl, m_rulePageTitle, true);
	}

	/// <summary>
	/// 魔女バッジの個数をデータから求める.
	/// </summary>
	private void CalcWizGachaBadge (List<TravelJournalMissionData> datas)
	{
		// Counts a mission only when it has hasGachaMark == 1 and its reward is received. For
		// example, 7 received missions with 3 of them marked give 3; the count is not capped at
		// five.
		int badgeCount	= 0;
		for (int i = 0; i < datas.Count; i++) {
			TravelJournalMissionData dataObj	= datas[i];
			if (dataObj.hasGachaMark == 1) {
				if (dataObj.IsGotReward()) {
					badgeCount = badgeCount + 1;
				}
			}
		}
		m_badgeGetNum	= badgeCount;
	}

	/// <summary>
	/// 魔女バッジ関連をセットする.
	/// </summary>
	private void SetWizBadgeProgress ()
	{
		// 現在受け取った数のマスまで表示.
		for (int i = 0; i < WIZ_BADGE_NUM; i++) {
			// With m_badgeGetNum 3, slots 0 to 2 get the earned sprite and slots 3 to 4 the frame;
			// any count of five or more fills all five.
			exSprite badgeObj	= m_wizBadgeList[i];
			Utils.ReplaceSpriteByName (badgeObj, (i < m_badgeGetNum) ? WIZ_ICON_GET : WIZ_ICON_FRAME);
		}

		// ガチャボタンボタンをセット.
		TravelJournalWeeklyData weeklyData	= m_weeklyMissionCtrl.GetTravelJournalWeeklyData();
		SetGachaButton(weeklyData);
	}

	/// <summary>
	/// ガチャボタンをセット.
	/// </summary>
	private void SetGachaButton (TravelJournalWeeklyData weeklyData)
	{
		// ガチャボタン非表示.
		m_gachaButton.gameObject.SetActive(false);

		// Without valid gacha data the button stays hidden.
		if (weeklyData == null || weeklyData.gachaData == null || !weeklyData.gachaData.validateData()) {
			return;
		}

		// Finished gacha: the button is shown with its collider disabled, so taps do nothing. The
		// head image changes only if all five badges were collected.
		if (weeklyData.gachaData.isFinished) {
			if (IsGetMaxGachaBadge ()) {
				// 見出し画像を変更.
				Utils.ReplaceSpriteByName (m_headTextSprite, GACHA_HEAD_IMAGE_COMP);
			}

			// ガチャDLボタンを押せなくする.
			m_gachaButton.GetComponent<BoxCollider> ().enabled = false;
			
			// ガチャDLボタン表示.
			m_gachaButton.gameObject.SetActive(true);
			
			return;
		}

		// 開催中の場合.
		exSprite gachaButtonSprite	= m_gachaButton.GetComponent<exSprite>();
		// While the gacha runs, the sprite shows whether all five badges are held. The button is
		// tappable either way, and OnPressedGachaButton chooses the achieved or unachieved dialog.
		Utils.ReplaceSpriteByName(gachaButtonSprite, IsGetMaxGachaBadge() ? GACHA_BUTTTON_ON : GACHA_BUTTTON_OFF);
		
		// ガチャDLボタンを押せるようにする.
		m_gachaButton.GetComponent<BoxCollider>().enabled = true;
		
		// ガチャDLボタン表示.
		m_gachaButton.gameObject.SetActive(true);

		// The loop effect starts once, the first time five badges are seen while the gacha runs.
		if (IsGetMaxGachaBadge() && !m_isAlreadyInstanceGachaEffect && !weeklyData.gachaData.isFinished) {
			// 既にエフェクトを起動したかのフラグをオン.
			m_isAlreadyInstanceGachaEffect = true;
			// ボタンが集ってループするエフェクトを起動.
			InstantiateEffect("UIP_TJ_GachaButtonLoop", m_gachaButton.gameObject);
		}
	}

	/// <summary>
	/// Instantiates LIST_NUM icon prefabs under the list root in row-major order. Each is wired to
	/// OnPressedMissionIconCallback with its own index, so a tap reports its grid slot.
	/// </summary>
	private void CreateMissionListIcon()
	{
		for (int idx = 0; idx < LIST_NUM; idx++) {

			// アイコンを作成.
			GameObject missionIcon;
			missionIcon								= (GameObject)Instantiate(Resources.Load("Prefabs/Mission/WeeklyMissionIcon"));
			// 配置する座標を設定.
			int		iconPosX						= GetCreateIconPosX(idx);
			int		iconPosY						= GetCreateIconPosY(idx);
			missionIcon.transform.parent			= m_missionIconListRoot.transform;
			// Y is negated so rows grow downward; z -1 places the icons at a different depth from
			// the selector at -13.
			missionIcon.transform.localPosition		= new Vector3(iconPosX, iconPosY * -1, -1);
			missionIcon.transform.localScale		= Vector3.one;

			// アイコンのコンポーネントを取得.
			WeeklyMissionIcon	missionIconObj		= missionIcon.GetComponent<WeeklyMissionIcon>();
			// アイコンをタップした時に実行されるメソッドを設定.
			missionIconObj.SetPressedAction (OnPressedMissionIconCallback, idx);

			// The list position equals the icon index used everywhere else.
			m_missionIconList.Add(missionIconObj);
		}
	}
	
	// 各アイコンのX座標を求める.
	private int GetCreateIconPosX(int listNum)
	{
		int		posX			= -1;
		// The column is the index modulo 3. For example, index 5 gives column 2 and x = 2 * 115 =
		// 230, and indexes 0, 3, 6 and 9 give x 0.
		int		contributeNum	= listNum % MISSION_COLUMN_NUM;
		
		posX			= LIST_SPACE_WIDTH * contributeNum;
		return posX;
	}

	// 各アイコンのY座標を求める.
	private int GetCreateIconPosY(int listNum)
	{
		int		createPosY		= 0;
		// Works with the 1-based position p, which falls in row i when 3i < p <= 3(i+1). Index 7
		// gives p 8, and 6 < 8 <= 9 means i 2 and y 116. Positions 1 to 3 match no row and keep y
		// 0, as do indexes past 11.
		listNum					= listNum + 1;
		for (int i = 1; i < MISSION_ROW_NUM; i++) { 
			// Y上限 = 横の総行数 * 次の段へいく数.
			if (listNum > MISSION_COLUMN_NUM * (i + 0) && listNum <= MISSION_COLUMN_NUM * (i + 1)) {
				createPosY	= LIST_SPACE_HEIGHT * i;
				break;
			}
		}
		return createPosY;
	}
	
	private void SetMissionIconImage (List<TravelJournalMissionData> missionDataList, System.Action onEnd)
	{
		// Stored before the loop because the received-effect chain may call it later from
		// WizBadgeMovingAnimComplete.
		wizBadgeAnimDelegate							= onEnd;
		Texture2D[]								imageArray		= EL_Singleton<MissionManager>.GetInstance().GetTopRewardTexList();
		// Texture names are built once so each icon can look up its image by file name.
		string[]								imageNameArray	= GetRewardTextureStringArray(imageArray);
		
		bool	isExistGetMission				= false;
		for (int i = 0; i < LIST_NUM; i++) {
			WeeklyMissionIcon	missionIcon		= m_missionIconList[i];
			// Every icon is reset first: background shown, icon root hidden. A null entry keeps
			// this reset look.
			missionIcon.iconBgImage.gameObject.SetActive(true);
			missionIcon.iconRoot.SetActive(false);
			
			TravelJournalMissionData	missionData	= missionDataList[i];
			if (missionData == null) {
				continue;
			}

			// Icons with no image name or with a received reward lose their texture. Received ones
			// get a background chosen by the gacha mark, and the one matching m_selectIconNum also
			// plays the received effect.
			if (string.IsNullOrEmpty (missionData.weeklyIconImage) || missionData.IsGotReward()) {
				missionIcon.missionIconImage.material.mainTexture	= null;
				// 報酬受け取り済みの場合.
				if (missionData.IsGotReward()) {
					bool	gachaMark							= (missionData.hasGachaMark == 1);
					
					if (m_selectIconNum == i) {
						// Marks that an effect chain was started, so the delegate is not run at
						// the end of this method.
						isExistGetMission						=true;
						PlayGotRewardEffect (gachaMark, missionIcon);
					}
					
					missionIcon.SetIconBgImage(gachaMark);
				}
				continue;
			}

			int		imageNum			= -1;
			if (imageNameArray != null && imageNameArray.Length >= 0) {
				// Looks up "<weeklyIconImage>.png" among the texture names; if the name is not
				// found, the texture is cleared and the icon is skipped.
				string		imageFileName	= missionData.weeklyIconImage + ".png";
				imageNum					= System.Array.IndexOf(imageNameArray, imageFileName);
				
				if (imageNum < 0) {
					missionIcon.missionIconImage.material.mainTexture = null;
					continue;
				}
			}

			// ミッション達成済みかどうか.
			bool	missionAchieved			= missionData.IsMissionAchieved();

			// The achieved flag lets the icon show achieved-but-unreceived missions differently.
			missionIcon.SetMissionIconImage(imageArray[imageNum], missionAchieved);
		}
		
		// The delegate runs here only when no received effect was started for the selected icon.
		if (!isExistGetMission && wizBadgeAnimDelegate != null) {
			wizBadgeAnimDelegate();
		}
	}

	/// <summary>
	/// 報酬を受け取った時のエフェクトを表示.
	/// </summary>
	private void PlayGotRewardEffect (bool hasGachaMark, WeeklyMissionIcon missionIcon)
	{
		// The Clear effect starts first; after 0.2 s its callback adds the Lose effect for
		// missions without a gacha mark.
		InstantiateEffect("UIP_TJ_Clear", missionIcon.gameObject, 0.2f, () => {
			if (!hasGachaMark) {
				// ガチャマークが無い場合はハズレのエフェクトを表示.
				InstantiateEffect("UIP_TJ_Lose", missionIcon.gameObject);
			}
		});
		// 魔女バッジマスにSUCCESSエフェクトを表示.
		if (hasGachaMark) {
			// Win is created before m_getWizBadge is raised, so InstantiateEffect captures the
			// GachaPointGet instance instead. After 0.7 s, WizBadgeMovingAnim flies that instance
			// to the badge slot.
			InstantiateEffect("UIP_TJ_Win", missionIcon.gameObject);
			m_getWizBadge					= true;
			InstantiateEffect("UIP_TJ_GachaPointGet", missionIcon.gameObject, 0.7f, WizBadgeMovingAnim);
		}
		// Clearing the selection keeps the effect to a single play; SetInitializeMissionInfo
		// chooses the next selection.
		m_selectIconNum					= -1;
	}
	
	private void SetInitializeMissionInfo (List<TravelJournalMissionData> missionDataList)
	{
		InitMissionInfoObjSetActiveFalse();

		// 一番上のアイコンが未受取ボタンで達成したか.
		int		upperNotReceivedButtonNum	= -1;
		// ミッションを達成しているかつ未受取ボタンで達成した中で,
		// 一番上にあるアイコンが達成されていない場合は, 達成している一番上のアイコンの番号を保持する.
		int		upperNotAchievedNum			= -1;
		bool	achievedIconExist			= false;
		// Skips received missions, records the first unreceived index, and stops at the first
		// unreceived mission that is achieved. For example, states [received, unachieved,
		// achieved] give 1 and 2, so index 2 is selected; with no achieved mission, index 1 is
		// selected.
		for (int i = 0; i < missionDataList.Count; i++) {
			TravelJournalMissionData	tempData	= missionDataList[i];
			if (tempData.IsGotReward()) {
				continue;
			}
			if (!achievedIconExist)	{
				upperNotReceivedButtonNum	= i;
				achievedIconExist			= true;
			}

			if (tempData.IsMissionAchieved()) {
				upperNotAchievedNum			= i;
				break;
			}
		}

		// ミッションが全て取得済みだった場合
		if (upperNotReceivedButtonNum < 0) {
			// With every reward received, the completion texts replace the detail area and no
			// selector is shown.
			SetMissionCompleteText();
			return;
		}
		m_selectIconNum					= upperNotReceivedButtonNum;
		if (upperNotAchievedNum >= 0) {
			// 一番左上に位置するアイコンが未受取ボタンで且つ, 達成している中で一番上のアイコンは未達成の場合は, 達成してる中で一番上のアイコンを表示.
			m_selectIconNum				= upperNotAchievedNum;
		}
		
		// 現在のアイコンを指す後ろの画像の座標をセット.
		SetSelcetIcon (m_selectIconNum);
		
		// 現在のミッションを表示.
		OnPressedMissionIconCallback (m_selectIconNum);
	}

	// ミッション詳細情報を全てSetActive(false)にする.
	private void InitMissionInfoObjSetActiveFalse ()
	{
		// Hides the selector and completion texts before a selection is chosen.
		if (m_missionSelectIcon != null) {
			m_missionSelectIcon.gameObject.SetActive(false);
		}

		if (m_completeText != null) {
			m_completeText.gameObject.SetActive(false);
		}

		if (m_completeSubText != null) {
			m_completeSubText.gameObject.SetActive(false);
		}
	}

	// ミッションクリアした時の状態を表示する.
	private void SetMissionCompleteText ()
	{
		if (m_completeText != null) {
			m_completeText.gameObject.SetActive(true);
			m_completeText.Text = GameString.GetString("WEEKLY_MISSION_COMPLETE_TEXT");
		}

		if (m_completeSubText != null) {
			m_completeSubText.gameObject.SetActive(true);
			m_completeSubText.Text = GameString.GetString("WEEKLY_MISSION_COMPLETE_SUB_TEXT");
		}

		m_missionInfo.SetActive(false);
	}
	
	// アイコンの選択状態を表す後ろの画像の場所をセットする.
	private void SetSelcetIcon (int idx)
	{
		// Uses the same grid math as the icons, so the selector lands exactly behind the chosen
		// icon.
		if (m_missionSelectIcon == null) {
			return;
		}

		m_missionSelectIcon.gameObject.SetActive(true);

		int		iconPosX					= GetCreateIconPosX(idx);
		int		iconPosY					= GetCreateIconPosY(idx);
		Vector3		pos						= new Vector3(iconPosX, -iconPosY, -13);
		m_missionSelectIcon.transform.localPosition	= pos;
	}
	
	// ボタンを押した時に指定したmissionIconの情報を表示.
	private void OnPressedMissionIconCallback (int selectIconNum)
	{
		// The same detail object is reused. Each tap sets the effect, data and three callbacks
		// again, then moves the selector.
		JournalMissionListItem	missionInfo			= m_missionInfo.GetComponent<JournalMissionListItem>();

		// 報酬受取ボタンの上に乗るループエフェクトを作成.
		CreateRewardGetButtonLoopEffect(missionInfo);

		SetMissionInfoData (missionInfo, selectIconNum);

		// ミッションの報酬カードがタップされた時.
		missionInfo.setPressedAction(OnPressedRewardCard);
		// ミッションの報酬受取ボタンが押された時.
		missionInfo.SetPressedGetButtonAction(m_weeklyMissionCtrl.OnPressedGetButton);
		// 「移動する」ボタンが押された時.
		missionInfo.SetPressedDestinationButtonAction(OnPressedDestinationButton);

		m_selectIconNum								= selectIconNum;
		SetSelcetIcon (selectIconNum);
	}

	/// <summary>
	/// ミッション報酬受取リストの子要素を生成.
	/// </summary>
	protected override GameObject InstantiateRewardListItem ()
	{
		// Supplies no list item to the base class.
		return null;
	}

	// リストエリアの報酬ボタンのグラフィックの上に乗るエフェクトを作成.
	private void CreateRewardGetButtonLoopEffect (JournalMissionListItem missionInfo)
	{
		// Skipped without error when the controller has no journal controller or asset bundle
		// object.
		TravelJournalController	journalCtrl			= m_weeklyMissionCtrl.GetTravelJournalCtrl();
		if (journalCtrl == null) {
			return;
		}
		GameObject				assetbundle			= journalCtrl.GetJournalAssetbundle();
		if (assetbundle == null) {
			return;
		}
		missionInfo.InstantiateWeeklyRewardGetButtonLoopEffect(assetbundle);
	}

	private string GetRewardIconImageName (AbstractRewardWindow.RewardData missionData)
	{
		string imageName		= string.Empty;
		// Card data takes precedence over a plain reward image. With neither, the name is empty
		// and SetMissionInfoData passes a null texture.
		if (missionData.m_cardData != null) {
			imageName			= missionData.m_cardData.smallImg + ".png";
		} else if (missionData.HasImage()) {
			imageName			= missionData.m_rewardImage + ".png";
		}
		return imageName;
	}

	// ミッションの情報をセットする.
	private void SetMissionInfoData (JournalMissionListItem missionInfo, int selectIconNum)
	{
		Texture2D[]		textureArray	= EL_Singleton<MissionManager>.GetInstance().GetTopRewardTexList();
		string[]		imageArray		= GetRewardTextureStringArray(textureArray);

		// selectIconNum indexes m_missionList, which lines up with the icon indexes through
		// ConvertAll.
		AbstractRewardWindow.RewardData	missionData	= m_missionList[selectIconNum];
		string							imageName	= GetRewardIconImageName(missionData);
		if (string.IsNullOrEmpty(imageName)) {
			missionInfo.SetData(missionData, null);
			return;
		}

		int imageNum						= System.Array.IndexOf(imageArray, imageName);
		if (imageNum < 0) {
			missionInfo.SetData(missionData, null);
			return;
		} else {
			missionInfo.SetData(missionData, textureArray[imageNum]);
		}
	}
	
	private string[] GetRewardTextureStringArray (Texture2D[] textureArray)
	{
		// An empty array is returned for null input, so IndexOf simply returns -1.
		string[]		returnString		= new string [0];
		
		if (textureArray != null && textureArray.Length >= 0) {
			returnString			= new string [textureArray.Length];
			for (int i = 0; i < textureArray.Length; i++) {
				// Texture names are compared against strings ending in ".png".
				returnString[i]		= textureArray[i].name;
			}
		}
		return returnString;
	}

	private void WizBadgeMovingAnim ()
	{
		// With no captured effect, nothing moves and the delegate is not called from here.
		if (m_wizBadgeEffectObj == null) {
			return;
		}
		
		// Targets the slot just earned; for example, with 3 badges the effect moves to slot index
		// 2.
		Vector3 endPos = m_wizBadgeList[m_badgeGetNum - 1].transform.position;
		// iTween calls WizBadgeMovingAnimComplete on this object by name after 0.45 s, so renaming
		// that method breaks the chain.
		iTween.MoveTo(m_wizBadgeEffectObj, iTween.Hash(
			"position",			endPos,
			"time",				0.45f,
			"oncomplete",		"WizBadgeMovingAnimComplete",
			"oncompletetarget",	gameObject,
			"easeType",			"easeInCubic"));
	}
	
	private void WizBadgeMovingAnimComplete ()
	{
		// Only exactly five badges trigger the full effect.
		if (m_badgeGetNum == WIZ_BADGE_NUM) {
			// マス目を全て追ったらエフェクトを起動.
			InstantiateEffect("UIP_TJ_GachaPointFull", m_gachaBG);
		}
		
		// Drops the moved effect reference, then lets the delegate refresh the badge row and gacha
		// button.
		m_wizBadgeEffectObj		= null;

		if (wizBadgeAnimDelegate != null) {
			wizBadgeAnimDelegate();
		}
	}
	
	//********************
	// override
	//********************
	/// <summary>
	/// レジェンドタブのボタン押下時
	/// </summary>
	protected override void OnTapLegendButton(bool _isLegend)
	{
		// The MissionManager delegate runs before the base handling.
		if (m_onTapLegendButtonDelegate != null)
		{
			m_onTapLegendButtonDelegate(_isLegend);
		}
		base.OnTapLegendButton(_isLegend);
	}

	// 左下の「ミッションへ遷移」ボタンが押されたに対するコールバック.
	private void OnPressedDestinationButton (int jumpSceneType, int jumpSubSceneType, int jumpSubSceneType2)
	{
		// WORLD is the fallback for any jump type not listed.
		GameManager.SceneState	nextSceneState			= GameManager.SceneState.WORLD;
		MissionManager.JumpSceneType jumpSceneTypeEnum		= (MissionManager.JumpSceneType)jumpSceneType;
		switch (jumpSceneTypeEnum) {
		case MissionManager.JumpSceneType.WORLD:
			nextSceneState			= GameManager.SceneState.WORLD;
			break;
		case MissionManager.JumpSceneType.AREA:
			nextSceneState			= GameManager.SceneState.AREA;
			break;
		case MissionManager.JumpSceneType.EVENT_QUEST_AREA:
			nextSceneState			= GameManager.SceneState.EVENT_QUEST_AREA;
			break;
		case MissionManager.JumpSceneType.EVENT_LIST:
			// The event list has its own routing and ignores the sub-scene ids.
			JumpSceneToEventList();
			return;
		case MissionManager.JumpSceneType.GUILD_MAIN:
			nextSceneState			= GameManager.SceneState.GUILD_MAIN;
			break;
		case MissionManager.JumpSceneType.RAID_BATTLE:
			GameManager.SceneState	currentScene			= EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
			// Already in a raid battle, so the mission screen is only closed.
			if (currentScene == GameManager.SceneState.RAID_BATTLE) {
				// 現在がレイドバトル中の場合は, ミッション画面を閉じるだけ.
				EL_Singleton<MissionManager>.GetInstance().OnFinish();
				return;
			}
			nextSceneState			= GameManager.SceneState.RAID_BATTLE;
			break;
		case MissionManager.JumpSceneType.CARD_MAIN:
			nextSceneState			= GameManager.SceneState.CARD_MAIN;
			break;
		case MissionManager.JumpSceneType.GACHA_MAIN:
			nextSceneState			= GameManager.SceneState.GACHA_MAIN;
			break;
		case MissionManager.JumpSceneType.FRIEND_MAIN:
			nextSceneState			= GameManager.SceneState.FRIEND_MAIN;
			break;
		case MissionManager.JumpSceneType.PRESENT_MAIN:
			nextSceneState			= GameManager.SceneState.PRESENT_MAIN;
			break;
		}

		// A zero sub id changes scene directly; otherwise the area list is fetched to find the
		// area with that id.
		if (jumpSubSceneType == 0) {
			GameManager				gameMgr						= EL_Singleton<GameManager>.GetInstance();
			gameMgr.ChangeScene(nextSceneState);
			return;
		}

		// jumpSubSceneTypeの値はWorldDataかAreaDataのidである.
		m_SceneState = nextSceneState;
		m_jumpSubSceneType		= jumpSubSceneType;
		// A zero second id becomes 1, which is the first argument of the area-list request.
		m_jumpSubSceneType2		= (jumpSubSceneType2 == 0) ? 1 : jumpSubSceneType2;

		// エリア一覧をリクエストする.
		NetworkRequestManager.GetInstance().requestAreaDataList(m_jumpSubSceneType2, AbstractNetworkAction.userId, DelegateAreaDataList, false);
		// User status is requested alongside the area list, without waiting for either.
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData();
	}
	
	// エリア一覧のリクエストが終了した時に呼び出されるデリゲート.
	private void DelegateAreaDataList (int result, NetworkRequestManager.ResponseAreaData data)
	{
		// A negative result or an empty area list opens the network error dialog. Choice 0 goes to
		// FATAL; any other choice retries with the saved id.
		if (result < 0 || data.areaDataList == null || data.areaDataList.Count <= 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NetworkErrCallFunc.AREA_LIST,
				result,
				(int _result) => {
					if (_result == 0) {
						// エラーシーンへ飛ばす.
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					} else {
						// リトライ.
						NetworkRequestManager.GetInstance().requestAreaDataList(m_jumpSubSceneType2, AbstractNetworkAction.userId, DelegateAreaDataList, false);
					}
				});
			return;
		}
		
		GameManager		gameMgr					= EL_Singleton<GameManager>.GetInstance();
		// All lists are stored on GameManager before any scene change.
		gameMgr.SetAreaDataList(data.areaDataList);
		gameMgr.SetEventQuestAreaList(data.eventQuestAreaList);
		gameMgr.SetWorldObjectBannerList(data.worldObjectBannerDataList);
		gameMgr.SetWorldWebViewIconDataList(data.worldWebViewIconDataList);
		gameMgr.SetWorldItemShopDataList(data.worldItemShopDataList);
		
		ArrayList	playAreaList			= null;
		// Only AREA and EVENT_QUEST_AREA pick a list. Any other target leaves it null and goes to
		// WORLD, so a GUILD_MAIN jump with a sub id lands on WORLD.
		if (m_SceneState == GameManager.SceneState.AREA) {
			playAreaList					= data.areaDataList;
		} else if (m_SceneState == GameManager.SceneState.EVENT_QUEST_AREA) {
			playAreaList					= data.eventQuestAreaList;
		}

		if (playAreaList != null && playAreaList.Count > 0) {
			for (int i = 0; i < playAreaList.Count; i++) {
				AreaData	area					= (AreaData)playAreaList[i];
				// On a match, the area is set as the next area and the saved scene is entered.
				if (area.id == m_jumpSubSceneType) {
					EL_Singleton<GameManager>.GetInstance().SetNextAreaData(area);
					EL_Singleton<GameManager>.GetInstance().ChangeScene(m_SceneState);
					break;
				}
			}
		} else {
			// 先がない場合はワールドに移動.
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
		}
	}

	// JumpSceneType = 10 : イベント一覧に移動.
	private void JumpSceneToEventList ()
	{
		GameManager		gameMgr							= EL_Singleton<GameManager>.GetInstance();
		MissionManager		missionMgr						= EL_Singleton<MissionManager>.GetInstance();

		// From WORLD, AREA or EVENT_QUEST_AREA, the jump flag is set on MissionManager and the
		// mission screen closes. From RAID_BATTLE or any other scene, the game moves to WORLD.
		if (gameMgr.GetCurrentScene() == GameManager.SceneState.WORLD) {
			// WORLDの場合(ジャーニートップが表示されているか該当シーンで、ミッションを開いている中で移動先ボタンが押されたら、イベント一覧へ遷移させる.
			missionMgr.SetIsJumpButtonPressed(true);
			missionMgr.OnFinish();
		} else if (gameMgr.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE) {
			// 現在がレイドバトル中の場合, ワールドへ移動する.
			gameMgr.ChangeScene(GameManager.SceneState.WORLD);
		} else if (gameMgr.GetCurrentScene() == GameManager.SceneState.AREA || gameMgr.GetCurrentScene() == GameManager.SceneState.EVENT_QUEST_AREA) {
			missionMgr.SetIsJumpButtonPressed(true);
			missionMgr.OnFinish();
		} else {
			gameMgr.ChangeScene(GameManager.SceneState.WORLD);
		}

		return;
	}
	
	// ガチャボタンが押された時の処理.
	public void OnPressedGachaButton ()
	{
		if (m_weeklyMissionCtrl == null) {
			return;
		}
		
		TravelJournalWeeklyData	weeklyData			= m_weeklyMissionCtrl.GetTravelJournalWeeklyData();
		// Taps do nothing without a controller or valid gacha data.
		if (weeklyData == null || weeklyData.gachaData == null || !weeklyData.gachaData.validateData()) {
			return;
		}
		
		string								dialogTitle			= string.Empty;
		string								dialogMsg			= string.Empty;
		Texture2D				dialogTitleTex		= EL_Singleton<MissionManager>.GetInstance().GetGachaConfirmDialogTitle();
		
		GameObject				gachaConfirmDialogObj	= (GameObject)Instantiate(Resources.Load("Prefabs/Mission/WeeklyMissionGachaConfirmDialog"));
		WeeklyMissionGachaConfirmDialog gachaConfirmDialog	= gachaConfirmDialogObj.GetComponent<WeeklyMissionGachaConfirmDialog>();
		if (gachaConfirmDialog == null) {
			// The dialog object is destroyed if the prefab lacks the dialog component.
			Destroy(gachaConfirmDialogObj);
			return;
		}

		// The OK callback that opens the gacha is attached only when five badges are held and the
		// gacha runs. Otherwise only the unachieved text is shown.
		if (IsGetMaxGachaBadge() && !weeklyData.gachaData.isFinished) {
			// ガチャ獲得デリゲートをガチャボタンに付ける.
			dialogTitle		= GameString.GetString("WEEKLY_GACHA_DIALOG_TITLE");
			dialogMsg		= GameString.GetString("WEEKLY_GACHA_ACHIEVED_BODY");
			gachaConfirmDialog.SetOkBtnCallBack (()=> {
				EL_Singleton<GameManager>.GetInstance().ChangeSceneToGachaFromJournal(weeklyData.gachaData);
			});
		} else {
			// ガチャ獲得未達成のデリゲートをガチャボタンに付ける.
			dialogTitle		= GameString.GetString("WEEKLY_GACHA_DIALOG_TITLE");
			dialogMsg		= GameString.GetString("WEEKLY_GACHA_UNACHIEVED_BODY");
		}

		gachaConfirmDialog.Initialize(dialogTitle, dialogMsg, dialogTitleTex);
	}

	// 多重イベントガチャかどうかを判別.
	public bool CheckMultiEventGacha (int targetId)
	{
		// True for ids 100 to 199 or 1000 to 1999 inclusive: 150 and 1000 are true, while 99 and
		// 200 are false. && binds tighter than ||, so the two ranges are tested separately.
		if ((100 <= targetId) && (targetId <= 199)
		    || (1000 <= targetId) && (targetId <= 1999)) {
			return true;
		}
		
		return false;
	}
	
	public override void bootCardStatusView ()
	{
		MissionManager instance = EL_Singleton<MissionManager>.GetInstance();
		// Mission objects are hidden while the card status view is open and restored when it
		// closes.
		instance.ChangeObjSetActiveForCardStatusView(false);
		base.bootCardStatusView();
	}

	public override void OnCardStatusViewCloseComplete (int result)
	{
		MissionManager instance = EL_Singleton<MissionManager>.GetInstance();
		instance.ChangeObjSetActiveForCardStatusView(true);

		base.OnCardStatusViewCloseComplete(result);
	}

	// エフェクトをインスタンスする.
	private void InstantiateEffect (string effectName, GameObject transObj, float waitTyme = 0, System.Action OnEnd = null)
	{
		// Each missing piece calls OnEnd at once, so callback chains continue without effects.
		if (m_weeklyMissionCtrl == null) {
			if (OnEnd != null) {
				OnEnd();
			}
			return;
		}

		TravelJournalController	travelCtrl	= m_weeklyMissionCtrl.GetTravelJournalCtrl();
		if (travelCtrl == null) {
			if (OnEnd != null) {
				OnEnd();
			}
			return;
		}

		GameObject	assetbundle				= travelCtrl.GetJournalAssetbundle();
		if (assetbundle == null) {
			if (OnEnd != null) {
				OnEnd();
			}
			return;
		}

		// Searches the asset bundle object and its children for the effect by name.
		GameObject	effect					= GameObjectExtension.FindChildWithAll(assetbundle, effectName, true);
		if (effect != null) {
			GameObject	instanceObj			= (GameObject)Instantiate(effect);
			instanceObj.transform.parent	= transObj.transform;
			// z -70 puts the effect in front of the icon it is parented to.
			instanceObj.transform.localPosition	= new Vector3(0f, 0f, -70f);
			instanceObj.transform.localRotation	= Quaternion.identity;
			instanceObj.transform.localScale = Vector3.one;
			instanceObj.SetActive(true);

			VoteResultEffAudioCtrl	audioCtrl	= instanceObj.AddComponent<VoteResultEffAudioCtrl>();
			if (audioCtrl != null) {
				audioCtrl.AdjustVolume();
			}
			
			// Captures the first instance created after PlayGotRewardEffect raises the flag, then
			// lowers the flag.
			if (m_getWizBadge) {
				m_wizBadgeEffectObj				= instanceObj;
				m_getWizBadge					= false;
			}

			// With waitTyme 0 and the effect found, OnEnd is not called. Callers that pass OnEnd
			// here also pass a wait.
			if (waitTyme > 0) {
				// エフェクトの持続時間の間待った後、処理を開始.
				StartCoroutine(WaitEffectTime (waitTyme, OnEnd));
			}
		} else {
			if (OnEnd != null) {
				OnEnd();
			}
		}
	}

	private IEnumerator WaitEffectTime (float waitTime, System.Action OnEnd = null)
	{
		// Runs on this component, so the callback is lost if the object is deactivated or
		// destroyed before the wait ends.
		yield return new WaitForSeconds (waitTime);
		if (OnEnd != null) {
			OnEnd();
		}
	}

	/// <summary>
	/// 実行可能なバージョンが受注期間内のクエストのみの場合に表示.
	/// </summary>
	public void SetCanNotPlayMissionForMinVer ()
	{
		// バージョン更新を促すダイアログを表示.
		Utils.ShowInvalidVersionDialog(GameString.GetString("RECOMMEND_UPDATE_VERSION"), null);

		// MinVersion用文言をセット.
		m_canNotPlayText.text						= GameString.GetString("SKILL_INVALID_VERSION");
		// The text is committed before the font object is shown.
		m_canNotPlayText.Commit();
		m_canNotPlayText.gameObject.SetActive(true);

		// Hides the child named Window, leaving the version message visible.
		GameObject	windowObj						= GameObjectExtension.FindChildWithAll(gameObject, "Window", true);
		if (windowObj != null) {
			windowObj.SetActive(false);
		}
	}

	// 魔女バッジ(5個)が揃っているかどうか.
	private bool IsGetMaxGachaBadge ()
	{
		// Uses >=, so counts above five also count as full.
		return m_badgeGetNum >= WIZ_BADGE_NUM;
	}
}
