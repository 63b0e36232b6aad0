/*
 * Drives the quest list header: one shared background, a sub-mission toggle button with its center
 * icons, a difficulty switch button with a fader, and an optional clear-deck controller. Awake
 * hides all of them, and the Setup methods show them again. The background stays visible while
 * either the sub-mission button or the switch button is active. A chosen difficulty goes to the
 * caller's callback first and then recolors the background. The clear-deck controller is created
 * only by SetupClearDeckButton, so clear-deck requests must come after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SUBMISSION_MODE = Consts.SUBMISSION_MODE;
using System;

public class QuestListMenu : MonoBehaviour
{
	/// <summary>
	/// Called after each toggle with the sub-mission mode that has just been chosen.
	/// </summary>
	public delegate void ToggleSubMissionButtonCallback(SUBMISSION_MODE displaySubMissionMode);	

	public delegate void OnPressClearDeckButton();

	/*----------------------------------------
        Menber
    ----------------------------------------*/
	[SerializeField]
	protected GameObject m_BG;
	[SerializeField]
	protected GameObject m_SubMissionInfoButton;
	[SerializeField]
	protected SwitchModeButton m_SwitchModeButton;
	[SerializeField]
	protected GameObject m_Fader;
	[SerializeField]
	protected GameObject[] m_centerIcons;
	
	private QuestListClearDeckController m_clearDeckCtl;
	private ToggleSubMissionButtonCallback m_ToggleSubMissionButtonCallback;
	/// <summary>
	/// Used directly as an index into m_centerIcons, so its integer value must stay below the
	/// length of that array.
	/// </summary>
	private SUBMISSION_MODE m_displaySubMissionMode;

	private void Awake()
	{
		// Every piece starts hidden, and only the Setup and SetActive calls show them again.
		m_BG.SetActive( false );
		m_SubMissionInfoButton.SetActive( false );
		m_SwitchModeButton.gameObject.SetActive( false );
		m_Fader.SetActive( false );
		foreach (var item in m_centerIcons) {
			item.SetActive( false );
		}
	}

	private void OnPressedFader( EX2D_Button button )
	{
	}

	private void SwitchTextureColorByMode( DifficultyMode mode )
	{
		if ( m_BG == null ) {
			return;
		}
		
		exSprite sprite = m_BG.GetComponent<exSprite>();
		if ( sprite == null ) {
			return;
		}
		
		// The color table is indexed by the enum's integer value, so it needs an entry for every
		// DifficultyMode. Commit applies the new color to the sprite.
		Color color = DifficultyOption.QUEST_LIST_BG_TEX_COLOR[(int)mode];
		sprite.color = color;
		sprite.Commit();
	}

	/// <summary>
	/// Besides storing the callback, this shows the background and makes the first center icon the
	/// only visible one.
	/// </summary>
	public void SetupSubMissionInfoButton(ToggleSubMissionButtonCallback callback)
	{
		m_ToggleSubMissionButtonCallback = callback;
		m_SubMissionInfoButton.SetActive( true );
		m_BG.SetActive( true );
		ResetCenterIcon();
	}

	public void ResetCenterIcon()
	{
		foreach(var item in m_centerIcons)
		{
			item.SetActive( false );
		}
		if(m_centerIcons != null && m_centerIcons[0] != null)
		{
			m_centerIcons[0].SetActive( true );
		}
	}
	
	public void SetDisplaySubMissionMode( SUBMISSION_MODE displaySubMissionMode )
	{
		m_displaySubMissionMode = displaySubMissionMode;
	}
	
	public SUBMISSION_MODE GetDisplaySubMissionMode()
	{
		return m_displaySubMissionMode;
	}

	public void SetActiveSubMissionInfoButton( bool isActive )
	{
		m_SubMissionInfoButton.SetActive( isActive );
		// The background is hidden only when the switch button is hidden as well.
		if ( !isActive && !m_SwitchModeButton.gameObject.activeSelf ) {
			m_BG.SetActive( false );
		}
		else {
			m_BG.SetActive( true );
		}
	}

	private void OnToggleSubMissionButton( EX2D_Button button )
	{

		// The old icon is hidden before the mode moves on, so only one icon shows at a time.
		m_centerIcons[(int)m_displaySubMissionMode].SetActive(false);
		// 報酬情報が表示可能かチェック
		if (CheckCanShowSubmissionReward())
		{
			// When rewards can be shown, the mode cycles through 0, 1 and 2, so mode 2 goes to
			// (2+1)%3 = 0. Otherwise it cycles through 0 and 1 only, so 1 goes to 0, and a
			// leftover 2 goes to (2+1)%2 = 1.
			m_displaySubMissionMode = (SUBMISSION_MODE)(((int)m_displaySubMissionMode+1) % 3);
		}
		else
		{
			m_displaySubMissionMode = (SUBMISSION_MODE)(((int)m_displaySubMissionMode+1) % 2);
		}
		m_centerIcons[(int)m_displaySubMissionMode].SetActive(true);

		if ( m_ToggleSubMissionButtonCallback != null ) {
			m_ToggleSubMissionButtonCallback( m_displaySubMissionMode );
		}
	}

	// サブミッションの報酬情報が表示可能かチェック
	private bool CheckCanShowSubmissionReward()
	{
		GameManager gameMgr    = GameManager.GetInstance();
		Dictionary<DifficultyMode, ArrayList> questDataDictByMode = gameMgr.GetQuestDataDictByMode();
		// Picks the quest list for the current difficulty. The dictionary indexer throws if that
		// difficulty has no entry.
		ArrayList arrayList = questDataDictByMode[gameMgr.GetCurrentDifficultyMode()];

		// Starts at true and ANDs in each quest's flag, so one quest that can't show rewards makes
		// the result false. An empty list gives true.
		bool canShowSubmissionReward = true;
		foreach (QuestData questData in arrayList)
		{
			canShowSubmissionReward &= questData.isCanShowSubmissionReward;
		}
		return canShowSubmissionReward;
	}

	public void SetupSwitchModeButton(
		DifficultyMode selectedMode,DifficultyMode[] availableModes,SwitchModeButton.OnOpenedCallback openedCallback,SwitchModeButton.OnSelectedCallback selectedCallback,SwitchModeButton.Direction direction = SwitchModeButton.Direction.UP
		)
	{

		m_SwitchModeButton.gameObject.SetActive( true );
		m_SwitchModeButton.MenuDirection = direction;
		m_SwitchModeButton.SetToggleMenuCallback( OnToggleMenu );
		// Wraps the caller's callback so the background is recolored after the caller has handled
		// the new mode.
		SwitchModeButton.OnSelectedCallback newCallback = (newMode) =>
		{
			selectedCallback( newMode );
			SwitchTextureColorByMode( newMode );
		};

		bool isPossibleSwitch = m_SwitchModeButton.Setup( selectedMode, availableModes, openedCallback, newCallback );

		// The background is recolored and shown only when Setup reports that switching is
		// possible.
		if ( isPossibleSwitch == true ) {
			SwitchTextureColorByMode( selectedMode );
			m_BG.SetActive( true );
		}
	}

	/// <summary>
	/// Same steps as the overload above, but isForceActive is also passed on to Setup.
	/// </summary>
	public void SetupSwitchModeButton(
		DifficultyMode selectedMode,DifficultyMode[] availableModes, SwitchModeButton.OnOpenedCallback openedCallback, SwitchModeButton.OnSelectedCallback selectedCallback, 
		SwitchModeButton.Direction direction, bool isForceActive
		)
	{
		
		m_SwitchModeButton.gameObject.SetActive( true );
		m_SwitchModeButton.MenuDirection = direction;
		m_SwitchModeButton.SetToggleMenuCallback( OnToggleMenu );
		SwitchModeButton.OnSelectedCallback newCallback = (newMode) =>
		{
			selectedCallback( newMode );
			SwitchTextureColorByMode( newMode );
		};
		
		bool isPossibleSwitch = m_SwitchModeButton.Setup( selectedMode, availableModes, openedCallback, newCallback, isForceActive );
		
		if ( isPossibleSwitch == true ) {
			SwitchTextureColorByMode( selectedMode );
			m_BG.SetActive( true );
		}
	}

	public void SetActiveSwitchModeButton( bool isActive )
	{
		m_SwitchModeButton.gameObject.SetActive( isActive );
		if ( !isActive && !m_SubMissionInfoButton.activeSelf ) {
			m_BG.SetActive( false );
		}
		else {
			m_BG.SetActive( true );
		}
	}

	public bool SwitchModeDisplay( DifficultyMode newMode )
	{
		// The background is recolored only when the switch button accepts the mode, and that same
		// result is returned.
		bool isSwicthModeSharacter = m_SwitchModeButton.SwitchMode( newMode );
		if ( isSwicthModeSharacter ) {
			SwitchTextureColorByMode( newMode );
			return true;
		}
		return false;
	}

	public void ResetModeOpened()
	{
		if ( m_SwitchModeButton != null ) {
			m_SwitchModeButton.ResetModeOpened();
		}
	}
	
	/// <summary>
	/// The fader is visible exactly while the mode menu is open.
	/// </summary>
	private void OnToggleMenu( bool isOpen )
	{
		if ( isOpen ) {
			m_Fader.SetActive( true );
		}
		else {
			m_Fader.SetActive( false );
		}
	}

	public void SetupClearDeckButton( Action _switchButton, Action<bool> _onPressCleardeck,QuestListClearDeckController.CheckCurrentButtonStateDelegate _checkButtonStateDelegate )
	{
		PlayersStatus _playersStatus = PlayersStatus.GetInstance();
		// A closed clear-deck status creates nothing and leaves the controller as it was.
		if ( _playersStatus.clearDeckStatus == PlayersStatus.ClearDeckStatus.CLOSE ) {
			return;
		}

		// コントローラーの生成
		if(m_clearDeckCtl == null)
		{
			// The controller is built from the prefab once and then reused, so later calls only
			// initialize it again. If loading fails, it stays null and SetActiveClearDeckButton
			// does nothing.
			GameObject instance = Instantiate( Resources.Load( "Prefabs/ClearDeck/QuestListClearDeckController" ) ) as GameObject;
			if ( instance == null ) {
				return;
			}

			m_clearDeckCtl = instance.GetComponent<QuestListClearDeckController>();
			Transform controllerTransform = m_clearDeckCtl.gameObject.transform;
			controllerTransform.parent = gameObject.transform;
			controllerTransform.InitTransform();
		}
		m_clearDeckCtl.Initialize(_switchButton,_onPressCleardeck,_checkButtonStateDelegate);
		// The button starts hidden until SetActiveClearDeckButton(true) is called.
		m_clearDeckCtl.showButton.SetActive(false);
	}

	public void RequestClearDeckByQuest( QuestData questData, bool isArea = false )
	{
		m_clearDeckCtl.RequestClearDeck(questData, isArea);
	}

	public void SetActiveClearDeckButton(bool active)
	{
		if(m_clearDeckCtl != null)
		{
			m_clearDeckCtl.showButton.SetActive( active );
			// The button is refreshed after each visibility change.
			m_clearDeckCtl.RefreshButton();
		}
	}
}
