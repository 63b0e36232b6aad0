/*
 * Builds and lays out one popup dialog for several content patterns: a plain message, a battle
 * skill description in one or two columns, a daily bonus item, and an enemy detail view.
 * SetDialogInfo(DialogInfo) sets isMultiCol and dispatches to an overload. Each overload picks the
 * header or no-header window, turns on buttons by type code (1 OK, 2 Yes/No, 3 destroys the
 * dialog), fills the text, and spawns prefabs from Resources under window. Layout is made by
 * shifting localPositions and resizing Frame through SetHeight and AddHeight, so the order of
 * calls decides where things land. Button handlers act only in states 3 or 0; state 4 is an
 * expanded all-buffs view that iTween scale callbacks open and close.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//
//	ダイアログクラス
//	プロジェクトによっては大きさ、位置もスクリプトで制御して自動的に画面サイズに合わせても良いかもしれません。
//

public class Dialog : DialogBase {
	/// <summary>
	/// Bit masks tested against the skillState argument of the two-column overload; a set bit shows
	/// that skill's text white with its lit icon.
	/// </summary>
	const int SP_SKILL_STATE_BIT = 0x01;
	const int ADSP_SKILL_STATE_BIT = 0x02;
	const float ENEMY_INFO_OFFSET = 27.5f;
	const float ENEMY_ANALYZE_INFO_OFFSET = 5f;
	/// <summary>
	/// Step added to m_enemyAnalyzeInfoHeight wherever the analyze rows shift other elements, so
	/// the block reserves one extra row of space.
	/// </summary>
	const float ENEMY_ANALYZE_ONE_LINE_HEIGHT = 27f;

	[SerializeField] private GameObject buttonYes;
	[SerializeField] private GameObject buttonNo;
	[SerializeField] private GameObject buttonOK;
	[SerializeField] private GameObject Header_BG;
	[SerializeField] private SysFontText Header;
	[SerializeField] private SysFontText Text;
	[SerializeField] private exSprite m_Icon;

	[SerializeField] private GameObject window_no_header;
	[SerializeField] private exSpriteBorder m_frame_no_header;
	[SerializeField] private GameObject buttonYes_no_header;
	[SerializeField] private GameObject buttonNo_no_header;
	[SerializeField] private GameObject buttonOK_no_header;
	[SerializeField] private SysFontText Text_no_header;

	[SerializeField] private GameObject m_Window_multicol;
	[SerializeField] private exSpriteBorder m_frame_multicol;
	[SerializeField] private GameObject m_ButtonYes_multicol;
	[SerializeField] private GameObject m_ButtonNo_multicol;
	[SerializeField] private GameObject m_ButtonOK_multicol;
	[SerializeField] private SysFontText m_Header_multicol;
	[SerializeField] private SysFontText m_Text_Upper;
	[SerializeField] private SysFontText m_Text_Bottom;
	[SerializeField] private exSprite m_SSIcon;
	[SerializeField] private exSprite m_AdSSIcon;

	[SerializeField] private exSprite m_dailyItemIcon;
	[SerializeField] private exSpriteFont m_dailyItemText;

	[SerializeField] private SysFontText[] m_ConditionTextList; //!< 条件付き時のテキスト
	[SerializeField] private SysFontText[] m_ConditionTextNoTitleList; //!< 条件付き時のテキスト. タイトルでないケース

	[SerializeField] private EX2D_Button m_escapeButton; //!< 逃走ボタン

	//--------ダイアログ共通ボタン処理--------
	[SerializeField] private EX2D_Button m_closeButton;
	[SerializeField] private EX2D_Button m_closeButton_multicol;
	[SerializeField] private EX2D_Button m_closeButton_no_header;
	[SerializeField] private GameObject m_line;
	/// <summary>
	/// Boss marker spawned by ShowEnemyFeature and placed left of the header text.
	/// </summary>
	GameObject m_Icon_Boss;

	/// <summary>
	/// Set by each single-window overload from whether the header string is non-empty; it picks
	/// between the header and no-header sets of buttons and text.
	/// </summary>
	bool isHeaderEnable = false;
	/// <summary>
	/// Read by ShowDetailStatus and ShowOwnHP to choose the two-column layout; overloads called
	/// directly rather than through SetDialogInfo(DialogInfo) use whatever value it already holds.
	/// </summary>
	bool isMultiCol = false;

	//ダイアログ
	private GameObject m_buffsDetial;

	/// <summary>
	/// Expanded buff panel under window_no_header; it is built on the first expansion and reused on
	/// later ones.
	/// </summary>
	private GameObject m_buffsDetialAll;
	private GameObject m_showOwnHPObject;
	/// <summary>
	/// Copied from the analyze flag by the battle overloads so the expanded view can repeat the HP
	/// panel.
	/// </summary>
	private bool canAnayleOwnHp = false;
	readonly Color DISABLED_TEXT_COLOR = new Color(0.6627451f, 0.59607846f, 0.59607846f, 1f);

	private GameObject m_enemyAnalyzeInfoRoot = null; // 分析対象情報(HP/分析サポート)のゲームオブジェクトのルート要素
	/// <summary>
	/// Holds a y offset, not a count: it starts at 0 and each analyze row subtracts its text height
	/// plus 5, so the next row is placed below the last one.
	/// </summary>
	private float m_enemyAnalyzeInfoHeight = 0f; // 分析対象情報(HP/分析サポート)で使用された行の数

	/// <summary>
	/// Card whose buffs the detail panels show; ShowDetailStatus sets it and OnCompleteColseWindow
	/// reads it again when expanding.
	/// </summary>
	Card m_targetCard;
	/// <summary>
	/// Last gauge made by CreateSkillGauge; in the two-column layout the bottom gauge is created
	/// second and is the one kept, and SetSSSteal moves it.
	/// </summary>
	SpecialSkillGauge m_skillGauge;

	const int BATTLE_TEXT_WIDTH = 350; //!< バトル中のテキストの横幅 (ピクセル単位)

	const int BATTLE_TEXT_FONT_SIZE = 21; //!< バトル中のテキストのフォントサイズ 

	const int BATTLE_TEXT_WIDTH_MULTICOL = 370; //!< バトル中のテキストの横幅 (マルチの場合)(ピクセル単位)

	// マルチカラムの時のみ上にずらすオフセット値
	const float SKILL_TEXT_Y_POSITION_OFFSET = -30f;
	const float MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET = -10f;

	const int SKILL_TEXT_MAX_HEIGHT = 135; // バトルの装備テキストの高さ上限 (マルチカラム)
	const int SKILL_TEXT_MAX_HEIGHT_WITH_SKILL_GAUGE = 115; //!< スキルゲージ付きの場合の上限値

	void Awake()
	{
		Initialize();
	}

	/// <summary>
	/// The base call runs first, then the pattern picks an overload; BATTLE_SKILL and MULTI_COL set
	/// isMultiCol before the call because the layout helpers read it.
	/// </summary>
	public override void SetDialogInfo(DialogInfo dialogInfo)
	{
		base.SetDialogInfo(dialogInfo);

		switch(dialogInfo.Pattern)
		{
			case DialogInfo.DialogPattern.BASIC:
				SetDialogInfo(
					dialogInfo.Type,
					dialogInfo.Header,
					dialogInfo.Text);
				break;

			case DialogInfo.DialogPattern.BATTLE_SKILL:
				isMultiCol = false;
				SetDialogInfo(
					dialogInfo.Type,
					dialogInfo.Header,
					dialogInfo.Text,
					dialogInfo.IsAdSS,
					dialogInfo.SetSKillIcon,
					dialogInfo.card,
					dialogInfo.canAnalyze);
				break;

			case DialogInfo.DialogPattern.MULTI_COL:
				isMultiCol = true;
				SetDialogInfo(
					dialogInfo.Type,
					dialogInfo.Header,
					dialogInfo.Text,
					dialogInfo.TextBottom,
					dialogInfo.SkillState,
					dialogInfo.card,
					dialogInfo.canAnalyze);
				break;

			case DialogInfo.DialogPattern.DAILY_BONUS:
				SetDialogInfo(
					dialogInfo.Type,
					dialogInfo.Header,
					dialogInfo.Text,
					dialogInfo.ItemValue,
					dialogInfo.ItemName);
				break;

			case DialogInfo.DialogPattern.ENEMY_DETIAL:
				SetDialogInfo(
					dialogInfo.Type,
					dialogInfo.Header,
					dialogInfo.Text,
					dialogInfo.enemy,
					dialogInfo.canAnalyze,
					dialogInfo.canAnalyze3);
				break;
		}
	}

	//内容設定
	public void SetDialogInfo(int _type, string _header, string _text)
	{
		// A null or empty header switches every element to its no-header variant.
		isHeaderEnable = (_header != null && _header.Length > 0);
		Text.FontSize = 22;
		Text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
		Text.FontColor = Color.white;

		// All six buttons and both windows are turned off first, so only the ones the type turns
		// back on stay visible.
		buttonOK.SetActive(false);
		buttonOK_no_header.SetActive(false);
		buttonYes.SetActive(false);
		buttonYes_no_header.SetActive(false);
		buttonNo.SetActive(false);
		buttonNo_no_header.SetActive(false);

		window.SetActive(false);
		window_no_header.SetActive(false);
		// window is retargeted before anything is parented to it, so spawned objects go into the
		// window that is in use.
		window = (isHeaderEnable) ? window : window_no_header;

		if(m_Icon != null)
		{
			m_Icon.gameObject.SetActive(false);
		}

		switch(_type)
		{
			case 1: // OKのみ
				buttonOK.SetActive(isHeaderEnable);
				buttonOK_no_header.SetActive(!isHeaderEnable);
				break;
			case 2: // YESとNO
				buttonYes.SetActive(isHeaderEnable);
				buttonYes_no_header.SetActive(!isHeaderEnable);
				buttonNo.SetActive(isHeaderEnable);
				buttonNo_no_header.SetActive(!isHeaderEnable);
				break;
			case 3: // 表示用

				// Type 3 destroys the dialog and returns at once, so none of the text setup below
				// runs.
				UnityEngine.Object.Destroy(this.gameObject);
				return;
			case 7: //リトライ/リタイア用の特殊処理

				// Type 7 builds two buttons from one prefab: a red retire button placed where Yes
				// sits and a blue retry button placed where No sits.
				Object origin = Resources.Load("Prefabs/Quest/QuestRetryButton");

				GameObject outButton = (GameObject)Instantiate(origin);

				outButton.GetComponent<QuestRetryButton>().SetupButtonInfo(QuestRetryButton.BG_TYPE.RED, QuestRetryButton.TEXT_TYPE.RETIRE);

				EX2D_Button outBtn = outButton.GetComponent<EX2D_Button>();
				// The buttons find their handlers by method name on this GameObject, so renaming
				// OnPressRetire or OnPressRetry breaks them without a compile error.
				outBtn.CallBackClass   = base.gameObject;
				outBtn.MethodToInvoke = "OnPressRetire";

				outButton.transform.parent   = window.transform;
				outButton.transform.position = buttonYes.transform.position;

				GameObject retryButton = (GameObject)Instantiate(origin);

				retryButton.GetComponent<QuestRetryButton>().SetupButtonInfo(QuestRetryButton.BG_TYPE.BLUE, QuestRetryButton.TEXT_TYPE.RETRY);

				EX2D_Button retryBtn = retryButton.GetComponent<EX2D_Button>();
				retryBtn.CallBackClass   = base.gameObject;
				retryBtn.MethodToInvoke = "OnPressRetry";

				retryButton.transform.parent   = window.transform;
				retryButton.transform.position = buttonNo.transform.position;
				break;

		}

		Header_BG.gameObject.SetActive(isHeaderEnable);
		Header.gameObject.SetActive(isHeaderEnable);
		Text.gameObject.SetActive(isHeaderEnable);
		Text_no_header.gameObject.SetActive(!isHeaderEnable);

		if(isHeaderEnable){
			Header.Text = _header;
		}

		SysFontText textObj = (isHeaderEnable) ? Text : Text_no_header;
		// A null text is shown as an empty string.
		textObj.Text = (_text != null) ? _text : string.Empty;
	}


	public void SetDialogInfo(int _type, string _header, string _text, Enemy _enemy, bool _canAnalyze, bool _canAnalyze3)
	{
		isHeaderEnable = (_header != null && _header.Length > 0);
		Text.FontSize = 22;
		Text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
		Text.FontColor = Color.white;

		buttonOK.SetActive(false);
		buttonOK_no_header.SetActive(false);
		buttonYes.SetActive(false);
		buttonYes_no_header.SetActive(false);
		buttonNo.SetActive(false);
		buttonNo_no_header.SetActive(false);

		window.SetActive(false);
		window_no_header.SetActive(false);
		window = (isHeaderEnable) ? window : window_no_header;

		var game = GameManager.I;
		// Analyze-level-3 info counts only outside defender battles and single 3D battles; either
		// flag alone makes the analyze block.
		bool isAnalyze1OrAnalyze3 = _canAnalyze
									|| (_canAnalyze3
										&& game.IsDefender() == false
										&& game.IsSingle3dBattle() == false);

		//分析サポートスキルを使用時に、HP情報表示
		if(isAnalyze1OrAnalyze3)
		{
			// A bare root groups the analyze rows so they move as one; it sits at y 79 when the
			// enemy has buffs and at 70 otherwise.
			m_enemyAnalyzeInfoRoot = new GameObject("EnemyAnalyzeInfoRoot");
			Transform trans = m_enemyAnalyzeInfoRoot.transform;
			trans.parent = window.transform;
			trans.localScale = Vector3.one;
			var hasBuff = _enemy.buffs.Count > 0;
			trans.localPosition = new Vector3(0f, (hasBuff)?79.0f:70.0f, -1f);

			m_enemyAnalyzeInfoHeight = 0.0f;
		}

		// HP must be added before the next-action row, since each row is placed at the running
		// offset the previous row left.
		if(_canAnalyze) {
			ShowEnemyHp(_enemy, _enemy.buffs.Count > 0);
		}

		if(_canAnalyze3
			&& game.IsDefender() == false
			&& game.IsSingle3dBattle() == false) {
			ShowEnemyNextAction(_enemy, _enemy.buffs.Count > 0);
		}
		// Called before AdjustEnemyAnalyzeInfo because SetEnemyDetialDialogByNum sets absolute
		// positions and a height, and the adjustment then shifts those values relative to them.
		ShowEnemyDetail(_enemy, isAnalyze1OrAnalyze3);

		if(isAnalyze1OrAnalyze3) {
			AdjustEnemyAnalyzeInfo();
		}

		if(m_Icon != null)
		{
			m_Icon.gameObject.SetActive(false);
		}

		switch(_type)
		{
			case 1: // OKのみ
				buttonOK.SetActive(isHeaderEnable);
				buttonOK_no_header.SetActive(!isHeaderEnable);
				break;
			case 2: // YESとNO
				buttonYes.SetActive(isHeaderEnable);
				buttonYes_no_header.SetActive(!isHeaderEnable);
				buttonNo.SetActive(isHeaderEnable);
				buttonNo_no_header.SetActive(!isHeaderEnable);
				break;
			case 3: // 表示用

				UnityEngine.Object.Destroy(this.gameObject);
				return;
		}

		Header_BG.gameObject.SetActive(isHeaderEnable);
		Header.gameObject.SetActive(isHeaderEnable);
		Text.gameObject.SetActive(isHeaderEnable);
		Text_no_header.gameObject.SetActive(!isHeaderEnable);

		if(isHeaderEnable) {
			Header.Text = _header;
		}

		SysFontText textObj = (isHeaderEnable) ? Text : Text_no_header;
		textObj.Text = (_text != null) ? _text : string.Empty;

		// Placed after the header text is assigned because ShowEnemyFeature measures the header
		// width to put the boss icon.
		if(1 <= _enemy.param.featureType) {
			ShowEnemyFeature();
		}

		// A non-empty drop note is shown as a blinking line under the text.
		var enemyDropExplain = GetEnemyDropExplain(_enemy);
		if(!string.IsNullOrEmpty(enemyDropExplain))
		{
			ShowEnemyDropExplain(enemyDropExplain, _enemy.buffs.Count > 0);
		}
	}

	/// <summary>
	/// The drop note comes from the revival root enemy when revival data exists and maps this enemy
	/// to a root; in every other case it comes from the enemy's own param.
	/// </summary>
	string GetEnemyDropExplain(Enemy enemy)
	{
		string enemyDropExplain = string.Empty;

		var rev = GameManager.GetInstance().GetRevivalEnemyData();
		if(rev != null)
		{
			var rootEnemyData = rev.GetRevivalRootEnemyData(enemy.param);
			if(rootEnemyData != null)
			{
				enemyDropExplain = rootEnemyData.dropExplain;
			}
			else
			{
				enemyDropExplain = enemy.param.dropExplain;
			}
		}
		else
		{
			enemyDropExplain = enemy.param.dropExplain;
		}

		return enemyDropExplain;
	}

	/// <summary>
	/// 内容の設定(バトル中のスキル情報表示用)
	/// </summary>
	/// <param name="_type">ダイアログタイプ</param>
	/// <param name="_header">ヘッダ要素</param>
	/// <param name="_text">テキスト要素</param>
	/// <param name="isAdSS">SSかADSSか</param>
	/// <param name="setSKillIcon">スキルアイコンをセットするか</param>
	/// <param name="card">SSを発動したカード</param>
	public void SetDialogInfo(int _type, string _header, string _text, bool isAdSS, bool setSKillIcon, Card card, bool canAnalyze)
	{
		// The escape button is offered only when a QuizManager exists and reports that this card
		// can escape.
		bool hasEscapeSkill = false;
		if(QuizManager.IsValid())
		{
			hasEscapeSkill = QuizManager.GetInstance().EscapeCheck(card);
		}

		isHeaderEnable = (_header != null && _header.Length > 0);
		Text.FontSize = BATTLE_TEXT_FONT_SIZE;
		Text.MaxWidthPixels = BATTLE_TEXT_WIDTH;
		Text.FontColor = Color.white;

		buttonOK.SetActive(false);
		buttonOK_no_header.SetActive(false);
		buttonYes.SetActive(false);
		buttonYes_no_header.SetActive(false);
		buttonNo.SetActive(false);
		buttonNo_no_header.SetActive(false);

		window.SetActive(false);
		window_no_header.SetActive(false);
		window = (isHeaderEnable) ? window : window_no_header;

		int buffShowCount = 0;
		// A null card skips the buff panel and the HP panel, and buffShowCount stays 0.
		if(card != null)
		{
			//詳細画面にバフが多い場合
			buffShowCount = GetShowDetialStatusCount(card);
			ShowDetailStatus(card, buffShowCount);

			canAnayleOwnHp = canAnalyze;

			//分析サポートスキルを使用時に、HP情報表示
			if(canAnalyze)
			{
				ShowOwnHP(card, (buffShowCount > 0));
			}
		}

		if(m_Icon != null)
		{
			m_Icon.gameObject.SetActive(false);
		}

		//ダイアログ共通ボタン処理は必ず表示
		m_closeButton.gameObject.SetActive(true);

		//ダイアログ共通ボタンをずらす処理
		Vector3 closeButtonVec = m_closeButton.transform.localPosition;

		if(canAnalyze) {
			closeButtonVec.y += 20.0f;
		}

		if(0 < buffShowCount) {
			closeButtonVec.y -= 75.0f;
		}

		m_closeButton.transform.localPosition = closeButtonVec;

		switch(_type)
		{
			case 1: // OKのみ
				buttonOK.SetActive(isHeaderEnable);
				buttonOK_no_header.SetActive(!isHeaderEnable);

				//ダイアログの装備スキルテキスト・アイコンをグレーアウト
				Text.FontColor = DISABLED_TEXT_COLOR;

				if(setSKillIcon && m_Icon != null) {
					string spriteName = isAdSS ? "icn_spskil2" : "icn_spskil1";
					m_Icon.SetSprite(m_Icon.atlas, m_Icon.atlas.GetIndexByName(spriteName));
					m_Icon.Commit();

					m_Icon.gameObject.SetActive(true);
				}

				//  OKのみ
				var obj = isHeaderEnable ? buttonOK : buttonOK_no_header;
				// The OK button stays visible but does not react; it only serves as the slot where
				// the escape button is placed at z -1, in front of it.
				obj.GetComponent<EX2D_Button>().enabled = false;
				if(hasEscapeSkill)
				{
					m_escapeButton.transform.parent = obj.transform;
					m_escapeButton.transform.localPosition = new Vector3(0, 0, -1);
					m_escapeButton.gameObject.SetActive(true);
				}
				else
				{
					// Without escape the OK slot is hidden and the text and icon move by
					// SKILL_TEXT_Y_POSITION_OFFSET (-30) to fill the gap.
					obj.SetActive(false);

					//テキストを下方に移動
					Vector3 textVec = Text.transform.localPosition;
					textVec.y += SKILL_TEXT_Y_POSITION_OFFSET;
					Text.transform.localPosition = textVec;

					//装備スキルアイコンを下方に移動
					Vector3 equipIconVec = m_Icon.transform.localPosition;
					equipIconVec.y += SKILL_TEXT_Y_POSITION_OFFSET;
					m_Icon.transform.localPosition = equipIconVec;
				}
				break;

			case 2: // YESとNO
				buttonYes.SetActive(isHeaderEnable);
				buttonYes_no_header.SetActive(!isHeaderEnable);
				buttonNo.SetActive(isHeaderEnable);
				buttonNo_no_header.SetActive(!isHeaderEnable);

				if(setSKillIcon) {
					string spriteName = isAdSS ? "icn_spskil2" : "icn_spskil1";
					m_Icon.SetSprite(m_Icon.atlas, m_Icon.atlas.GetIndexByName(spriteName));
					m_Icon.Commit();

					m_Icon.gameObject.SetActive(true);
				}

				GameObject noBtn = isHeaderEnable ? buttonNo : buttonNo_no_header;

				//  YESとNO
				noBtn.GetComponent<EX2D_Button>().enabled = false;

				var yesBtn = isHeaderEnable ? buttonYes : buttonYes_no_header;
				var spr = yesBtn.GetComponent<exSprite>();
				// Yes keeps its handler but takes the OK sprite, while No is disabled and used
				// only as the slot for escape.
				spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName("btn_dialog_ok"));

				if(hasEscapeSkill)
				{
					//NOボタンの場所に逃走ボタンを持ってくる
					m_escapeButton.transform.parent = noBtn.transform;
					m_escapeButton.transform.localPosition = new Vector3(0, 0, -1);
					m_escapeButton.gameObject.SetActive(true);
				}
				else
				{
					// With No hidden, Yes is centered by setting its x to 0.
					noBtn.SetActive(false);

					//YESボタンを中央ボタンに
					Vector3 vec = yesBtn.transform.localPosition;
					vec.x = 0;
					yesBtn.transform.localPosition = vec;
				}
				break;

			case 3: // 表示用

				UnityEngine.Object.Destroy(this.gameObject);
				return;
		}

		Header_BG.gameObject.SetActive(isHeaderEnable);
		Header.gameObject.SetActive(isHeaderEnable);
		Text.gameObject.SetActive(isHeaderEnable);
		Text_no_header.gameObject.SetActive(!isHeaderEnable);

		if(isHeaderEnable){
			Header.Text = _header;
		}

		SysFontText textObj = (isHeaderEnable) ? Text : Text_no_header;
		textObj.Text = (_text != null) ? _text : string.Empty;

		// スキルゲージ表示中は限界が下がる
		var isSkillGaugeShown = IsShowSkillGauge(card);
		// A gauge takes space under the text, so the height limit drops from 135 to 115 and the
		// helper shrinks the font to fit.
		int max = (isSkillGaugeShown) ? SKILL_TEXT_MAX_HEIGHT_WITH_SKILL_GAUGE : SKILL_TEXT_MAX_HEIGHT;

		Utils.AdjustHeightSysFontTextByChangeFontSize(textObj, textObj.Text, max);

		if(isSkillGaugeShown && textObj != null) {
			// The gauge is drawn as enabled unless the type is 1, which matches the greyed text of
			// that type.
			CreateSkillGauge(textObj, card, _type != 1, false, false);
		}
	}

	/// <summary>
	/// 内容の設定(バトル中のスキル情報表示用)
	/// </summary>
	/// <param name="_type">ダイアログタイプ</param>
	/// <param name="_header">ヘッダ要素</param>
	/// <param name="_text">テキスト要素 上</param>
	/// <param name="_text_bottom">テキスト要素 下</param>
	/// <param name="skillState">SSとADSSの状態</param>
	/// <param name="card">SSを発動したカード</param>
	public void SetDialogInfo(int _type, string _header, string _text, string _text_bottom, int skillState, Card card, bool canAnalyze)
	{
		bool hasEscapeSkill = false;
		if(QuizManager.IsValid())
		{
			hasEscapeSkill = QuizManager.GetInstance().EscapeCheck(card);
		}

		// Without the two-column window the dialog closes at once with NONE.
		if(m_Window_multicol == null) {
			Close((int)ReturnState.NONE);
			return;
		}

		//テキストの基本的な設定
		m_Text_Bottom.FontSize = BATTLE_TEXT_FONT_SIZE;
		m_Text_Bottom.MaxWidthPixels = BATTLE_TEXT_WIDTH_MULTICOL;
		m_Text_Upper.FontSize = BATTLE_TEXT_FONT_SIZE;
		m_Text_Upper.MaxWidthPixels = BATTLE_TEXT_WIDTH_MULTICOL;

		window.SetActive(false);
		window_no_header.SetActive(false);
		window = m_Window_multicol;

		SetFrame(m_frame_multicol);

		//詳細画面にバフが多い場合
		int buffShowCount = GetShowDetialStatusCount(card);
		ShowDetailStatus(card, buffShowCount);

		canAnayleOwnHp = canAnalyze;

		//分析サポートスキルを使用時に、HP情報表示
		if(canAnalyze)
		{
			ShowOwnHP(card, (buffShowCount > 0));
		}

		m_closeButton_multicol.gameObject.SetActive(true);

		//ダイアログ共通ボタンをずらす処理
		Vector3 closeButtonVec = m_closeButton_multicol.transform.localPosition;

		if(canAnalyze) {
			closeButtonVec.y += 34.5f;
		}

		if(0 < buffShowCount) {
			closeButtonVec.y -= 75.0f;
		}

		// With both the HP panel and the buff panel the two-column window is lowered by 20.
		if(canAnalyze && 0 < buffShowCount) {
			Vector3 winVec = window.transform.localPosition;
			winVec.y -= 20.0f;
			window.transform.localPosition = winVec;
		}

		m_closeButton_multicol.transform.localPosition = closeButtonVec;

		//ダイアログタイプによって処理
		switch(_type)
		{
			case 1: // OKのみ
				m_ButtonOK_multicol.SetActive(true);
				m_ButtonYes_multicol.SetActive(false);
				m_ButtonNo_multicol.SetActive(false);

				//  OKのみ
				var obj = m_ButtonOK_multicol;
				obj.GetComponent<EX2D_Button>().enabled = false;

				if(hasEscapeSkill)
				{
					m_escapeButton.transform.parent = obj.transform;
					m_escapeButton.transform.localPosition = new Vector3(0, 0, -1);
					m_escapeButton.gameObject.SetActive(true);
				}
				else
				{
					// Without escape the hidden OK leaves a gap, so both texts, both icons and the
					// divider line move by -10 together to keep their spacing.
					obj.SetActive(false);

					//テキストを下方向に移動
					Vector3 text_upper_Vec = m_Text_Upper.transform.localPosition;
					text_upper_Vec.y += MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET;
					m_Text_Upper.transform.localPosition = text_upper_Vec;

					//SSアイコンを下方向に移動
					Vector3 ssIconVec = m_SSIcon.transform.localPosition;
					ssIconVec.y += MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET;
					m_SSIcon.transform.localPosition = ssIconVec;

					//テキストを下方に移動
					Vector3 text_bottom_Vec = m_Text_Bottom.transform.localPosition;
					text_bottom_Vec.y += MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET;
					m_Text_Bottom.transform.localPosition = text_bottom_Vec;

					//ADSSアイコンを移動
					Vector3 adssIconVec = m_AdSSIcon.transform.localPosition;
					adssIconVec.y += MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET;
					m_AdSSIcon.transform.localPosition = adssIconVec;

					//線を下方に移動
					Vector3 lineVec = m_line.transform.localPosition;
					lineVec.y += MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET;
					m_line.transform.localPosition = lineVec;
				}
				break;

			case 2: // YESとNO
				m_ButtonOK_multicol.SetActive(false);
				m_ButtonYes_multicol.SetActive(true);
				m_ButtonNo_multicol.SetActive(true);

				GameObject noBtn = m_ButtonNo_multicol;
				noBtn.GetComponent<EX2D_Button>().enabled = false;

				var yesBtn = m_ButtonYes_multicol;
				var spr = yesBtn.GetComponent<exSprite>();
				spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName("btn_dialog_ok"));

				if(hasEscapeSkill)
				{
					m_escapeButton.transform.parent = noBtn.transform;
					m_escapeButton.transform.localPosition = new Vector3(0, 0, -1);
					m_escapeButton.gameObject.SetActive(true);
				}
				else
				{
					noBtn.SetActive(false);

					Vector3 vec = yesBtn.transform.localPosition;
					vec.x = 0;
					yesBtn.transform.localPosition = vec;
				}

				break;
			// Unlike the single-column overloads, type 3 here only hides the three buttons and
			// does not destroy the dialog.
			case 3: // 表示用
			default:
				m_ButtonOK_multicol.SetActive(false);
				m_ButtonYes_multicol.SetActive(false);
				m_ButtonNo_multicol.SetActive(false);

				break;
		}

		//ダイアログ共通の内容を設定
		m_Header_multicol.Text = _header;

		m_Text_Upper.Text = _text;
		// Each column is shown white when its bit is set, and grey with the _off icon otherwise;
		// for example skillState 2 greys the upper SS column and lights the lower AdSS column.
		m_Text_Upper.FontColor = (skillState & SP_SKILL_STATE_BIT) != 0 ? Color.white : DISABLED_TEXT_COLOR;

		// スキルゲージ表示中は限界が下がる
		var isSkillGaugeShown = IsShowSkillGauge(card);
		int max = (isSkillGaugeShown) ? SKILL_TEXT_MAX_HEIGHT_WITH_SKILL_GAUGE : SKILL_TEXT_MAX_HEIGHT;
		Utils.AdjustHeightSysFontTextByChangeFontSize(m_Text_Upper, m_Text_Upper.Text, max);
		string spriteName = (skillState & SP_SKILL_STATE_BIT) != 0 ? "icn_spskil1" : "icn_spskil1_off";
		m_SSIcon.SetSprite(m_SSIcon.atlas, m_SSIcon.atlas.GetIndexByName(spriteName));
		m_SSIcon.Commit();

		m_Text_Bottom.Text = _text_bottom;
		m_Text_Bottom.FontColor = (skillState & ADSP_SKILL_STATE_BIT) != 0 ? Color.white : DISABLED_TEXT_COLOR;
		Utils.AdjustHeightSysFontTextByChangeFontSize(m_Text_Bottom, m_Text_Bottom.Text, max);
		spriteName = (skillState & ADSP_SKILL_STATE_BIT) != 0 ? "icn_spskil2" : "icn_spskil2_off";
		m_AdSSIcon.SetSprite(m_AdSSIcon.atlas, m_AdSSIcon.atlas.GetIndexByName(spriteName));
		m_AdSSIcon.Commit();

		// One gauge is made per column, with isReferSS2 true only for the bottom one.
		if(isSkillGaugeShown) {
			CreateSkillGauge(m_Text_Upper, card, (skillState & SP_SKILL_STATE_BIT) != 0, true, false);
			CreateSkillGauge(m_Text_Bottom, card, (skillState & ADSP_SKILL_STATE_BIT) != 0, true, true);
		}
	}

	/// <summary>
	/// 内容の設定(ログインボーナス用)
	/// </summary>
	/// <param name="_type">ダイアログタイプ</param>
	/// <param name="_header">ヘッダ要素</param>
	/// <param name="_text">テキスト要素</param>
	/// <param name="_itemValue">アイテムの個数</param>
	/// <param name="_itemName">アイテムの名前</param>
	public void SetDialogInfo(int _type, string _header, string _text, int _itemValue, string _itemName)
	{
		isHeaderEnable = (_header != null && _header.Length > 0);
		Text.FontSize = 22;
		Text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
		Text.FontColor = Color.white;

		buttonOK.SetActive(false);
		buttonOK_no_header.SetActive(false);
		buttonYes.SetActive(false);
		buttonYes_no_header.SetActive(false);
		buttonNo.SetActive(false);
		buttonNo_no_header.SetActive(false);

		window.SetActive(false);
		window_no_header.SetActive(false);
		window = (isHeaderEnable) ? window : window_no_header;

		if(m_Icon != null)
		{
			m_Icon.gameObject.SetActive(false);
		}

		switch(_type)
		{
			case 1: // OKのみ
				buttonOK.SetActive(isHeaderEnable);
				buttonOK_no_header.SetActive(!isHeaderEnable);
				break;
			case 2: // YESとNO
				buttonYes.SetActive(isHeaderEnable);
				buttonYes_no_header.SetActive(!isHeaderEnable);
				buttonNo.SetActive(isHeaderEnable);
				buttonNo_no_header.SetActive(!isHeaderEnable);
				break;
			case 3: // 表示用

				UnityEngine.Object.Destroy(this.gameObject);
				return;
		}

		Header_BG.gameObject.SetActive(isHeaderEnable);
		Header.gameObject.SetActive(isHeaderEnable);
		Text.gameObject.SetActive(isHeaderEnable);
		Text_no_header.gameObject.SetActive(!isHeaderEnable);

		if(isHeaderEnable){
			Header.Text = _header;
		}

		SysFontText textObj = (isHeaderEnable) ? Text : Text_no_header;
		textObj.Text = (_text != null) ? _text : string.Empty;

		//アイテム処理
		if(_itemName == null || _itemValue == 0)
		{
			if(m_dailyItemIcon != null)
			{
				m_dailyItemIcon.gameObject.SetActive(false);
			}

			return;
		}

		//アイテムのアイコンを設定
		if(m_dailyItemIcon != null)
		{
			// The item name is used as the sprite name for the icon.
			Utils.ReplaceSpriteByName(m_dailyItemIcon, _itemName);
		}

		//アイテムのテキスト設定
		if(m_dailyItemText != null)
		{
			m_dailyItemText.text = _itemValue.ToString();
		}
	}

	/// <summary>
	/// 詳細ボタン表示する必要があるのかどうかチェックする
	/// </summary>
	int GetShowDetialStatusCount(Card _target)
	{
		// Counts the lines the buff detail needs: it starts at the number of buffs and adjusts per
		// type. For example Stun, PowerUp, PowerUp and one plain buff with one extra detail line
		// give 4 − 1 − 1 + 1 = 3.
		List<Card.Buff> buffs = _target.buffs;
		int buffCount = buffs.Count;
		bool isPowerUpAdd = false;//パワーアップフラグ

		int len = buffs.Count;
		for(int i = 0; i < len; ++i)
		{
			var buff = buffs[i];
			switch(buff.type)
			{
				case Card.BuffType.Charge:
				case Card.BuffType.Confuse:
				case Card.BuffType.SpSupport:
				case Card.BuffType.Stun:
				case Card.BuffType.SkillStun:

					// These types are never listed, so each removes its own line.
					buffCount--;
					continue;

				case Card.BuffType.InverseAttr:
					//反属性は汎用バフに内包してあるのでスルー

					bool hasInverseAtk = _target.GetInverseAttrAtkParam() != 0 || _target.GetInverseAttrHpParam() != 0;
					// InverseAttr keeps the line it was counted with and adds one more when it
					// carries attack or HP values or invalidates buffs.
					bool hasInvalidBuff = _target.HasInvalidBuffByInverseAttr();

					if(hasInvalidBuff || hasInverseAtk)
					{
						buffCount++;
					}

					continue;

				case Card.BuffType.PowerUp://パワーアップ
					// Only the first PowerUp keeps its line; each later one removes its own.
					if(!isPowerUpAdd)
					{
						isPowerUpAdd = true;
					}
					else
					{
						//同時にパワーアップは一つしか使ってないので
						buffCount--;
					}
					continue;

				default:
					//残った部分が(状態異常、行動時追加ダメージ、ターン攻撃力アップ/ダウン
					//再生という汎用部分になる
					break;
			}

			// A child buff is not listed when a parent SpSupport buff of the same type exists.
			if(buff.IsChildBuff()) {
				//親ステータスがある場合は暗転
				if(buffs.Any(b => b.IsSpSupportBuff() && b.IsParentBuff() && b.type == buff.type)) {
					buffCount--;
				}
			} else if(BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)buff.type].isHideBuffDetail) {
				//詳細に表示しないバフの場合ははじく
				buffCount--;
			}
			else {
				// Some types need more than one line, and the per-type callback returns how many
				// extra lines this card needs.
				var getDetailCount = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)buff.type].getAdditionalDetailLineCount;

				if(getDetailCount != null) {
					buffCount += getDetailCount(_target);
				}
			}
		}

		return buffCount;
	}

	/// <summary>
	/// 詳細ボタン押下時の初回処理
	/// </summary>
	void ShowDetailStatus(Card c, int count)
	{
		// The card is stored even when no panel is made, so the expanded view can count its buffs
		// again.
		m_targetCard = c;

		// The buff panel is made only when at least one line is counted; the frame then grows to
		// 670 in two columns or 533 in one.
		if(count > 0)//2行以上ないと表示しない
		{
			m_buffsDetial = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/DetialBuffDialog"));
			m_buffsDetial.transform.parent = window.transform;
			m_buffsDetial.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			DetialBuffDialog detialScipt = m_buffsDetial.GetComponent<DetialBuffDialog>();
			detialScipt.SetupDetialStatus(base.gameObject, m_targetCard, count, true);

			if(isMultiCol)
			{
				SetHeight(670);
				m_buffsDetial.transform.localPosition = new Vector3(0.0f, -101f, -1.0f);
				Frame.transform.localPosition = new Vector3(0f, -110f, 0f);
				window.transform.localPosition = new Vector3(0.0f, 81.0f, -1.0f);
			}
			else
			{
				SetHeight(533);
				Frame.transform.localPosition = new Vector3(0f, -78f, 0f);
			}
		}
	}

	/// <summary>
	/// Grows Frame and raises both close buttons by half the growth, so they stay at the same place
	/// relative to the top edge; for example AddHeight(80) adds 80 to the height and 40 to each
	/// button's y.
	/// </summary>
	public override void AddHeight(float diff)
	{
		if(Frame == null) return;

		Frame.height += diff;

		Vector3 vec = m_closeButton.transform.localPosition;
		vec.y += diff / 2;
		m_closeButton.transform.localPosition = vec;

		vec = m_closeButton_multicol.transform.localPosition;
		vec.y += diff / 2;
		m_closeButton_multicol.transform.localPosition = vec;
	}

	/// <summary>
	/// Adds the own-HP panel, enlarges the frame and raises it; a single-column dialog grows 80 +
	/// 20 − 14 = 86 without buffs and 66 with them. The panel is kept in m_showOwnHPObject so the
	/// expanded view can copy it.
	/// </summary>
	void ShowOwnHP(Card card, bool hasBuff)
	{
		string path = "Prefabs/Battle/ShowOwnHpPercent";

		//ロード
		GameObject obj = (GameObject)Instantiate(Resources.Load(path));
		Transform trans = obj.transform;
		trans.parent = window.transform;
		trans.localScale = Vector3.one;

		//HP部分の間隔をあける
		AddHeight(80.0f);

		//ダイアログの親の位置を上にあげておく
		Vector3 parentPos = Frame.transform.localPosition;
		// The z of the panel uses MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET (-10), which puts it in
		// front of the window.
		Vector3 objLocalPos = new Vector3(0f, 0f, MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET);
		if(isMultiCol)
		{
			objLocalPos.y = 213.4f;
			parentPos.y += 35.0f;
		}
		else
		{
			if(!hasBuff)
			{
				//何もないならばもう少し上に
				AddHeight(20.0f);
			}

			AddHeight(-14f);
			parentPos.y += 25.0f;
			objLocalPos.y = 156f;
		}

		trans.localPosition = objLocalPos;
		Frame.transform.localPosition = parentPos;

		//値設定
		var ownPart = obj.GetComponent<ShowOwnHpPercent>();
		ownPart.SetUpOwnHp(card);
		m_showOwnHPObject = obj;
	}

	/// <summary>
	/// With no buffs nothing is added and the default layout stays. With analyze rows the panel
	/// starts at 220 plus the row offset and one row height, so one HP row of height 22 gives 220 +
	/// (−27 + 27) = 220.
	/// </summary>
	void ShowEnemyDetail(Enemy _enemy, bool _hasAnalyzeInfo)
	{
		if(_enemy.buffs.Count > 0)
		{
			m_buffsDetial = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/DetialBuffDialog"));
			m_buffsDetial.transform.parent = window.transform;

			float pos_y = 0.0f;
			if(_hasAnalyzeInfo) {
				pos_y = 220.0f + (m_enemyAnalyzeInfoHeight + ENEMY_ANALYZE_ONE_LINE_HEIGHT);
			}
			else {
				pos_y = 215.0f;
			}

			m_buffsDetial.transform.localPosition = new Vector3(0.0f, pos_y, -1.0f);
			m_buffsDetial.GetComponent<DetialBuffDialog>().SetupEnemyDetial(_enemy);

			//バフキーと増加値
			Dictionary<int, int> buffIconCache = new Dictionary<int, int>();

			foreach(var buff in _enemy.buffs)
			{
				exSprite[] icons = new exSprite[0];
				if( buff.icon != null ) {
					icons = buff.icon.GetComponentsInChildren<exSprite>(true);
				}

				UpdateEnemyBuffCount(buff, icons.Length,ref buffIconCache);
			}

			int buffCount = 0;
			foreach(var value in buffIconCache.Values)
			{
				buffCount += value;
			}

			// The summed lines size the dialog through SetEnemyDetialDialogByNum.
			SetEnemyDetialDialogByNum(buffCount);
		}
	}

	/// <summary>
	/// Moves the text, the OK button, the frame and the window, and grows the dialog by the space
	/// the analyze rows took. Two rows of height 22 give an offset of −54, so the shift is −54 + 27
	/// = −27; text and OK move −27, the frame −13.5, the window up 13.5, and the height grows by
	/// 27. An offset of 0 means no row was added, so nothing changes.
	/// </summary>
	void AdjustEnemyAnalyzeInfo() {
		if(m_enemyAnalyzeInfoRoot == null
			|| m_enemyAnalyzeInfoHeight == 0.0f) {
			return;
		}
		//テキスト
		Vector3 textPosVec = Text.transform.localPosition;
		textPosVec.y += (m_enemyAnalyzeInfoHeight + ENEMY_ANALYZE_ONE_LINE_HEIGHT);
		Text.transform.localPosition = textPosVec;

		//OKボタン
		Vector3 buttonPosVec = buttonOK.transform.localPosition;
		buttonPosVec.y += (m_enemyAnalyzeInfoHeight + ENEMY_ANALYZE_ONE_LINE_HEIGHT);
		buttonOK.transform.localPosition = buttonPosVec;

		//枠
		Vector3 framePosVec = Frame.transform.localPosition;
		framePosVec.y += (m_enemyAnalyzeInfoHeight + ENEMY_ANALYZE_ONE_LINE_HEIGHT) * 0.5f;
		Frame.transform.localPosition = framePosVec;

		//ウィンドウの位置
		Vector3 winPosVec = window.transform.localPosition;
		winPosVec.y += Mathf.Abs((m_enemyAnalyzeInfoHeight + ENEMY_ANALYZE_ONE_LINE_HEIGHT) * 0.5f);
		window.transform.localPosition = winPosVec;

		//ダイアログとして広げる
		AddHeight(Mathf.Abs(m_enemyAnalyzeInfoHeight + ENEMY_ANALYZE_ONE_LINE_HEIGHT));
	}

	/// <summary>
	/// PowerUp and TimeBom add one line only for the first buff of their type; every other type
	/// adds one line per icon, with at least one. For example two AttrWeaken buffs with 3 icons
	/// each total 6, and a buff without an icon adds 1.
	/// </summary>
	void UpdateEnemyBuffCount(Enemy.Buff buff, int iconCount, ref Dictionary<int, int> cacheDic) {
		int plusCount = 1;
		switch(buff.type)
		{
			case Enemy.BuffType.PowerUp:
			case Enemy.BuffType.TimeBom:
				if(cacheDic.ContainsKey((int)buff.type)) {
					//重複カウントは増やさない
					plusCount = 0;
				}
				break;

			case Enemy.BuffType.AttrAbsorption:
			case Enemy.BuffType.AttrWeaken:

			default:
				//アイコンが2つ以上あった時に+だけでは足りないので
				//アイコンの数を更新する
				plusCount = Mathf.Max(plusCount, iconCount);
				break;
		}

		if(cacheDic.ContainsKey((int)buff.type))
		{
			int value = cacheDic[(int)buff.type];
			cacheDic[(int)buff.type] = (value + plusCount);
		}
		else
		{
			cacheDic.Add((int)buff.type, plusCount);
		}
	}

	/// <summary>
	/// Returns without adding anything when there is no enemy or no analyze root, so HP rows appear
	/// only after the enemy overload has made the root.
	/// </summary>
	void ShowEnemyHp(Enemy enemy, bool hasBuff) {

		if(enemy == null) {
			return;
		}

		if(m_enemyAnalyzeInfoRoot == null) {
			return;
		}

		//HPを出す部分
		var ownPartInfo = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/EnemyHpForAnalyze"));

		//値設定
		var ownPartScripts = ownPartInfo.GetComponent<EnemyHpForAnalyze>();

		if(ownPartScripts == null) {
			return;
		}

		ownPartScripts.SetUpEnemyHp(enemy.param.currentHp, enemy.param.hp);

		//親の設定
		Transform trans = ownPartInfo.transform;
		trans.parent = m_enemyAnalyzeInfoRoot.transform;
		trans.localScale = Vector3.one;

		//配置
		trans.localPosition = new Vector3(0f, m_enemyAnalyzeInfoHeight, 0f);

		//他の項目の配置のために行数を更新
		m_enemyAnalyzeInfoHeight -= ownPartScripts.GetTextHeight() + 5.0f;
	}

	void ShowEnemyNextAction(Enemy enemy, bool hasBuff) {

		if(enemy == null) {
			return;
		}

		if(m_enemyAnalyzeInfoRoot == null) {
			return;
		}

		//行動の更新
		var ownPartInfo = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/EnemyNextActionForAnalyze"));

		//値設定
		var ownPartScripts = ownPartInfo.GetComponent<EnemyNextActionForAnalyze>();
		if(ownPartScripts == null) {
			return;
		}

		string nextAction = string.Empty;
		nextAction = enemy.GetNextAttack();
		// The next attack text is put into a format string from the game's string table.
		var text = string.Format(GameString.GetString("ENEMY_DETIAL_NEXT_ACTION"), nextAction);
		ownPartScripts.SetUpEnemyNextAction(text);

		//親の設定
		Transform trans = ownPartInfo.transform;
		trans.parent = m_enemyAnalyzeInfoRoot.transform;
		trans.localScale = Vector3.one;

		//配置
		trans.localPosition = new Vector3(0f, m_enemyAnalyzeInfoHeight, 0f);

		//他の項目の配置のために行数を更新
		m_enemyAnalyzeInfoHeight -= ownPartInfo.GetComponent<EnemyNextActionForAnalyze>().GetTextHeight() + 5.0f;
	}

	/// <summary>
	/// Places the elements from the line count n: OK at y −70 − 24n, the frame at 20 − 11n, and
	/// height 330 + 20n; for example n = 3 gives −142, −13 and 390.
	/// </summary>
	void SetEnemyDetialDialogByNum(int num)
	{
		Text.transform.localPosition = new Vector3(0f, 33f, -1f);
		buttonOK.transform.localPosition = new Vector3(0f, -70f - 24f * num, -1f);
		Frame.transform.localPosition = new Vector3(0f, 20f - 11f * num, 0f);
		SetHeight(330 + 20 * num);
	}

	/// <summary>
	/// Starts the expansion: the window shrinks to zero height, and OnCompleteColseWindow, named in
	/// the string, runs when the shrink ends.
	/// </summary>
	void ShowAllDetialStatus()
	{
		iTween.ScaleTo(window, iTween.Hash(
			"y", 0,
			"time", CLOSE_TIME,
			"easetype", iTween.EaseType.easeInOutQuad,
			"oncompletetarget", this.gameObject,
			"oncomplete", "OnCompleteColseWindow"
			));
	}

	void ShowEnemyFeature()
	{
		Header.UpdateText();

		Vector3 vec = Header_BG.transform.localPosition;
		float y = vec.y + Header.transform.localPosition.y + 4f;
		//ボスアイコンの表示
		m_Icon_Boss = Instantiate(Resources.Load("Prefabs/Battle/Effect/BossIcon")) as GameObject;
		m_Icon_Boss.transform.parent = window.transform;

		// The boss icon sits left of the centered header by half the text width plus 0.4 of the
		// font size, and the header moves right by 0.7 of the font size. For example a width of
		// 100 and a size of 22 give x −58.8 and a shift of 15.4.
		float x = (Header.TextWidthPixels / 2 + (Header.FontSize * 0.4f)) * -1;
		m_Icon_Boss.transform.localPosition = new Vector3(x, y, -2);
		m_Icon_Boss.SetActive(true);

		float ofs = Header.FontSize * 0.7f;

		Header.transform.localPosition += new Vector3(ofs,0,0);
	}

	void ShowEnemyDropExplain(string text, bool hasBuff)
	{
		var obj = Instantiate(Resources.Load("Prefabs/Battle/DetialBuffText")) as GameObject;
		var textObj = obj.GetComponent<SysFontText>();

		if(textObj != null) {
			textObj.Pivot = SysFontText.PivotAlignment.MIDDLE_LEFT;
			textObj.IsMultiLine = true;
			textObj.MaxHeightPixels = 60;
			// "@@" marks line breaks in the stored text.
			textObj.Text = text.Replace("@@", "\n").Trim();
		}

		Transform trans = obj.transform;
		trans.parent = window.transform;
		trans.localPosition = new Vector3(0, (hasBuff) ? -15 : -37.7f, -1.0f);

		if(m_buffsDetial != null)
		{
			// The buff panel moves down 30 to make room for the note.
			m_buffsDetial.transform.localPosition -= new Vector3(0f, 30f, 0f);
		}

		// Alpha ping-pongs between full and zero every 0.6 s, so the note blinks.
		iTween.ColorTo(obj, iTween.Hash(
			"a", 0f,
			"time", 0.6f,
			"looptype", iTween.LoopType.pingPong,
			"easetype", iTween.EaseType.easeInQuad
		));
	}

	//詳細窓が開ききった
	void OnCompleteColseWindow()
	{
		window_no_header.SetActive(true);
		buttonOK_no_header.SetActive(false);
		buttonYes_no_header.SetActive(false);
		buttonNo_no_header.SetActive(false);
		m_closeButton_no_header.gameObject.SetActive(true);
		int buffShowCount = GetShowDetialStatusCount(m_targetCard);
		Text_no_header.gameObject.SetActive(true);

		//詳細欄にして的によってステータス異常が違うので
		if(m_buffsDetialAll == null)
		{
			m_buffsDetialAll = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/DetialBuffDialog"));
			DetialBuffDialog detialScipt = m_buffsDetialAll.GetComponent<DetialBuffDialog>();
			if(m_targetCard != null && detialScipt != null)
			{
				detialScipt.SetupDetialStatus(base.gameObject, m_targetCard, buffShowCount, false);
			}
			m_buffsDetialAll.transform.parent = window_no_header.transform;
		}

		if(canAnayleOwnHp && m_showOwnHPObject != null) {
			// A copy of the HP panel that ShowOwnHP built is placed at y 157 in the expanded
			// window.
			GameObject ownObj = (GameObject)Instantiate(m_showOwnHPObject);
			//親の設定
			ownObj.transform.parent = window_no_header.transform;
			ownObj.transform.localPosition = new Vector3(0f, 157f, MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET);
		}

		//ダイアログの大きさを調整
		SetAllDetialDialogByNumber(buffShowCount, canAnayleOwnHp);

		//最終的にサイズ調整
		iTween.ScaleTo(window_no_header, iTween.Hash(
			"y", 1,
			"time", CLOSE_TIME,
			"easetype", iTween.EaseType.easeInOutQuad
		));
	}

	/// <summary>
	/// Lays out the expanded window from the line count plus one, adding 50 when HP is shown. For
	/// example num 2 with HP gives n = 3: OK at y −58, the frame at 112.5 with height 275, and the
	/// window at −112.5.
	/// </summary>
	void SetAllDetialDialogByNumber(int num, bool canAnalyze)
	{
		int copyBuffAnalyzeHeight = canAnalyze ? 50 : 0;
		num += 1;
		m_buffsDetialAll.transform.localPosition = new Vector3(0.0f, 300.0f, -1.0f);
		m_buffsDetialAll.transform.localScale = new Vector3(1, 1, 1);
		// The y scale is set to 0 here so that the ScaleTo to 1 in the caller animates the window
		// open.
		window_no_header.transform.localScale = new Vector3(1, 0f, 1);
		buttonOK_no_header.transform.localPosition = new Vector3(0, 20 - 26 * num, MULTI_COL_SKILL_TEXT_Y_POSITION_OFFSET);
		m_frame_no_header.transform.localPosition = new Vector3(1f, 100 - 12.5f * num + copyBuffAnalyzeHeight, -1f);
		window_no_header.transform.localPosition = new Vector3(1f, -(150 - 12.5f * num), -2f);//閉じるの位置
		m_frame_no_header.height = 100 + 25 * num + (copyBuffAnalyzeHeight * 2);

	}

	/// <summary>
	/// Reverses the expansion: the expanded window shrinks, the normal window grows back, and then
	/// state returns to 3. Each step is chained through oncomplete method-name strings.
	/// </summary>
	void CloseDetial()
	{
		iTween.ScaleTo(window_no_header, iTween.Hash(
			"y", 0,
			"time", CLOSE_TIME,
			"easetype", iTween.EaseType.easeInOutQuad,
			"oncompletetarget", this.gameObject,
			"oncomplete", "OnCompleteColseDetialWindow"
		));
	}

	void OnCompleteColseDetialWindow()
	{
		window_no_header.SetActive(false);

		iTween.ScaleTo(window, iTween.Hash(
			"y", 1,
			"time", CLOSE_TIME,
			"easetype", iTween.EaseType.easeInOutQuad,
			"oncompletetarget", this.gameObject,
			"oncomplete", "OnCompleteReopenWindow"
		));
	}

	void OnCompleteReopenWindow()
	{
		// State 3 turns the standard buttons back on, which ends the expanded view.
		ChangeState(3);
	}

	public void SetYesButtonSE(SoundManager.SE se_no)
	{
		// Unity's bool conversion skips a missing button or component.
		if(buttonYes)
		{
			var eB = buttonYes.GetComponent<EX2D_Button>();
			if(eB)
				eB.ClickSoundIndex = se_no;
		}
	}

	// ダイアログが開ききるまでボタン無効
	private void OnOKButtonPressed(EX2D_Button button)
	{
		// In states 3 and 0 a press closes the dialog with its result; in any other state it is
		// ignored.
		if(state == 3 || state == 0) { // 開いているまたは開き中でも
			Close((int)ReturnState.OK);
		}
	}

	private void OnYesButtonPressed(EX2D_Button button)
	{
		if(state == 3 || state == 0) {
			Close((int)ReturnState.YES);
		}

	}

	private void OnNoButtonPressed(EX2D_Button button)
	{
		if(state == 3 || state == 0) {
			Close((int)ReturnState.NO);
		}

	}

	/// <summary>
	/// In state 4 the first press collapses the expanded view, and a later press in state 3 closes
	/// the dialog with NO.
	/// </summary>
	private void OnCloseButtonPressed(EX2D_Button button)
	{
		//通常ダイアログが開ききっていればそのまま閉じる
		if(state == 3 || state == 0)
		{
			Close((int)ReturnState.NO);
		}//石全体表示の場合まず戻す、もう一回押したら閉じる
		else if(state == 4)
		{
			CloseDetial();
		}
	}

	private void OnEscapeButtonPressed(EX2D_Button button)
	{
		// OKボタンが押せたのであれば逃走状態で閉じる
		if(state == 3 || state == 0) {
			Close((int)ReturnState.ESCAPE);
		}
	}

	private void OnPressShowAll(EX2D_Button button)
	{
		//基本的に通常ダイアログは二回ジャンプしないはず
		if(state == 3 || state == 0)
		{
			// State 4 is set before the animation starts, so the standard buttons are disabled and
			// cannot react while the view changes.
			ChangeState(4);
			ShowAllDetialStatus();
		}
	}

	override protected void ChangeState(int _state)
	{
		base.ChangeState(_state);
		// The six standard buttons take input only in state 3.
		switch(state)
		{
			case 3:
				buttonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
				buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
				buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;
				buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
				buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
				buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
				break;
			default:
				buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
				buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
				buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;
				buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
				buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
				buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
				break;
		}
	}

	public void SetConditionText(int index, string text)
	{
		//条件付きテキストを設定
		SetSystemFontTextToList(m_ConditionTextList, index, text);
	}

	public void SetConditionTextNoTitle(int index, string text)
	{
		//条件付きテキストを設定
		SetSystemFontTextToList(m_ConditionTextNoTitleList, index, text);
	}

	public void SetTextAlignment(SysFont.Alignment alignment)
	{
		Text.Alignment = alignment;
		Text_no_header.Alignment = alignment;
	}

	public void SetTextSize(int size)
	{
		Text.FontSize = size;
	}

	private void OnPressRetire(EX2D_Button button)
	{
		Close((int)ReturnState.NO);	// リタイアしたら閉じるだけ

	}

	/// <summary>
	/// The retry dialog is made a child of this dialog at z −18, in front of it, so it can receive
	/// clicks.
	/// </summary>
	private void OnPressRetry(EX2D_Button button)
	{
		GameObject o = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
		RetryDialog s = o.GetComponent<RetryDialog>();
		//正面に持って行かないとクリック出来ない
		o.transform.parent = gameObject.transform;
		o.transform.localPosition = new Vector3(0, 0, (-1 * 18));
		s.Request();
	}

	/// <summary>
	/// 必殺スキルゲージを表示するかどうか
	/// </summary>
	/// <param name="card">必殺スキルゲージ</param>
	/// <returns></returns>
	bool IsShowSkillGauge(Card card)
	{
		if(card == null || card.param == null || card.param.spSkillData == null) {
			return false;
		}
		var type = card.param.spSkillData.type;
		return type == (int)SkillData.Type.DamageAccumulationAttack ||
				type == (int)SkillData.Type.RecoverAccumulationAttack ||
				type == (int)SkillData.Type.PredationAttack;
	}

	/// <summary>
	/// ゲージの生成
	/// </summary>
	/// <param name="parentText">親のテキスト</param>
	/// <param name="card">表示するキャラ</param>
	/// <param name="enable">ゲージが有効か</param>
	void CreateSkillGauge(SysFontText parentText, Card card, bool enable, bool isMultiColumn, bool isReferSS2)
	{
		var path = "Prefabs/Battle/DialogSkillGauge";
		var obj = (GameObject)Instantiate(Resources.Load(path));
		if(obj != null) {
			var trans = obj.transform;
			trans.parent = window.transform;
			trans.localScale = Vector3.one;
			m_skillGauge = obj.GetComponent<SpecialSkillGauge>();
			if(m_skillGauge != null) {
				var skillData = card.param.spSkillData;
				var bit = skillData.MakeAttributeBit();
				float rate = 0f;
				if(card.param.spSkillData.type == (int)SkillData.Type.DamageAccumulationAttack) {
					//生贄喰い
					var value = card.GetDamageAccumulatedValue();
					var max = card.GetMaxDamageAccumulatedValue();
					if(max != 0) {
						rate = (float)value / (float)max;
						rate = Mathf.Clamp(rate, 0f, 1f);
					}
					m_skillGauge.SetGauge(parentText, rate, enable, bit, isMultiColumn);
				}
				else if(card.param.spSkillData.type == (int)SkillData.Type.RecoverAccumulationAttack) {
					//回復感知(ダメージ喰い)
					var value = card.GetRecoverAccumulatedValue();
					var max = card.GetMaxRecoverAccumulatedValue();
					if(max != 0) {
						rate = (float)value / (float)max;
						rate = Mathf.Clamp(rate, 0f, 1f);
					}
					m_skillGauge.SetGauge(parentText, rate, enable, bit, isMultiColumn);
				}
				else {
					var skillType = (SkillData.Type)card.param.spSkillData.type;
					switch(skillType) {
						case SkillData.Type.PredationAttack:
							Card_SpSkillPredationAttack.SetSkillDialogGauge(m_skillGauge, parentText, card, enable, isMultiColumn, isReferSS2);
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the stolen icon just left of the text: x moves by half the text width plus half the
	/// icon width plus 2, so a text of 200 and an icon of 40 move it 122. The gauge is then placed
	/// under the icon and flagged as adjusted.
	/// </summary>
	public void SetSSSteal() {
		m_Icon.gameObject.SetActive(true);
		Utils.ReplaceSpriteByName(m_Icon, "stolen_spskill");
		int tw, th;
		Text.GetPreBoundsSize(Text.Text, out tw, out th);

		var pos = Text.transform.localPosition;
		pos.x -= (tw * 0.5f + m_Icon.width * 0.5f + 2f);
		m_Icon.transform.localPosition = pos;

		if(m_skillGauge != null) {
			var gaugePos = m_skillGauge.transform.localPosition;
			gaugePos.y = (pos.y - m_Icon.height * 0.5f - m_skillGauge.Frame.height * 0.5f - 2f);
			m_skillGauge.transform.localPosition = gaugePos;
			m_skillGauge.IsAdjusted = true;
		}
	}
}
