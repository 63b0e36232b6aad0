/*
 * Runs the present box screen. It builds one page of list rows from the present list GameManager
 * holds, and handles paging, the filter dialog, accepting one row or the whole page, and migration
 * to the new box mode. The state field gates input: handlers act only in MAIN, switch to REQ while
 * a request is out, and to DIALOG during the level-up sequence. An accept flows through
 * RequestPresentAccept, OnPresentAcceptComplete, AcceptComplete, a list refetch, a result dialog,
 * LevelUp and ShowLevelUpDialog, and ends in OnShowLevelUpDialogComplete, which returns to MAIN
 * and rebuilds the page. PlayersStatus.IsNewPresentBox selects the layout and which API each
 * request uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バースト画面
/// </summary>
public class PresentMenu : MonoBehaviour
{
	/// <summary>
	/// Local positions for the collective accept button. BuildPage uses CENTER by default,
	/// NEWPRESENT in new-box mode, and MIGRATE when the migrate button is shown.
	/// </summary>
	public readonly Vector3 COLLECTIVEBUTTON_POS_CENTER     = new Vector3(0f, 145f, -10f);
	public readonly Vector3 COLLECTIVEBUTTON_POS_NEWPRESENT = new Vector3(-120f, 170f, -10f);
	public readonly Vector3 COLLECTIVEBUTTON_POS_MIGRATE    = new Vector3(120f, 145f, -10f);

	/// <summary>
	/// Callback a ShowDialog coroutine invokes once, when its dialog closes.
	/// </summary>
	public delegate void OnShowDialogComplete();

	/// <summary>
	/// Input gate. Handlers proceed only in MAIN, REQ covers an outstanding request, and DIALOG
	/// covers the level-up dialog sequence.
	/// </summary>
	public enum STATE {
		MAIN,
		REQ,
		DIALOG,
	}
	
	/// <summary>
	/// Records whether the last accept was a single row or the whole list. It decides whether a
	/// success dialog is shown and whether BuildPage keeps the scroll position.
	/// </summary>
	public enum TYPE {
		NORMAL,
		COLLECTIVE,
	}

	/// <summary>
	/// Outcome of an accept, derived in OnPresentAcceptComplete from the status of each returned
	/// item.
	/// </summary>
	private enum RESULT {
		SUCCESS,
		ERROR_CRYSTAL,
		ERROR_CARD,
		ERROR_MULTI,
		ERROR_ALL,
	}
	
	/// <summary>
	/// Per-item status codes in PresentAcceptData. They are checked only when the response holds
	/// exactly one item; status 1 counts as accepted.
	/// </summary>
	private const int ERROR_CARD = 2;
	private const int ERROR_CRYSTAL = 3;
	
	/// <summary>
	/// Starts at MAIN, the first enum member, so input is accepted from the start.
	/// </summary>
	private STATE state;

	[SerializeField]
	private GameObject obj_page;

	[SerializeField]
	private SysFontText text_page;

	[SerializeField]
	private GameObject obj_arrow_l;

	[SerializeField]
	private GameObject obj_arrow_r;

	[SerializeField]
	private GameObject obj_arrow_top;

	[SerializeField]
	private GameObject obj_arrow_end;
	
	[SerializeField]
	private GameObject swipe_target;

	[SerializeField]
	private GameObject obj_collective_button;

	[SerializeField]
	private GameObject obj_not_found;

	/// <summary>
	/// Row objects for the current page. They are destroyed and recreated on every BuildPage.
	/// </summary>
	private GameObject[] obj_list;
	/// <summary>
	/// Current page, 1-based. PageMove, AcceptComplete and the page change dialog set it before a
	/// list request.
	/// </summary>
	private int page_now = 1;
	
	/// <summary>
	/// y of the first row. Awake lowers it to 90 in new-box mode.
	/// </summary>
	public float list_default_y = 120;
	/// <summary>
	/// Gap added below each row when stacking the rows.
	/// </summary>
	public float list_line_height = 5;
	/// <summary>
	/// Added to the total list height to get the maximum scroll. A list shorter than 340 units
	/// therefore cannot scroll.
	/// </summary>
	public float swipe_max_y_offset = -340f;
	/// <summary>
	/// The running level-up animation instance, or null when none is shown.
	/// </summary>
	private GameObject levelUpObject = null;
	[SerializeField] private GameObject levelUpCollider = null;
	
	/// <summary>モード移行ボタン.</summary>
	[SerializeField] private GameObject m_btnMigrate = null;

	/// <summary>レアリティフィルタボタン.</summary>
	[SerializeField] private GameObject m_btnFilter = null;

	/// <summary>レアリティフィルタボタン本体.</summary>
	[SerializeField] private exSprite m_spriteBtnFilter = null;

	/// <summary>レアリティフィルタボタン表示文言.</summary>
	[SerializeField] private exSprite m_spriteFilterLabel = null;

	/// <summary>フィルタ警告メッセージ表示オブジェクト.</summary>
	[SerializeField] private GameObject m_filterWarningObj = null;

	/// <summary>フィルタ警告メッセージテキスト.</summary>
	[SerializeField] private SysFontText m_filterWarningText = null;

    /// <summary>通常バーストボックの称号表示用オブジェクト</summary>
    [SerializeField] private GameObject m_titleTab = null;

    /// <summary>新バーストボックの称号表示用オブジェクト</summary>
    [SerializeField] private GameObject m_newTitleTab = null;

	/// <summary>
	/// Set by the row and collective handlers before a request, and read after the list rebuild.
	/// </summary>
	private TYPE type;
	/// <summary>
	/// Kept from the accept response so that LevelUp and ShowLevelUpDialog can read lvUpList after
	/// the list refetch.
	/// </summary>
	private ArrayList presentAcceptList;
	private ArrayList lvUpList;
	/// <summary>
	/// Ids sent in the last accept request. They are kept so the network-error retry resends the
	/// same ids.
	/// </summary>
	private long[] present_array;
	/// <summary>
	/// Texture references copied from GameManager. Utils.DestroyTexture is called on this list in
	/// OnDestroy and before each rebuild.
	/// </summary>
	private List<Texture2D> present_texture;
	/// <summary>
	/// Stored by AcceptComplete because the result dialog is only shown after the list refetch
	/// returns.
	/// </summary>
	private RESULT m_acceptResult;
	private int m_accept_num;
	/// <summary>フィルタ警告ラベルが点滅演出を開始しているか.</summary>
	private bool m_isRequestedLabelTween;


	private static Action<int> onCloseCallback;

	/// <summary>
	/// Server message shown after the level-up dialogs. It is skipped when null or empty.
	/// </summary>
	private string m_resultMessage;

	/// <summary>上層レイヤ(トップバー)のルート.</summary>
	[SerializeField]
	private GameObject m_upperRoot;

	/// <summary>下層レイヤ(バーストボックス)のルート.</summary>
	[SerializeField]
	private GameObject m_underRoot;


	#region mono mehods

	void OnDestroy()
	{
		// Destroys the textures in present_texture when the menu goes away.
		Utils.DestroyTexture(ref present_texture);
	}

	void Awake()
	{
		// 新バーストボックスはUI配置が大きく変わるため、固有の配置とする
		if (PlayersStatus.I.IsNewPresentBox)
		{
			// New-box layout: the first row sits at y 90 instead of 120, and the alternate title
			// tab is shown.
			list_default_y = 90;
			m_titleTab.SetActive(false);
			m_newTitleTab.SetActive(true);
		}
	}

	// Use this for initialization
	void Start ()
	{
		// The collider stays hidden until LevelUp shows it. LevelUp places the animation 1 unit in
		// front of the collider's adjusted z.
		levelUpCollider.SetActive(false);
		// levelUpColliderだけアクション時に動的に指定する
		// ここで現在の高さにするとアクション後に見えなくなってしまうのを防止
		levelUpCollider.transform.localPosition = new Vector3(levelUpCollider.transform.localPosition.x,
		                                                      levelUpCollider.transform.localPosition.y,
		                                                      levelUpCollider.transform.localPosition.z - 400f);
		
		// The first build uses page 1 and whatever list GameManager already holds; no request is
		// made here.
		BuildPage();
		
		// モード移行のボタン位置を調整
		if (PlayersStatus.I.IsValidStartMovingNewPresentBox && m_btnMigrate != null)
		{
			m_btnMigrate.SetActive(true);
			// Runs after BuildPage, so when this condition holds the MIGRATE position overrides
			// the position BuildPage chose, even in new-box mode.
			this.SetupCollectiveButtonPosition(this.COLLECTIVEBUTTON_POS_MIGRATE);
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	}


	/// <summary>
	/// 表示ページの構築処理.
	/// </summary>
	/// <param name="isPageButton" type="bool">ページ操作ボタンからの呼び出しによる場合にはtrue.</param>
	private void BuildPage(bool isPageButton = false)
	{
		int i;
		// The null check covers the first call, before any rows exist.
		for (i = 0; obj_list != null && i < obj_list.Length; i++) {
			Destroy(obj_list[i]);
			obj_list[i] = null;
		}

		// プレゼントリスト情報.
		ArrayList presentList = GameManager.GetInstance().GetPresentList();
		// The page count drives the page label and the visibility of the arrows.
		int pageMax = GameManager.GetInstance().GetPresentPageMax();
		
		List<Texture2D> _present_Icons = GameManager.GetInstance().GetPresentTexture();
		Utils.DestroyTexture(ref present_texture);	// Destroyの順番にこだわりが出るとIconのDestroy忘れなどの不具合が容易に発生するので、わざとここで行なう
		// Rows index this list by position, so it needs a texture for every entry of presentList.
		present_texture = new List<Texture2D>();
		foreach (Texture2D tex in _present_Icons)
		{
			present_texture.Add(tex);
		}
		
		obj_list = new GameObject[presentList.Count];

		float ofs = 0;
		// Rows are stacked downward. Each row's y is list_default_y minus the heights and gaps of
		// the rows above it. Example: three rows of height 100 with a gap of 5 sit at 120, 15 and
		// -90, and ofs ends at 315.
		for(int i_ = 0; i_ < presentList.Count; ++i_) {

			// Copies the index into the outer i, which is the same variable the destroy loop used.
			i = i_;
			
			obj_list[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentList"));
			
			obj_list[i].transform.parent = swipe_target.gameObject.transform;
			obj_list[i].transform.localPosition = new Vector3(0, list_default_y-ofs, -1 );
			// Each row reports presses to OnPressedList with its index and its PresentData.
			obj_list[i].GetComponent<PresentList>().Setup( i, (PresentData)presentList[i], present_texture[i], OnPressedList );
			
			ofs += obj_list[i].GetComponent<PresentList>().GetHeight();
			ofs += list_line_height;
		}
		
		// The collective button and the empty notice are shown in opposite cases of the row count.
		bool isValidCollective = presentList.Count > 0;

		obj_collective_button.SetActive(isValidCollective);
		obj_not_found.SetActive(presentList.Count <= 0);
		
		// デフォルト値と変更情報.
		Vector3 collectiveButtonPos = this.COLLECTIVEBUTTON_POS_CENTER;
		// The filter settings are reloaded first so that the category and the new-box flag read
		// below are current.
		PlayersStatus playersStatus = PlayersStatus.GetInstance();

		// フィルタ設定情報最新化.
		playersStatus.LoadPresentFilterSettings();
		
		// 新バーストボックスフィルタボタン有効化. -----------------
		bool isNewPresentBox = playersStatus.IsNewPresentBox;
		// New-box mode shows the filter button and takes precedence over the migrate branch below.
		if (isNewPresentBox)
		{
			this.SetupFilterButton((PresentBoxDefine.Category)playersStatus.presentFilterCategoryID);
			collectiveButtonPos = this.COLLECTIVEBUTTON_POS_NEWPRESENT;
		}
		// モード移行の状態更新.
		else if (playersStatus.IsValidStartMovingNewPresentBox && m_btnMigrate != null)
		{
			m_btnMigrate.SetActive(true);
			collectiveButtonPos = this.COLLECTIVEBUTTON_POS_MIGRATE;
		}
		
		//受諾ボタンの配置調整
		this.SetupCollectiveButtonPosition(collectiveButtonPos);

		obj_page.SetActive( presentList.Count > 0 );
		// The label reads like "2/5". The left and top arrows are hidden on page 1, and the right
		// and end arrows on the last page.
		text_page.Text = page_now + "/" + pageMax;
		obj_arrow_l.SetActive(page_now > 1);
		obj_arrow_r.SetActive(page_now < pageMax);
		
		obj_arrow_top.SetActive(page_now > 1);
		obj_arrow_end.SetActive(page_now < pageMax);

		Vector3 pos = swipe_target.transform.localPosition;
		// Only a single-row accept (NORMAL, not from a page change) keeps the scroll position,
		// clamped to the new maximum. Page changes and collective accepts jump to the top.
		// Example: ofs 315 with offset -340 gives a maximum of 0, so any y above 0 becomes 0.
		if(isPageButton==false && type==TYPE.NORMAL) {
			//スワイプ時はリセットしない
			if(pos.y>ofs+swipe_max_y_offset) {
				pos.y = Math.Max(0,ofs+swipe_max_y_offset);
			}
		}
		else {
			pos.y = 0;
		}
		swipe_target.transform.localPosition = pos;
		
		EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
		info.target = swipe_target;
		// The scroll range runs from 0 to max(0, ofs + swipe_max_y_offset), matching the clamp
		// above.
		info.pos_max = new Vector2(0, Math.Max(0, ofs+swipe_max_y_offset));
		EX2D_SwipeController.GetInstance().SetSwipeInfo(info);
		// Hands the swipe controller the new range and enables swiping for this object.
		EX2D_SwipeController.GetInstance().SetEnable(true,gameObject);
	}

	/// <summary>
	/// フィルタボタンのセットアップを行う.
	/// </summary>
	/// <param name="categoryID">設定するカテゴリID.</param>
	private void SetupFilterButton(PresentBoxDefine.Category categoryID)
	{
		// Shows the filter button, swaps its sprites to match the category, and toggles the count
		// warning. It does nothing when the button is absent.
		if (m_btnFilter == null)
		{
			return;
		}
		m_btnFilter.SetActive(true);

		// 全表示カテゴリか.
		bool isAllCategory = (categoryID == PresentBoxDefine.Category.All);

		// フィルタボタン横の画像の切り替え.
		if (m_spriteBtnFilter != null)
		{
			// The "ok" sprite is used for All and the "ng" sprite for any narrowing category.
			Utils.ReplaceSpriteByName(m_spriteBtnFilter, !isAllCategory ? "4_btn_card_ng" : "4_btn_card_ok", false);
		}

		//============================================================
		// フィルタボタン文字画像
		if (m_spriteFilterLabel != null)
		{
			// Fallback sprite for categories the switch does not list.
			string spriteName = "purebo_button16";
			switch (categoryID)
			{
			case PresentBoxDefine.Category.All:			spriteName = "purebo_button18";  break;		// 全表示		-- All.
			case PresentBoxDefine.Category.Exp:			spriteName = "purebo_button7"; break;		// 強化ポイント -- KP.
			case PresentBoxDefine.Category.Evolve:		spriteName = "purebo_button19";  break;		// 進化素材		-- ER.
			case PresentBoxDefine.Category.Awake:		spriteName = "purebo_button4";   break;		// 覚醒素材		-- AW.
			case PresentBoxDefine.Category.Mana:		spriteName = "purebo_button8";   break;		// マナ			-- MG.
			case PresentBoxDefine.Category.Gold:		spriteName = "purebo_button6"; break;		// ゴールド -- Gold.
			case PresentBoxDefine.Category.Crystal:		spriteName = "purebo_button5";   break;		// クリスタル	-- CS.
			case PresentBoxDefine.Category.Mate:		spriteName = "purebo_button3"; break;		// マテリアル	-- MR.
			case PresentBoxDefine.Category.Chara:		spriteName = "purebo_button2";   break;		// キャラ       -- SC.
			case PresentBoxDefine.Category.UserUp:		spriteName = "purebo_button1";  break;		// ユーザーアップ   -- UU.
			case PresentBoxDefine.Category.ExAwake:		spriteName = "purebo_button20"; break;		// 効果再生 -- HA.
			}
			Utils.ReplaceSpriteByName(m_spriteFilterLabel, spriteName, false);
		}
		
		//============================================================
		// フィルタ絞り込み結果の警告

		if (m_filterWarningObj != null)
		{
			bool isExistDifferentCount = false;
			GameManager gameManager = GameManager.GetInstance();
			// The warning appears only for a narrowing category whose filtered total differs from
			// the overall present count. It is never shown for All.
			if (!isAllCategory && gameManager.GetPresentNum() != gameManager.GetPresentFilterTotal())
			{
				isExistDifferentCount = true;
			}
			m_filterWarningObj.SetActive(isExistDifferentCount);
			
			m_filterWarningText.Text = GameString.GetString("PRESENT_WARNING");

			// 表示切り替えられた瞬間、フィルタ絞り込み結果が異なる場合にはテキスト明滅
			if (isExistDifferentCount && !m_isRequestedLabelTween)
			{
				// The flag is set only here and is never cleared in this class, so the blink loop
				// starts at most once per menu instance.
				m_isRequestedLabelTween = true;
				iTween.ValueTo(this.gameObject, iTween.Hash(
				"from"          , 0.0f,         
				"to"            , 1.0f,          
				"time"          , 0.6f,        
				"onupdate"      , "OnUpdateValue",
				"onupdatetarge" , this.gameObject, 
				"oncomplete"    , "OnCompleteValue", 
				"oncompletetarget", this.gameObject, 
				"easetype"      , iTween.EaseType.easeInQuad));
			}
		}
	}
	
	/// <summary>
	/// onupdate target of the value tweens. It changes only the alpha of the warning text's colour.
	/// </summary>
	private void OnUpdateValue(float val)
	{
		Color c = this.m_filterWarningText.FontColor;
		c.a = val;
		this.m_filterWarningText.FontColor = c;
	}
	
	/// <summary>
	/// Chains itself as oncomplete so the blinking never stops. After a fade-in ends at alpha 1, it
	/// waits 0.7 s and fades out. After a fade-out ends at alpha 0, it fades back in at once. Each
	/// leg lasts 0.6 s.
	/// </summary>
	private void OnCompleteValue()
	{
		float fromValue = 1f;
		float toValue = 0f;
		float delayValue = 0.7f;
		if (this.m_filterWarningText.FontColor.a <= 0f)
		{
			fromValue = 0f;
			toValue = 1f;
			delayValue = 0f;
		}
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from"          , fromValue,         
			"to"            , toValue,          
			"time"          , 0.6f,        
			"delay"         , delayValue,          
			"onupdate"      , "OnUpdateValue",
			"onupdatetarge" , this.gameObject, 
			"oncomplete"    , "OnCompleteValue", 
			"oncompletetarget", this.gameObject, 
			"easetype"      , iTween.EaseType.easeInQuad));
	}
	
	/// <summary>
	/// 左ボタンを押したときのコールバック
	/// </summary>
	private void OnPressedArrowL(EX2D_Button button)
	{
		// No range check is done here; PageMove rejects calls outside MAIN, and BuildPage hides
		// this arrow on page 1.
		PageMove(page_now - 1);
	}
	
	/// <summary>
	/// 右ボタンを押したときのコールバック
	/// </summary>
	private void OnPressedArrowR(EX2D_Button button)
	{
		PageMove(page_now + 1);
	}

	/// <summary>ページ表示位置のセットアップ.</summary>
	private void SetupCollectiveButtonPosition(Vector3 newPos)
	{
		if (obj_collective_button != null)
		{
			obj_collective_button.transform.localPosition = newPos;
		}
	}

	/// <summary>フィルタ選択ダイアログを開くコールバック.</summary>
	private void OnClickOpenFilterDialog(EX2D_Button button)
	{
		// Ignored while a request or dialog sequence is running.
		if (state != STATE.MAIN)
		{
			return;
		}
		
		GameObject dlgObj = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentFilterDialog"));
		dlgObj.transform.parent = this.transform;
		dlgObj.transform.localPosition = new Vector3(0, 0, -361f);
		dlgObj.transform.localScale = Vector3.one;
		
		PresentFilterDialog dialog = dlgObj.GetComponent<PresentFilterDialog>();
		// The dialog reports back through OnCloseFilterDialog.
		dialog.Initialize(OnCloseFilterDialog);
	}

	/// <summary>フィルタ選択ダイアログを閉じるコールバック.</summary>
	private void OnCloseFilterDialog(bool isUpdatePage)
	{
		if (isUpdatePage)
		{
			// A changed filter refetches starting from page 1.
			this.PageMove(1);
		}
	}

	/// <summary>モード移行ボタンを押したときのコールバック.</summary>
	private void OnClickMigrateNewPresentBox(EX2D_Button button)
	{
		if (state != STATE.MAIN)
		{
			return;
		}

		// REQ blocks other handlers until the migration flow either returns to MAIN or leaves the
		// scene.
		this.state = STATE.REQ;
		this.RequestPresentMoveConfirm(OnCompleteMoveConfirm);
	}
	/// <summary>モード移行の確認リクエスト.</summary>
	private void RequestPresentMoveConfirm(Action<int, int, string> onComplete)
	{
		// The response is handled by OnCompleteMoveConfirm.
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		
		// バーストボックスモード移行確認リクエスト実行.
		networkRequestManager.RequestNewPresentBoxConfirm(AbstractNetworkAction.userId, OnCompleteMoveConfirm);
	}

	/// <summary>モード移行のステータス遷移説明リクエストのレスポンスハンドラ.</summary>
	private void OnCompleteMoveConfirm(int result, int moveStatus, string resultMsg)
	{
		// リクエスト失敗は共通エラーダイアログと復帰処理
		if (result < 0)
		{
			// Network failure. Answer 0 goes to the FATAL scene; any other answer retries the
			// confirm request. State stays REQ through the retry.
			SoundManager sm = SoundManager.GetInstance();
			sm.PlaySE(SoundManager.SE.Cancel);
			
			DialogManager dm = DialogManager.GetInstance();
			dm.InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO, result,
				(_result) => 
				{
					if (_result == 0)
					{ 
						// タイトルに戻す.
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL); 
					}
					else
					{
						// リトライ.
						this.RequestPresentMoveConfirm(OnCompleteMoveConfirm);
					}
				});
			return;
		}

		// 2:バーストボックスモード移行が進行中.
		bool isSuccess = (moveStatus == 2);
		// Status 2 leads to a two-button dialog showing the server message. Any other status shows
		// the OK error dialog and then returns to MAIN.
		if (isSuccess)
		{
			// 続行か中止を確認する.
			GameObject dlgObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/DialogL"));
			DialogManager dialog = DialogManager.GetInstance();
			dialog.SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_2, null, resultMsg);
			dialog.SetAutoDestroy(true);
			dialog.SetOnCloseCompleteDelegate((_result) =>
			{
				// はい.
				if (_result == 1)
				{
					// Yes starts the migration request. State stays REQ, because that path always
					// leaves the scene.
					this.RequestPresentMoveStart();
					return;
				}
				
				// いいえ.
				this.state = STATE.MAIN;
			});
		}
		else
		{
			// リクエスト失敗は共通エラーダイアログと復帰処理
			SoundManager sm = SoundManager.GetInstance();
			sm.PlaySE(SoundManager.SE.Cancel);

			DialogManager dm = DialogManager.GetInstance();
			dm.InvokeNetworkErrorDialog(
				DialogManager.TYPE_OK, result,
				(_result) => 
				{ 
					// Returns input control after the user acknowledges the error.
					this.state = STATE.MAIN;
				});
			return;
		}
	}

	/// <summary>モード移行のバーストアイテム取得リクエスト.</summary>
	private void RequestPresentMoveStart()
	{
		// The response goes to OnCompleteMoveStart.
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		// バーストボックスモード移行開始リクエスト実行.
		networkRequestManager.RequestNewPresentBoxMovingStart(AbstractNetworkAction.userId, OnCompleteMoveStart);
	}

	/// <summary>モード移行のバーストアイテム取得リクエストのレスポンスハンドラ.</summary>
	private void OnCompleteMoveStart(int result, int moveStatus, string moveStartText)
	{
		// リクエスト失敗は共通エラーダイアログとリセット処理
		if (result < 0 || moveStatus != 3)
		{
			// Any failure, or a status other than 3, goes straight to the FATAL scene without a
			// dialog.
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			return;
		}

		// 完了メッセージの後は回線リセット.
		GameObject dlgObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = DialogManager.GetInstance();
		dialog.SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_1, null, moveStartText);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((_result) => 
		{			
			// EXギミックのカメラをリセットする
			EX2D_GUIController.GetInstance().ResetGUICamera();
			// After the completion message closes, the GUI camera is reset and then the soft reset
			// scene is loaded.
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.SOFTWARE_RESET);
		});
	}
	
	#endregion

	#region messages
	
	/// <summary>
	/// リストを押したときのコールバック
	/// </summary>
	private void OnPressedList(int id, PresentData data)
	{
		if (state != STATE.MAIN) { return; }

		// NORMAL makes the next BuildPage keep the scroll position. The single id is kept in
		// present_array for a retry.
		type = TYPE.NORMAL;
		state = STATE.REQ;
		present_array = new long[]{data.id};
		RequestPresentAccept(present_array, OnPresentAcceptComplete);
		// The confirm sound plays after the request has been sent.
		SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);
	}
	
	/// <summary>
	/// まとめて受け取るボタンを押したときのコールバック
	/// </summary>
	private void OnPressedCollective(EX2D_Button button)
	{
		if (state != STATE.MAIN)
		{
			return;
		}
		
		// Uses the same list BuildPage displays, so only the rows currently held are accepted.
		ArrayList presentList = GameManager.GetInstance().GetPresentList();
		if (presentList == null || presentList.Count <= 0)
		{
			return;
		}
		
		ArrayList req_list = new ArrayList();
		int cardPresentCount = 0;
		for (int i = 0; i < presentList.Count; i ++)
		{
			PresentData data = (PresentData)presentList[i];
			req_list.Add(data.id);

			// カードバーストの計算
			if (data.type == 4)
			{
				cardPresentCount++;
			}
		}

		if (req_list.Count <= 0)
		{
			return;
		}
		
		GameObject dlgObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = DialogManager.GetInstance();
		dialog.SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_2, null, GameString.GetString("PRESENT_BOX_CONFIRM_ACCEPT"));
		dialog.SetAutoDestroy(true);
		// Nothing changes unless the user answers yes (1). Answering no leaves the state at MAIN.
		dialog.SetOnCloseCompleteDelegate((_result) => 
		{
			// はい
			if (_result == 1)
			{
				// The id array is built only after confirmation; type and state are set just
				// before the request.
				present_array = new long[req_list.Count];
				for (int i = 0, len = present_array.Length; i < len; i ++)
				{
					present_array[i] = (long)req_list[i];
				}
				
				type = TYPE.COLLECTIVE;
				state = STATE.REQ;
				RequestPresentAccept(present_array, OnPresentAcceptComplete);
			}
		});
	}

	/// <summary>
	/// 受け取りアクションAPI.
	/// </summary>
	/// <param name="present_array"></param>
	/// <param name="onComplete"></param>
	private void RequestPresentAccept(long[] present_array, NetworkRequestManager.PresentAcceptDelegate onComplete)
	{
		NetworkRequestManager network = NetworkRequestManager.GetInstance();

		// バーストボックスAPIは受け取りAPIが別途存在する.
		PlayersStatus playersStatus = PlayersStatus.I;
		// New-box mode uses a separate accept API. Both APIs report to the same callback.
		if (playersStatus.IsNewPresentBox)
		{
			network.RequestNewPresentBoxAccept(AbstractNetworkAction.userId, present_array, onComplete);
		}
		else
		{
			network.requestPresentAccept(AbstractNetworkAction.userId, present_array, onComplete);	
		}
	}
	
	/// <summary>
	/// 一個ずつ受け取ったときのコールバック
	/// </summary>
	private void OnPresentAcceptComplete(int result, ArrayList _presentAcceptList, ArrayList _lvUpList, string resultMessage)
	{
		// Network failure. RESULT_NO goes to the FATAL scene; any other answer retries with the
		// same present_array while the state stays REQ.
		if (result < 0)
		{
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);

			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO, result,
				(_result) =>
				{
					if (_result == DialogManager.RESULT_NO)
					{ // タイトルに戻す.
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL); }
					else
					{
						// リトライ.
						RequestPresentAccept(present_array, OnPresentAcceptComplete);
					}
				});
			
			
			return;
		}
		
		presentAcceptList = _presentAcceptList;
		lvUpList = _lvUpList;
		
		// 受け取り成功数をカウントする
		int accept_num = 0;
		// Only items with status 1 count as accepted.
		for (int i = 0; i < presentAcceptList.Count; i ++)
		{
			PresentAcceptData pad = (PresentAcceptData)presentAcceptList[i];
			if (pad.status != 1)
			{
				continue;
			}

			accept_num ++;
		}
		
		RESULT res;
		// The single-item statuses are checked before the counts. For multiple items the result is
		// SUCCESS, MULTI or ALL. Example: 3 items with 2 accepted gives ERROR_MULTI with a count
		// of 2. An empty list leaves the count at 0 and gives ERROR_ALL.
		if (presentAcceptList.Count == 1 && ((PresentAcceptData)presentAcceptList[0]).status == ERROR_CARD)
		{
			// カードがパンク
			res = RESULT.ERROR_CARD;
		}
		else if (presentAcceptList.Count == 1 && ((PresentAcceptData)presentAcceptList[0]).status == ERROR_CRYSTAL)
		{
			// クリスタルが満杯
			res = RESULT.ERROR_CRYSTAL;
		}
		else if (accept_num > 0)
		{
			if (accept_num == presentAcceptList.Count)
			{
				// すべて受け取り成功
				res = RESULT.SUCCESS;
			}
			else
			{
				// 一部受け取り失敗
				res = RESULT.ERROR_MULTI;
			}
		}
		else
		{
			// すべて受け取り失敗
			res = RESULT.ERROR_ALL;
		}

		m_resultMessage = resultMessage;
		AcceptComplete(accept_num, res);
	}
	
	private void AcceptComplete(int _accept_num, RESULT result)
	{
		m_acceptResult	= result;
		m_accept_num	= _accept_num;
		
		// Remaining presents are the total minus those accepted. New-box mode uses the filtered
		// total instead.
		int present_num = GameManager.I.GetPresentNum() - _accept_num;
		if (PlayersStatus.I.IsNewPresentBox)
		{
			present_num = GameManager.I.GetPresentFilterTotal() - _accept_num;
		}
		// Pages hold 10 items. Example: 21 remaining minus 1 accepted leaves 20, and (20-1)/10+1
		// gives 2 pages, so page 3 falls back to 2. With 0 left, C# integer division gives -1/10 =
		// 0, so there is 1 page.
		int pageMax = (present_num - 1) / 10 + 1;
		
		if (pageMax < page_now)
		{
			page_now = pageMax;
		}
		
		//	ページの戻り値（減った状態） //
		RequestPresentList(page_now, OnCompleteGetPresentListAfterAccept);
	}

	private void OnCompleteGetPresentListAfterAccept()
	{
		// Every error plays the cancel sound. Each dialog closes into OnPresentGetComplete, so any
		// level-ups are still shown.
		switch (m_acceptResult)
		{
		case RESULT.ERROR_CARD:
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_2, null, GameString.GetString("PRESENT_ERROR_CARD"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((_result) => 
			{
				// Yes goes to the card scene and skips both the level-up sequence and the rebuild.
				if (_result == DialogManager.RESULT_YES)
				{
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else
				{
					OnPresentGetComplete();
				}
			});
			break;
			
		case RESULT.ERROR_CRYSTAL:
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_1, null, GameString.GetString("PRESENT_ERROR_CRYSTAL"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((_result) => 
			{
				OnPresentGetComplete();
			});
			break;
			
		case RESULT.ERROR_MULTI:
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_1, null, string.Format(GameString.GetString("PRESENT_ERROR_MULTI"), m_accept_num));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((_result) => 
			{
				OnPresentGetComplete();
			});
			break;
			
		case RESULT.ERROR_ALL:
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_1, null, GameString.GetString("PRESENT_ERROR_ALL"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate((_result) => 
			{
				OnPresentGetComplete();
			});
			break;
			
			default:
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Good);
			// A single-row success shows no dialog and goes straight to the level-up step.
			if (type == TYPE.COLLECTIVE)
			{
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_1, null, string.Format(GameString.GetString("PRESENT_GET"), m_accept_num));
				DialogManager.GetInstance().SetAutoDestroy(true);
				DialogManager.GetInstance().SetOnCloseCompleteDelegate((_result) => 
				{
					OnPresentGetComplete();
				});
			}
			else
			{
				OnPresentGetComplete();
			}
			break;
		}
	}
	
	void OnShowLevelUpDialogComplete()
	{
        // With no server message, the menu returns to MAIN and rebuilds. Otherwise the message
        // dialog is shown first and does the same when it closes.
        if ((m_resultMessage == null) || (m_resultMessage == ""))
        {
            state = STATE.MAIN;
            BuildPage();
        }
        else
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_1, null, m_resultMessage);
            DialogManager.GetInstance().SetAutoDestroy(true);
            DialogManager.GetInstance().SetOnCloseCompleteDelegate((_result) =>
            {
                state = STATE.MAIN;
                BuildPage();
            });
        }
	}

	/// <summary>
	/// バースト受け取り完了処理
	/// </summary>
	private void OnPresentGetComplete()
	{
		LevelUp();
	}

	/// <summary>
	/// ゲーム内リザルトレベルアップの処理。
	/// </summary>

	void LevelUp()
	{
		// DIALOG blocks every handler until OnShowLevelUpDialogComplete sets MAIN.
		state = STATE.DIALOG;
		// With no level-ups, ShowLevelUpDialog opens no stat dialogs and completes immediately.
		if (lvUpList.Count <= 0)
		{
			ShowLevelUpDialog();
		}
		else
		{
			levelUpCollider.SetActive(true);
			Destroy(levelUpObject);
			levelUpObject = (GameObject)Instantiate(Resources.Load("Prefabs/Result/LevelUp"));
			levelUpObject.transform.parent = this.transform;
			levelUpObject.transform.localPosition = new Vector3(0, 0, levelUpCollider.transform.localPosition.z - 1f);
			levelUpObject.animation.Play();
			SoundManager.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp, false);
			
			// Read before StaminaView is synced, so this is true when the displayed stamina was
			// below the maximum.
			bool isRecoveredStamina = (PlayersStatus.GetInstance().StaminaView < PlayersStatus.GetInstance().MaxStamina);
			PlayersStatus.GetInstance().StaminaView = PlayersStatus.GetInstance().Stamina;
			TopMenuManager.GetInstance().RefreshTopMenu();
			// A 2-second dummy tween used only as a timer. It then calls ShowLevelUpDialog with
			// the stamina flag.
			iTween.ValueTo ( gameObject, iTween.Hash( 	"from", 0, 
														"to", 1, 
														"time", 2, 
														"onupdate", "dummy", 
														"oncomplete", "ShowLevelUpDialog", 
														"oncompleteparams", isRecoveredStamina) );
		}
	}
	
	void ShowLevelUpDialog(bool isRecoveredStamina = true)
	{
		if (levelUpObject != null)
		{
			Destroy(levelUpObject);
			levelUpObject = null;
		}
		levelUpCollider.SetActive(false);
		
		// レベル増加情報のダイアログ表示.
		int stamina = 0;
		int cost = 0;
		int follow = 0;
		// Sums the increases over every level gained. Example: entries with addBaseAction 1 and 2
		// produce one stamina dialog showing 3.
		foreach ( LevelData lData in lvUpList) {
			
			stamina	+= lData.addBaseAction;
			cost	+= lData.addDeckCostMax;
			follow	+= lData.addFollowMax;
		}

		if (stamina > 0)
		{
			string iMessage = string.Format(GameString.GetString("RESULT_LVUP_STAMINA"), stamina);
			// Each coroutine waits while DialogManager reports an open dialog, then opens its own.
			StartCoroutine(ShowDialog(iMessage));
		}
		if (cost > 0)
		{
			string iMessage = string.Format(GameString.GetString("RESULT_LVUP_DECK_COST"), cost);
			StartCoroutine(ShowDialog(iMessage));
		}
		if (follow > 0)
		{
			string iMessage = string.Format(GameString.GetString("RESULT_LVUP_FOLLOW"), follow);
			StartCoroutine(ShowDialog(iMessage));
		}
		
		// Only the charge dialog carries the completion callback. Without it, completion runs
		// right away.
		if (lvUpList.Count > 0 && isRecoveredStamina == true)
		{
			StartCoroutine(ShowDialog(GameString.GetString("RESULT_LVUP_CHARGE"), OnShowLevelUpDialogComplete));
		}
		else
		{
			OnShowLevelUpDialogComplete();
		}
	}

	/// <summary>
	/// Polls each frame with WaitForSeconds(0), first until no dialog is open, then until this
	/// dialog closes. The callback is cleared after its first call so it runs once.
	/// </summary>
	IEnumerator ShowDialog(string iMessage, OnShowDialogComplete oncomplete=null){
		bool onClicked = false;
		while (DialogManager.GetInstance().GetDialog() != null)
		{
			yield return new WaitForSeconds(0.0f);
		}
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.BUTTON_1, null, iMessage);
		DialogManager.GetInstance().SetAutoDestroy(true);
		DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) => {
			onClicked = true;
			if(oncomplete!=null)
			{
				oncomplete();
				oncomplete = null;
			}
		});
		// Holds the coroutine open until the close delegate above sets onClicked.
		while(onClicked==false) {
			yield return new WaitForSeconds(0.0f);
		}
		yield return 0;
	}

	void OnPressedArrowTop(EX2D_Button button)
	{
		PageMove(1);
	}

	/// <param name="target_page"></param>
	/// <param name="onComplete"></param>
	void RequestPresentList(int target_page, GameManager.OnRequestPresentListDelegate onComplete)
	{
		GameManager gameManager = GameManager.GetInstance();
		// 取得時の各種フィルタ設定を参照する為、取得タイミングで更新.
		PlayersStatus playersStatus = PlayersStatus.GetInstance();
		playersStatus.LoadPresentFilterSettings();

		// 新しいAPIで受信するか.
		if (playersStatus.IsNewPresentBox)
		{
			gameManager.requestNewPresentList(target_page, onComplete);
		}
		else
		{
			gameManager.requestPresentList(target_page, onComplete);
		}
	}

	void OnPressedArrowEnd(EX2D_Button button)
	{
		// Jumps to the last page according to GameManager's current page count.
		PageMove(GameManager.GetInstance().GetPresentPageMax());
	}

	void PageMove(int nextPage)
	{
		if (state != STATE.MAIN)
		{
			return;
		}

		// REQ blocks other input until the list arrives. page_now is updated before the response
		// comes back.
		state = STATE.REQ;
		page_now = nextPage;
		// Passing true makes BuildPage reset the scroll to the top.
		RequestPresentList(page_now, () => {
			state = STATE.MAIN;
			BuildPage(true);
		});
	}
	
	void OnPressedPageChangeDialog(EX2D_Button btn)
	{
		if(state != STATE.MAIN)
		{
			return;
		}
		BootPageChangeDialog();			
	}

	void BootPageChangeDialog()
	{
		PageChangeDialog dialog = 
		((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		
		dialog.transform.parent = this.transform;
		dialog.transform.localPosition = new Vector3(0,0,-430);
		dialog.transform.localScale = Vector3.one;
		
		PageChangeDialog.InitData data = new PageChangeDialog.InitData();
		data.curPage = page_now;
		// Digit count of the page maximum; for example, 125 pages gives 3.
		data.figureMax = GameManager.GetInstance().GetPresentPageMax().ToString().Length;
		data.pageMax = GameManager.GetInstance().GetPresentPageMax();
		data.pageMin = 1;
		data.isAutoClose = true;
		
		// Swiping is disabled while the dialog is open and re-enabled in its callback.
		EX2D_SwipeController.GetInstance().SetEnable(false, this.gameObject);
		
		dialog.Initialize(data, 
	        ( PageChangeDialog.Result _result, int _num ) =>
		{
			EX2D_SwipeController.GetInstance().SetEnable(true, this.gameObject);
			
			// Only an OK with a page other than the current one triggers a move.
			if( _result == PageChangeDialog.Result.OK && _num != page_now )
			{
				PageMove(_num);
			}
		});
	}
	
	#endregion
}
