/*
 * Drives the avatar grow-up screen. On Awake it moves the shared return button, then finds its UI
 * children by name and attaches board and footer components. The named board child is cloned into
 * a second board, so one board can be shown while the other is refilled. m_isActiveSubBoard picks
 * which board is shown. ChangeAvatar loads the hidden board, then a coroutine closes the shown
 * board, opens the other and flips the flag. Score, avatar and growth data are forwarded to the
 * footer or to the shown board, and static helpers place the completion effect and open a skill
 * result dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GrowUpAvatarSceneViewer : MonoBehaviour
{
	// prefab
	private static GameObject completeEffectPrefab = null;
	
	// CommonUI
	private exSprite m_commentText = null;
	private EX2D_Button m_skillInfoButton = null;
	private EX2D_Button m_ruleButton = null;
	
	// 成長アニメーションのボード
	private GrowUpAvatarBoard m_board = null;
	private GrowUpAvatarBoard m_subBoard = null;
	
	// footer
	private GrowUpAvatarSceneFooter m_footer = null;
	
	// 戻るボタンの位置
	private static readonly Vector3 LOCAL_POS_RETURN_BUTTON = new Vector3(-180,300,-10);
	
	// サブボードのゲームオブジェクト名
	private static readonly string SUB_BOARD_NAME = "SubBoard";
	
	// プレハブ化していないUI要素の名前
	private static readonly string NAME_COMMENT_TEXT_OBJECT = "COMMENT_TEXT";
	private static readonly string NAME_SKILL_INFO_BUTTON = "SKILL_INFO_BUTTON";
	private static readonly string NAME_RULE_BUTTON = "RULE_BUTTON";
	
	// プレハブ化しているUI要素の名前
	private static readonly string NAME_FOOTER_OBJECT = "FOOTER";
	private static readonly string NAME_BOARD_OBJECT = "AVATAR_BOARD";
	
	//////////////////////////
	// booleans
	//////////////////////////
	private bool m_isActiveSubBoard = true;
	
	private List<GrowUpAvatarButton> m_growUpAvatarButtonList2 = null;
	/// <summary>
	/// These hand the button id and callback to GrowUpAnimationCoroutine, which is started by name
	/// with no arguments; each new PlayGrowUpAnimation call overwrites both.
	/// </summary>
	private int m_animationButtonId = -1;
	private System.Action m_onCompleteGrowUpAnimation = null;
	
	public static void SetCompletePrefab(GameObject prefab)
	{
		completeEffectPrefab = prefab;
	}
	
	void Awake()
	{
		AlignReturnButtonPosition();
		
		InitializeAllUI();
	}
	
	private void AlignReturnButtonPosition()
	{
		EL_Singleton<EventExpansionSceneManager>.GetInstance().SetReturnButtonLocalPosition(LOCAL_POS_RETURN_BUTTON);
	}
	
	private void InitializeAllUI()
	{
		RegisterObjects();
	}
	
	private void RegisterObjects()
	{
		// Each reference is looked up only while it is still null, so a reference that is already
		// set is kept.
		if(m_commentText == null)
		{
			m_commentText = SafeFindChildWithAllAndGetComponent<exSprite>(gameObject, NAME_COMMENT_TEXT_OBJECT);
		}
		
		if(m_board == null)
		{
			GetBoardAndCreateSubBoard();
		}
		
		if(m_footer == null)
		{
			// The footer behaviour is added at runtime rather than fetched; if no FOOTER child is
			// found the field stays null, which the footer setters below check for.
			m_footer =  SafeFindChildWithAllAndAddComponent<GrowUpAvatarSceneFooter>(gameObject, NAME_FOOTER_OBJECT);
		}
		
		if(m_skillInfoButton == null)
		{
			m_skillInfoButton = SafeFindChildWithAllAndGetComponent<EX2D_Button>(gameObject, NAME_SKILL_INFO_BUTTON);
		}
		
		if(m_ruleButton == null)
		{
			m_ruleButton = SafeFindChildWithAllAndGetComponent<EX2D_Button>(gameObject, NAME_RULE_BUTTON);
		}
	}
	
	//////////////////////////
	// Board
	//////////////////////////
	
	private GrowUpAvatarBoard GetActiveBoard()
	{
		if(m_isActiveSubBoard)
		{
			return m_subBoard;
		}
		else
		{
			return m_board;
		}
	}
	
	/// <summary>
	/// Mirror of GetActiveBoard: with the flag true it returns m_board, and with it false it
	/// returns m_subBoard.
	/// </summary>
	private GrowUpAvatarBoard GetInActiveBoard()
	{
		if(!m_isActiveSubBoard)
		{
			return m_subBoard;
		}
		else
		{
			return m_board;
		}
	}
	
	private void GetBoardAndCreateSubBoard()
	{
		GameObject obj = gameObject.FindChildWithAll(NAME_BOARD_OBJECT);
		
		// The clone is made before the original gets its GrowUpAvatarBoard because Instantiate
		// copies components; in the other order, the copy would end up with two board components
		// once CreateSubBoard adds its own.
		m_subBoard = CreateSubBoard(obj);
		m_board = obj.AddComponent<GrowUpAvatarBoard>();
	}
	
	private GrowUpAvatarBoard CreateSubBoard(GameObject obj)
	{
		GameObject copyObj = (GameObject)Instantiate(obj);
		// The copy joins the original's parent under the name SubBoard, and its local position is
		// shifted by the original's world position.
		copyObj.transform.parent = obj.transform.parent;
		copyObj.name = SUB_BOARD_NAME;
		copyObj.transform.localPosition += obj.transform.position;

		return copyObj.AddComponent<GrowUpAvatarBoard>();
	}
	
	/// <summary>
	/// Returns null when no child named key is found; otherwise it returns that child's T
	/// component, which can itself be null.
	/// </summary>
	public static T SafeFindChildWithAllAndGetComponent<T>(GameObject obj, string key) where T : Component
	{
		GameObject target = obj.FindChildWithAll(key);
		if(target == null)
		{
			return null;
		}
		return target.GetComponent<T>();
	}
	
	/// <summary>
	/// Same lookup as above, but it adds a new T to the found child instead of fetching one.
	/// </summary>
	public static T SafeFindChildWithAllAndAddComponent<T>(GameObject obj, string key) where T : Component
	{
		GameObject target = obj.FindChildWithAll(key);
		if(target == null)
		{
			return null;
		}
		return target.AddComponent<T>();
	}
	
	public void InitializeBoardAnimation()
	{
		// ボードを開けておく
		GetActiveBoard().Open(null);
		
		// もう片方は必ず閉じる
		GetInActiveBoard().gameObject.SetActive(false);
	}
	
	//////////////////////////
	// Buttons
	//////////////////////////
	
	// 操作を許可・無効化する
	public void SetEnableAllButtons(bool flag)
	{
		// Both boards are toggled whichever one is shown; unlike the footer setters, this method
		// does no null checks.
		m_board.SetEnableAllButtons(flag);
		m_subBoard.SetEnableAllButtons(flag);
		
		m_footer.SetAllChangeButtonEnabled(flag);
		
		m_skillInfoButton.ButtonEnable = flag;
		m_ruleButton.ButtonEnable = flag;
	}
	
	// 成長用ボタンの遷移先を決定する
	public void SetDelegate2GrowUpButtons(GrowUpAvatarButton.OnPushedDelegate dlgt)
	{
		m_board.SetGrowUpButtonDelegate(dlgt);
		m_subBoard.SetGrowUpButtonDelegate(dlgt);
	}
	
	// 成長用のボタンのステータスをセットする
	public void SetGrowUpData2Buttons(List<AvatarData.GrowthData> growthList)
	{
		// Only the shown board gets the data; the hidden board is filled by ChangeAvatar just
		// before it is swapped in.
		GetActiveBoard().SetGrowUpData(growthList);
	}
	
	//////////////////////////
	// Footer
	//////////////////////////
	
	// スコアを設定する
	public void SetScore(int score)
	{
		if(m_footer == null)
		{
			return;
		}
		
		m_footer.SetScore(score);
	}
	
	// アバターを選択する
	public void SetAvatar(AvatarData.AvatarId id)
	{
		if(m_footer == null)
		{
			return;
		}
		
		m_footer.SetAvatar(id);
	}
	
	// 全てのアバター選択できるようにする
	public void InitializeChangeCharaButton(List<AvatarData> avatarDataList, GrowUpAvatarChangeCharaButton.OnPushedDelegate dlgt)
	{
		if(m_footer == null)
		{
			return;
		}
		
		m_footer.InitializeChangeCharaButton(avatarDataList, dlgt);
	}
	
	//////////////////////////
	// Animation
	//////////////////////////
	
	// アバターのバナーを初期化する
	public void InitializeAvatarBoard(AvatarData data)
	{
		m_footer.SetAvatar(data.id);
		
		GrowUpAvatarBoard board = GetActiveBoard();
		board.SetGrowUpData(data.growthList);
		board.Open(null);
		
		
		// もう片方は必ずボタンを無効化しながら一応作っておく
		GrowUpAvatarBoard inActiveBoard = GetInActiveBoard();
		inActiveBoard.SetActiveAllButtonEffect(false);
	}
	
	// アバターを変更する
	public void ChangeAvatar(AvatarData data)
	{
		m_footer.SetAvatar(data.id);
		
		// The new data goes to the hidden board, so the shown board keeps its content while it
		// closes.
		GrowUpAvatarBoard board = GetInActiveBoard();
		board.SetGrowUpData(data.growthList);
		
		SwapBoard();
	}
	
	// ボードを入れ替える
	private void SwapBoard()
	{
		StartCoroutine("SwapAnimation");
	}
	
	// ボード入れ替え用のコルーチン
	private IEnumerator SwapAnimation()
	{
		// Input stays disabled for the whole swap and is re-enabled only after the second
		// animation ends.
		SetEnableAllButtons(false);
		
		// Each board's completion callback clears animated, and the loops yield one frame at a
		// time until it does, so the close finishes before the open starts.
		bool animated = true;
		
		// 現在表示しているボードを閉じる
		GetActiveBoard().Close((() => animated = false));
		while(animated)
		{
			yield return null;
		}
		
		animated = true;
		// 非表示の方のボードを開く
		GetInActiveBoard().Open((() => animated = false));
		while(animated)
		{
			yield return null;
		}
		
		SetEnableAllButtons(true);
		
		// フラグ反転
		m_isActiveSubBoard = !m_isActiveSubBoard;
	}
	
	//////////////////////////
	// Effect
	//////////////////////////
	public void PlayCompleteEffect()
	{
		if(completeEffectPrefab == null)
		{
			return;
		}
		
		// Each call adds a new effect instance at this object's origin; nothing here removes it.
		GameObject obj = (GameObject)Instantiate(completeEffectPrefab);

		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
	}
	
	// 育成時のアニメーションを再生し
	public void PlayGrowUpAnimation(int buttonId, System.Action onComplete)
	{
		m_animationButtonId = buttonId;
		m_onCompleteGrowUpAnimation = onComplete;

		StartCoroutine("GrowUpAnimationCoroutine");
	}
	
	private IEnumerator GrowUpAnimationCoroutine()
	{
		// Waits as many seconds as PlayGrowUpEffect returns for the stored button id on the shown
		// board, then runs the stored callback.
		yield return new WaitForSeconds(GetActiveBoard().PlayGrowUpEffect(m_animationButtonId));
		
		m_onCompleteGrowUpAnimation();
	}
	
	//////////////////////////
	// dialogs
	//////////////////////////
	public static void ShowAwakeInfoDialog(SkillData skillData, string dialogText, string dialogHeader, System.Action<int> onCloseCompleteDelegate, bool enableTap = false,  int dialogType = 1)
	{
		//----------------------
		// 開き処理
		//----------------------
		const string PREFAB_PATH 	= "Prefabs/Area/Event/UHG/AreaAwakeFacilityImproveResultDialog";	// ダイアログPrefabのパス
		// Each call creates a new dialog instance from the Resources prefab.
		GameObject obj 				= (GameObject)Instantiate(Resources.Load(PREFAB_PATH));
		if (obj == null) {
			return;
		}

		AreaAwakeFacilityImproveResultDialog dialog = obj.GetComponent<AreaAwakeFacilityImproveResultDialog>();
		if (dialog == null) {
			return;
		}
		
		
		// The single skill is wrapped in a one-element list to match the setup method's list
		// parameter.
		List<SkillData> list = new List<SkillData>();
		list.Add(skillData);
		
		dialog.SetupAreaAwakeFacilityImproveDialog(list,
		                                           dialogText,
		                                           dialogHeader,
		                                           enableTap,
		                                           dialogType);
		
		// ダイアログが閉じた時のデリゲート
		dialog.SetOnCloseCompleteDelegate(onCloseCompleteDelegate);
		
		// 開く
		dialog.Open();
		
		// Only type 2 has its yes and no buttons prepared, after Open has run; other types leave
		// the prefab's buttons untouched.
		if(dialogType == 2)
		{
			InitializeButton(dialog.gameObject, "ButtonYes");
			InitializeButton(dialog.gameObject, "ButtonNo");
		}
	}
	
    /// <summary>
    /// Sets the button's local z to 0 while keeping x and y, and makes the dialog object its
    /// callback target; a missing child is skipped.
    /// </summary>
    private static void InitializeButton(GameObject dialogObject, string buttonName)
	{
		GameObject button = dialogObject.FindChildWithAll(buttonName);
		if(button == null)
		{
			return;
		}
		
		Vector3 pos = button.transform.localPosition;
		pos.z = 0;
		button.transform.localPosition = pos;
		
		EX2D_Button evtButton = button.GetComponent<EX2D_Button>();
		evtButton.CallBackClass = dialogObject;		
	}
}
