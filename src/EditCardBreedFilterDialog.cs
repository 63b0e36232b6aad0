/*
 * Lets the player choose which card breeds to show, keeping the chosen button IDs in
 * m_showBreedList. The list is loaded from and saved to PlayersStatus, where an empty list means
 * every breed. An all-on/all-off toggle switches between selecting every breed and none, and its
 * sprite shows which action it will take next. Closing with nothing selected shows a warning
 * dialog and keeps this dialog open.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditCardBreedFilterDialog : MonoBehaviour {
	[SerializeField]
	private EX2D_Button[] m_breedButtons;
	[SerializeField]
	private exSprite m_btnOnOffBG;
	[SerializeField]
	private exSprite m_btnOnOffLabel;
	[SerializeField]
	private EX2D_Button m_backButton;

	private EditCardSortDialog m_parentCardSortDialog;

	private List<int> m_showBreedList = new List<int>();
	/// <summary>
	/// True when the toggle's next press selects every breed; false only while all breeds are
	/// selected.
	/// </summary>
	private bool m_isBtnOn = true;

	public void Initialize(EditCardSortDialog parent) {
		m_parentCardSortDialog = parent;
		m_showBreedList = EL_Singleton<PlayersStatus>.GetInstance().GetCardBreedFilterMode();
		int breedButtonCount = m_breedButtons.Length;
		// With a partial list, buttons not in the list keep whatever sprite they already have.
		if (m_showBreedList.Count == 0 || m_showBreedList.Count == breedButtonCount) {
			SetAllBreedOn();	
		} else {
			for (int i=0; i < breedButtonCount; i++) {
				if (m_showBreedList.FindIndex(x => x == m_breedButtons[i].ButtonID) != -1) {
					SetButtonSprite(m_breedButtons[i].gameObject, true);
				}
			}
			SetButtonOnOffSprite(true);
		}
	}

	/// <summary>
	/// When all breeds are selected, the list is rebuilt without touching the button sprites.
	/// </summary>
	public void ReOpenInit() {
		if (m_showBreedList.Count == 0 || m_showBreedList.Count == m_breedButtons.Length) {
			SetAllBreedOn(false);
		}
		Utils.SetBackButtonLink(true, m_backButton);
	}

	private void SetAllBreedOn(bool isUpdateBtnSprite = true) {
		m_showBreedList.Clear();
		for (int i=0, count = m_breedButtons.Length; i<count; i++) {
			m_showBreedList.Add(m_breedButtons[i].ButtonID);
			if (isUpdateBtnSprite) {
				SetButtonSprite(m_breedButtons[i].gameObject, true);
			}
		}
		SetButtonOnOffSprite(false);
	}

	private void SetAllBreedOff() {
		m_showBreedList.Clear();
		int breedButtonCount = m_breedButtons.Length;
		for (int i=0; i<breedButtonCount; i++) {
			SetButtonSprite(m_breedButtons[i].gameObject, false);
		}
		SetButtonOnOffSprite(true);
	}

	private void SetButtonOnOffSprite(bool isBtnOn) {
		if (isBtnOn) {
			m_btnOnOffBG.SetSprite(m_btnOnOffBG.atlas, m_btnOnOffBG.atlas.GetIndexByName("4_btn_card_ok"), false);
			m_btnOnOffLabel.SetSprite(m_btnOnOffLabel.atlas, m_btnOnOffLabel.atlas.GetIndexByName("sort_family_on"), false);
			m_isBtnOn = true;
		} else {
			m_btnOnOffBG.SetSprite(m_btnOnOffBG.atlas, m_btnOnOffBG.atlas.GetIndexByName("4_btn_card_ng"), false);
			m_btnOnOffLabel.SetSprite(m_btnOnOffLabel.atlas, m_btnOnOffLabel.atlas.GetIndexByName("sort_family_off"), false);
			m_isBtnOn = false;
		}
	}

	public void OnClickOnOffButton() {
		if (m_isBtnOn) {
			SetAllBreedOn(true);
		} else {
			SetAllBreedOff();
		}
	}


	private void SetButtonSprite(GameObject obj, bool isEnable) {
		exSprite sprite = (exSprite)obj.GetComponent(typeof(exSprite));
		if (isEnable) {
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("4_btn_card_ok"), false);
			sprite.height = 56f;
		} else {
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("2_btn_sort"), false);
			sprite.height = 48f;
		}
	}

	/// <summary>
	/// Example with six buttons and five selected: clicking the sixth adds it, the count reaches
	/// six, and the toggle switches to its clear-all state. Removing a breed always sets the toggle
	/// back to select-all.
	/// </summary>
	private void OnClickFilterButton(EX2D_Button btn) {
		int isSearched = m_showBreedList.FindIndex(x => x == btn.ButtonID);		// listの中に存在しなければ、-1が返るためif文を分ける
		if (isSearched == -1) {
			m_showBreedList.Add(btn.ButtonID);
			SetButtonSprite(btn.gameObject, true);
			if (m_showBreedList.Count == m_breedButtons.Length) {
				SetButtonOnOffSprite(false);
			} else {
				SetButtonOnOffSprite(true);
			}
		} else {
			m_showBreedList.RemoveAt(isSearched);
			SetButtonSprite(btn.gameObject, false);
			SetButtonOnOffSprite(true);
		}
	}

	private void OnClickCloseButton() {
        if (m_showBreedList.Count == 0) {
            UnityEngine.GameObject dialog = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.T_DlgType.OK, GameString.GetString("CARD_FILTER_BREED_DIALOG_WARNING_TITLE"), GameString.GetString("CARD_FILTER_BREED_DIALOG_WARNING_DESCRIPTION"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
            });
			return;
		}

		this.gameObject.SetActive(false);
		// A full selection is saved as an empty list, matching how Initialize reads it. The parent
		// is passed true when every breed is shown.
		if (m_showBreedList.Count == m_breedButtons.Length) {
			m_showBreedList.Clear();
		}
		EL_Singleton<PlayersStatus>.GetInstance().SetCardBreedFilterMode(m_showBreedList);
		if (m_parentCardSortDialog != null) {
			m_parentCardSortDialog.SetBreedButtonSprite(m_showBreedList.Count == 0);
		}
		Utils.SetBackButtonLink(false, m_backButton);
	}
}
