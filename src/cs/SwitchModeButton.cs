/*
 * A difficulty-mode picker: one button face shows the current mode, and pressing it unfolds a menu
 * of the allowed modes by scaling it with iTween along a configured axis. Callers run Setup with
 * the current mode, the allowed modes and callbacks. Setup first resets every face and menu item
 * through Initialize and sorts the modes. It then either leaves the picker inert or lays out the
 * menu. Button and menu-item presses flow through OnButtonPressed and OnModeSelected, which toggle
 * m_MenuOpened, swap the visible face through SwitchMode and fire the opened, selected and toggle
 * callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwitchModeButton : MonoBehaviour {

	/// <summary>
	/// The side the menu unfolds toward; it also decides whether SortModeArray reverses the order
	/// and which scale axis OpenMenu and CloseMenu tween.
	/// </summary>
	public enum Direction {
		UP,
		RIGHT,
		DOWN,
		LEFT
	}
	
	[SerializeField]
	public Direction MenuDirection = Direction.DOWN;
	[SerializeField]
	public int MenuItemHeight = 50;
	[SerializeField]
	public int MenuItemWidth = 85;
	[SerializeField]
	public int ButtonHeight = 50;
	[SerializeField]
	public int ButtonWidth = 100;

	[SerializeField]
	protected GameObject	m_Button;
	[SerializeField]
	protected GameObject	m_ButtonEasy;
	[SerializeField]
	protected GameObject	m_ButtonNormal;
	[SerializeField]
	protected GameObject	m_ButtonHard;
	[SerializeField]
	protected GameObject	m_ButtonExtra;
	
	[SerializeField]
	protected GameObject	m_Menu;
	[SerializeField]
	protected GameObject	m_MenuEasy;
	[SerializeField]
	protected GameObject	m_MenuNormal;
	[SerializeField]
	protected GameObject	m_MenuHard;
	[SerializeField]
	protected GameObject	m_MenuExtra;

	/// <summary>
	/// True between OpenMenu and CloseMenu; OnButtonPressed and ResetModeOpened read it to decide
	/// whether to close.
	/// </summary>
	private bool			m_MenuOpened;
	private DifficultyMode	m_SelectedMode;
	/// <summary>
	/// Allowed modes in display order, assigned only by Setup; while null, IsEnableMode rejects
	/// every mode, so SwitchMode returns false.
	/// </summary>
	private DifficultyMode[] m_EnableModes;

	public delegate void	OnOpenedCallback(DifficultyMode selectedMode);
	private OnOpenedCallback	m_OpenedCallback;
	public delegate void	OnSelectedCallback(DifficultyMode selectedMode);
	private OnSelectedCallback	m_SelectedCallback;
	public delegate void	ToggleMenuCallback(bool isOpen);
	private ToggleMenuCallback	m_ToggleMenuCallback;


	/// <summary>
	/// Hides every face and menu item, disables the button component and collapses the menu to zero
	/// on both X and Y, so nothing shows until Setup turns on what the allowed modes need.
	/// </summary>
	public void Initialize() {
		m_Button.GetComponent<EX2D_Button>().enabled = false;
		m_ButtonEasy.SetActive(false);
		m_ButtonNormal.SetActive(false);
		m_ButtonHard.SetActive(false);
		m_ButtonExtra.SetActive(false);
		
		m_MenuEasy.SetActive(false);
		m_MenuNormal.SetActive(false);
		m_MenuHard.SetActive(false);
		m_MenuExtra.SetActive(false);
		
		m_MenuOpened = false;
		m_Menu.transform.localScale = new Vector3(0f, 0f, 1f);
	}
	
	public bool Setup(DifficultyMode selectedMode, DifficultyMode[] enableModes, OnOpenedCallback openedCallback, OnSelectedCallback selectedCallback) {
		bool returnFlag = true;

		m_SelectedMode = selectedMode;
		m_EnableModes = SortModeArray(enableModes);
		m_OpenedCallback = openedCallback;
		m_SelectedCallback = selectedCallback;
		
		Initialize();
		// With zero or one allowed mode there is no menu to open. An Easy selection hides its face
		// as well and returns false, telling the caller that nothing is shown.
		if (m_EnableModes.Length <= 1) {
			m_Button.GetComponent<EX2D_Button>().enabled = false;

			if ( m_SelectedMode == DifficultyMode.Easy ) {
				GetButtonObjectByMode(m_SelectedMode).SetActive(false);
				returnFlag = false;
			} else {
				GetButtonObjectByMode(m_SelectedMode).SetActive(true);
			}
			return returnFlag;
		}
		
		m_Button.GetComponent<EX2D_Button>().enabled = true;
		GetButtonObjectByMode(m_SelectedMode).SetActive(true);
		SetupMenu();
		return returnFlag;
	}

	public bool Setup(DifficultyMode selectedMode, DifficultyMode[] enableModes,
		OnOpenedCallback openedCallback, OnSelectedCallback selectedCallback,
		bool isForceActive) {
		bool returnFlag = true;

		m_SelectedMode = selectedMode;
		m_EnableModes = SortModeArray(enableModes);
		m_OpenedCallback = openedCallback;
		m_SelectedCallback = selectedCallback;

		Initialize();
		// Unlike the first overload, this branch is taken only for exactly one allowed mode, so an
		// empty list falls to the else branch and enables the button. isForceActive set to true
		// keeps the Easy face visible instead of hiding it.
		if (m_EnableModes.Length == 1) {
			m_Button.GetComponent<EX2D_Button>().enabled = false;
			// This tests the caller's unsorted array, which can still hold duplicates. For
			// example, {Hard, Hard} sorts to one mode, so the button component is disabled, but
			// the length-2 original is not grayed out.
			if (enableModes == null || enableModes.Length == 1) {
				SetSwitchModeButtonEnable(false);
			}

			if (isForceActive == false) {
				if (m_SelectedMode == DifficultyMode.Easy) {
					GetButtonObjectByMode (m_SelectedMode).SetActive (false);
					returnFlag = false;
					return returnFlag; //ステージ選択画面の切り替えボタン(ボス/EXTRA)が表示されない。
				}
			}
		} else {
			m_Button.GetComponent<EX2D_Button>().enabled = true;
			SetSwitchModeButtonEnable(true);
		}
		GetButtonObjectByMode(m_SelectedMode).SetActive(true);
		SetupMenu();
		return returnFlag;
	}

	/// <summary>
	/// Rebuilds the list in Easy, Normal, Hard, Extra order, which drops duplicates and any other
	/// value. DOWN and LEFT then reverse it. Because index 0 sits nearest the button in SetupMenu,
	/// harder modes end up higher or further right in every direction: {Easy, Hard} with DOWN
	/// becomes {Hard, Easy}, which puts Hard at y -50 and Easy at y -100.
	/// </summary>
	private DifficultyMode[] SortModeArray(DifficultyMode[] originalArray) {
		if (originalArray == null || originalArray.Length == 0) {
			return new DifficultyMode[0];
		}

		List<DifficultyMode> sortedList = new List<DifficultyMode>();
		if (System.Array.IndexOf(originalArray, DifficultyMode.Easy) >= 0) {
			sortedList.Add(DifficultyMode.Easy);
		}
		if (System.Array.IndexOf(originalArray, DifficultyMode.Normal) >= 0) {
			sortedList.Add(DifficultyMode.Normal);
		}
		if (System.Array.IndexOf(originalArray, DifficultyMode.Hard) >= 0) {
			sortedList.Add(DifficultyMode.Hard);
		}
		if (System.Array.IndexOf(originalArray, DifficultyMode.Extra) >= 0) {
			sortedList.Add(DifficultyMode.Extra);
		}
		if (MenuDirection == Direction.DOWN || MenuDirection == Direction.LEFT) {
			sortedList.Reverse();
		}
		return sortedList.ToArray();
	}
	
	// 利用可能なモードか判定
	private bool IsEnableMode(DifficultyMode mode) {
		if (m_EnableModes == null || System.Array.IndexOf(m_EnableModes, mode) < 0) {
			return false;
		}
		return true;
	}
	// move new mode 
	public bool SwitchMode(DifficultyMode newMode) {
		if (IsEnableMode(newMode) == false) {
			// 利用可能ではないため、変更なし
			return false;
		}
		
		if (m_SelectedMode == newMode) {
			// 変更なし
			return true;
		}
		
		GetButtonObjectByMode(m_SelectedMode).SetActive(false);
		GetButtonObjectByMode(newMode).SetActive(true);
		m_SelectedMode = newMode;
		return true;
	}

	
	/// <summary>
	/// Each press toggles the menu. The opened callback fires only when opening, and it receives
	/// the mode that is current at that moment.
	/// </summary>
	private void OnButtonPressed(EX2D_Button button) {
		if (m_MenuOpened) {
			CloseMenu();
			return;
		}
		OpenMenu();
		if (m_OpenedCallback != null) {
			m_OpenedCallback(m_SelectedMode);
		}
	}
	
	/// <summary>
	/// Any mode other than Easy, Hard or Extra maps to the Normal face; GetMenuObjectByMode uses
	/// the same mapping.
	/// </summary>
	private GameObject GetButtonObjectByMode(DifficultyMode mode) {
		switch (mode) {
		case DifficultyMode.Easy:
			return m_ButtonEasy;
		case DifficultyMode.Hard:
			return m_ButtonHard;
		case DifficultyMode.Extra:
			return m_ButtonExtra;
		default:
			return m_ButtonNormal;
		}
	}
	
	public void SetToggleMenuCallback(ToggleMenuCallback callback) {
		m_ToggleMenuCallback = callback;
	}

	/// <summary>
	/// Closes only when open, so the toggle callback is not sent false a second time.
	/// </summary>
	public void ResetModeOpened(){
		if (m_MenuOpened) {
			CloseMenu ();
		}
	}

	#region Menu item
	
	/// <summary>
	/// Choosing the already current mode still closes the menu and fires the selected callback,
	/// because SwitchMode returns true. A mode that is not allowed leaves the menu open and fires
	/// nothing.
	/// </summary>
	private void OnModeSelected(EX2D_Button button, DifficultyMode selectedMode) {
		if (SwitchMode(selectedMode) == false) {
			return;
		}
		
		CloseMenu();
		if (m_SelectedCallback != null) {
			m_SelectedCallback(selectedMode);
		}
	}
	
	private void OnEasySelected(EX2D_Button button) {
		OnModeSelected(button, DifficultyMode.Easy);
	}
	
	private void OnNormalSelected(EX2D_Button button) {
		OnModeSelected(button, DifficultyMode.Normal);
	}
	
	private void OnHardSelected(EX2D_Button button) {
		OnModeSelected(button, DifficultyMode.Hard);
	}
	
	private void OnExtraSelected(EX2D_Button button) {
		OnModeSelected(button, DifficultyMode.Extra);
	}
	
	#endregion

	#region Control Menu
	
	/// <summary>
	/// Only the unfolding axis is tweened, from the zero left by SetupMenu or CloseMenu up to 1
	/// over half a second; the other axis stays at 1. The toggle callback fires immediately, not
	/// when the tween finishes.
	/// </summary>
	private void OpenMenu() {
		m_MenuOpened = true;

		switch (MenuDirection) {
		case Direction.UP:
		case Direction.DOWN:
			iTween.ScaleTo(m_Menu, iTween.Hash("time", 0.5f, "y", 1.0f, "islocal", true));
			break;
		case Direction.RIGHT:
		case Direction.LEFT:
			iTween.ScaleTo(m_Menu, iTween.Hash("time", 0.5f, "x", 1.0f, "islocal", true));
			break;
		}
		if (m_ToggleMenuCallback != null) {
			m_ToggleMenuCallback(true);
		}
	}
	
	private void CloseMenu() {
		switch (MenuDirection) {
		case Direction.UP:
		case Direction.DOWN:
			iTween.ScaleTo(m_Menu, iTween.Hash("time", 0.5f, "y", 0.0f, "islocal", true));
			break;
		case Direction.RIGHT:
		case Direction.LEFT:
			iTween.ScaleTo(m_Menu, iTween.Hash("time", 0.5f, "x", 0.0f, "islocal", true));
			break;
		}
		m_MenuOpened = false;
		if (m_ToggleMenuCallback != null) {
			m_ToggleMenuCallback(false);
		}
	}
	
	private void SetupMenu() {
		Vector3 menuScale = m_Menu.transform.localScale;
		menuScale.y = 0f;
		m_Menu.transform.localScale = menuScale;
		
		// Item i is placed (i + 1) item lengths from the button along MenuDirection, at z -1. With
		// MenuItemHeight 50 and DOWN, the items sit at y -50, -100 and so on.
		for (int i = 0; i < m_EnableModes.Length; i++) {
			DifficultyMode mode = m_EnableModes[i];
			GameObject menu = GetMenuObjectByMode(mode);
			menu.SetActive(true);
			switch (MenuDirection) {
			case Direction.UP:
				menu.transform.localPosition = new Vector3(0, MenuItemHeight * (i + 1), -1);
				break;
			case Direction.DOWN:
				menu.transform.localPosition = new Vector3(0, -1 * MenuItemHeight * (i + 1), -1);
				break;
			case Direction.RIGHT:
				menu.transform.localPosition = new Vector3(MenuItemWidth * (i + 1), 0, -1);
				break;
			case Direction.LEFT:
				menu.transform.localPosition = new Vector3(-1 * MenuItemWidth * (i + 1), 0, -1);
				break;
			}
		}
		exSprite menuSprite = m_Menu.GetComponent<exSprite>();
		switch (MenuDirection) {
		case Direction.UP:
			// The backdrop spans the item count plus 0.8 of an item, so 3 modes at height 50 give
			// 190. Anchoring the edge that faces the button and offsetting by half the button size
			// starts it at the button's rim. Zero scale on the unfolding axis keeps it hidden
			// until OpenMenu.
			menuSprite.height = MenuItemHeight * (m_EnableModes.Length + 0.8f);
			menuSprite.width = MenuItemWidth;
			menuSprite.anchor = exPlane.Anchor.BOTTOM_CENTER;
			menuSprite.offset = new Vector2(0, ButtonHeight / 2f);
			m_Menu.transform.localScale = new Vector3(1, 0, 1);
			break;
		case Direction.DOWN:
			menuSprite.height = MenuItemHeight * (m_EnableModes.Length + 0.8f);
			menuSprite.width = MenuItemWidth;
			menuSprite.anchor = exPlane.Anchor.TOP_CENTER; //アンカーからのオフセットとして計算するらしい。
			menuSprite.offset = new Vector2(0, -1 * ButtonHeight / 2f);
			m_Menu.transform.localScale = new Vector3(1, 0, 1);
			break;
		case Direction.RIGHT:
			menuSprite.height = MenuItemHeight;
			menuSprite.width = MenuItemWidth * (m_EnableModes.Length + 0.8f);
			menuSprite.anchor = exPlane.Anchor.MIDDLE_LEFT;
			menuSprite.offset = new Vector2(ButtonWidth / 2f, 0);
			m_Menu.transform.localScale = new Vector3(0, 1, 1);
			break;
		case Direction.LEFT:
			menuSprite.height = MenuItemHeight;
			menuSprite.width = MenuItemWidth * (m_EnableModes.Length + 0.8f);
			menuSprite.anchor = exPlane.Anchor.MIDDLE_RIGHT;
			menuSprite.offset = new Vector2(-1 * ButtonWidth / 2f, 0);
			m_Menu.transform.localScale = new Vector3(0, 1, 1);
			break;
		}
	}
	
	private GameObject GetMenuObjectByMode(DifficultyMode mode) {
		switch (mode) {
		case DifficultyMode.Easy:
			return m_MenuEasy;
		case DifficultyMode.Hard:
			return m_MenuHard;
		case DifficultyMode.Extra:
			return m_MenuExtra;
		default:
			return m_MenuNormal;
		}
	}
	#endregion

	/// <summary>
	/// This sets the button's ButtonEnable flag, not the component's enabled state, and tints the
	/// whole button hierarchy white or gray. It returns quietly when the button object or its
	/// component is absent.
	/// </summary>
	public void SetSwitchModeButtonEnable(bool flag) {
		if (m_Button == null) {
			return;
		}
		EX2D_Button button = m_Button.GetComponent<EX2D_Button>();
		if (button == null) {
			return;
		}
		button.ButtonEnable = flag;
		GraySacleChildren(m_Button, flag);
	}
	/// <summary>
	/// Walks every descendant depth-first, recoloring each exSprite and calling Commit so the
	/// change takes effect. Objects without a sprite are passed through, so their children still
	/// get tinted.
	/// </summary>
	private void GraySacleChildren(GameObject obj, bool isEnable){
		if (obj == null) {
			return;
		}
		
		exSprite sprite = obj.GetComponent<exSprite>();
		if (sprite != null) {
			if (isEnable) {
				sprite.color = Color.white;
			} else {
				sprite.color = Color.gray;
			}
			sprite.Commit();
		}
		
		foreach (Transform child in obj.transform) {
			GraySacleChildren(child.gameObject, isEnable);
		}
	}
}
