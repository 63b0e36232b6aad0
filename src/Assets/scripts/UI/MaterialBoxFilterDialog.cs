/*
 * A Unity dialog for choosing which evolution-material types filter the material box. Initialize
 * copies the current filter from a MaterialBoxSortDialog and drops any type the player status has
 * not unlocked. It falls back to every unlocked type when the list ends up empty, lays the visible
 * buttons out in a grid and refreshes the sprites. The filter and on/off handlers edit the working
 * list and redraw the sprites. OK or Back passes the list, or null, to the close callback and
 * destroys the dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MaterialBoxFilterDialog : MonoBehaviour
{
	[SerializeField] private exSprite		m_spriteOnOffButton;
	[SerializeField] private exSprite		m_spriteOnOffLabel;
	[SerializeField] private exSprite[]		m_spriteMaterialButtonList;
	[SerializeField] private GameObject		m_btnOK;
	[SerializeField] private GameObject		m_btnBack;
	[SerializeField] private GameObject		m_rootObj;
	[SerializeField] private GameObject		m_headerRootObj;
	[SerializeField] private GameObject		m_footerRootObj;
	[SerializeField] private GameObject		m_filterRootObj;
	[SerializeField] private GameObject[]	m_filterButtonList;
	[SerializeField] private exSpriteBorder	m_frame;

	/// <summary>
	/// A new list filled from the sort dialog's list, so toggling here leaves that list's contents
	/// unchanged. It holds EvolType values, not button indexes.
	/// </summary>
	private List<int>				m_nowFilterEvolTypeList;
	private Action<List<int>>		m_onClose;
	/// <summary>
	/// When true, the on/off button selects every unlocked type on its next press; when false, it
	/// clears the list. UpdateSpriteEvolveMaterialButton sets this flag.
	/// </summary>
	private bool					m_isActivateAll;
	private const int				BUTTON_HIGHT = 72;
	private const int				BUTTON_WIDTH = 140;

	private void Awake ()
	{

	}

	public void Initialize (
		  MaterialBoxSortDialog mainFilterDialog
		, Action<List<int>> onClose
	)
	{
		m_onClose				= onClose;	
		m_nowFilterEvolTypeList	= new List<int>();
		var currentFilterEvolTypeList = mainFilterDialog.GetNowFilterEvolTypeList();
		foreach (var itEvolType in currentFilterEvolTypeList) {
			m_nowFilterEvolTypeList.Add(itEvolType);
		}
		
		// This runs before the empty check, so if removing locked types leaves nothing, the list
		// falls back to all unlocked types.
		ApplyPlayerStatusFlag();
		if (m_nowFilterEvolTypeList.Count <= 0) 
		{
			SetupAllEvolveMaterialType();
		}
		// Layout must follow ApplyPlayerStatusFlag because it skips buttons that were deactivated
		// there.
		RisizeAndRelocateDialog();
		UpdateSpriteEvolveMaterialButton();
	}

	private bool IsEnabledBulkEvolve
	{
		get{
			var status = EL_Singleton<PlayersStatus>.GetInstance();
			// Both status values must be exactly 1.
			return (status.bulkEvolveStatus == 1 
				&& status.bulkEvolveFilterStatus == 1);
		}
	}

	private bool IsEnabledEvolExAwake
	{
		get {
			var status = EL_Singleton<PlayersStatus>.GetInstance();
			return (status.isEnableExAwakeEvol);
		}
	}

	private void ApplyPlayerStatusFlag ()
	{
		for (var i = 0; i < m_filterButtonList.Length; ++i) 
		{
			var obj = m_filterButtonList[i];
			if (obj == null) {
				continue;
			}
			obj.SetActive(true);
		}

		if (!IsEnabledBulkEvolve) {
			m_nowFilterEvolTypeList.Remove((int)MaterialBoxDefine.EvolType.SameEvolCard);
		}

		// The button array is indexed by EvolButtonIndex, which is kept separate from the EvolType
		// values stored in the list.
		m_filterButtonList[(int)MaterialBoxDefine.EvolButtonIndex.SameEvolCard].SetActive(IsEnabledBulkEvolve);

		if (!IsEnabledEvolExAwake) {
			m_nowFilterEvolTypeList.Remove((int)MaterialBoxDefine.EvolType.Owl);
		}

		m_filterButtonList[(int)MaterialBoxDefine.EvolButtonIndex.Owl].SetActive(IsEnabledEvolExAwake);
	}

	private void RisizeAndRelocateDialog()
	{
		var len = m_filterButtonList.Length;
		var count = 0;
		for (var i = 0; i < len; ++i) 
		{
			var obj = m_filterButtonList[i];
			if (obj == null || !obj.activeSelf) {
				continue;
			}
			// Active buttons fill a three-column grid centred on x = 0. For example, count 0, 1
			// and 2 give x = -140, 0 and 140 at y = 0, and count 3 wraps to x = -140, y = -72.
			var pos = new Vector3
				((float)((count % 3 - 1) * BUTTON_WIDTH)
					, -1f * (float)(count / 3) * BUTTON_HIGHT
					, -2f);
			obj.transform.localPosition = pos;
			++count;
		}

		if (count <= 0) {
			return;
		}

		// Only rows beyond the first add height, using integer division. For example, 8 visible
		// buttons give (8 - 1) / 3 = 2 extra rows, so adjust is 144. The frame then grows by 144,
		// the header and filter move up 72, and the footer moves down 72.
		var adjust = (count - 1) / 3 * BUTTON_HIGHT;
		m_frame.height += adjust;
		var headerPos = m_headerRootObj.transform.localPosition;
		headerPos.y += (adjust / 2);
		m_headerRootObj.transform.localPosition = headerPos;
		var filterPos = m_filterRootObj.transform.localPosition;
		filterPos.y += (adjust / 2);
		m_filterRootObj.transform.localPosition = filterPos;
		var footerPos = m_footerRootObj.transform.localPosition;
		footerPos.y -= (adjust / 2);
		m_footerRootObj.transform.localPosition = footerPos;
	}

	private void SetupAllEvolveMaterialType()
	{
		m_nowFilterEvolTypeList.Clear();
		m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Roche		);
		m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Frau		);
		m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Mushroom	);
		m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Dryad		);
		m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Raccoon		);
		m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Chameon		);
		m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Events		);
		if (IsEnabledBulkEvolve) {
			m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.SameEvolCard);
		}
		if (IsEnabledEvolExAwake) {
			m_nowFilterEvolTypeList.Add((int)MaterialBoxDefine.EvolType.Owl);
		}
	}

	private void UpdateSpriteEvolveMaterialButton()
	{
		var len = m_spriteMaterialButtonList.Length;
		for (var i = 0; i < len; ++i) {
			var evolButtonIndex		= (MaterialBoxDefine.EvolButtonIndex)i;
			var evolType = MaterialBoxDefine.GetEvolType(evolButtonIndex);
			var bIsContainFilterList = m_nowFilterEvolTypeList.Contains((int)evolType);
			// Button i maps to its EvolType through GetEvolType. The "4_btn_card_ok" sprite marks
			// types currently in the filter.
			Utils.ReplaceSpriteByName(m_spriteMaterialButtonList[i], bIsContainFilterList ? "4_btn_card_ok" : "2_btn_sort", false, true);
		}

		var count = EL_Singleton<PlayersStatus>.GetInstance().GetEnableMaterialEvolCount();
		// The list is treated as fully selected when its size equals the count of enabled material
		// types. In that case the on/off button shows "off" and its next press clears the list.
		if (m_nowFilterEvolTypeList.Count == count) {
			Utils.ReplaceSpriteByName(m_spriteOnOffButton, "4_btn_card_ng", false, true);
			Utils.ReplaceSpriteByName(m_spriteOnOffLabel, "sort_family_off", false, true);
			m_isActivateAll		= false;
		}
		else {
			Utils.ReplaceSpriteByName(m_spriteOnOffButton, "4_btn_card_ok", false, true);
			Utils.ReplaceSpriteByName(m_spriteOnOffLabel, "sort_family_on", false, true);
			m_isActivateAll		= true;
		}
	}

	private void OnBackButtonPressed (EX2D_Button button)
	{
		if (m_onClose != null) {
			// Null tells the caller the dialog was cancelled, with no new filter.
			m_onClose(null);
		}
		Destroy(gameObject);
	}

	private void OnOkButtonPressed (EX2D_Button button)
	{
		// An empty selection cannot be confirmed. A message dialog opens, and this dialog stays
		// open for the player to choose again.
		if (m_nowFilterEvolTypeList.Count <= 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK
	                                                         , GameString.GetString ("PRESENT_EVOL_TITLE")
	                                                         , GameString.GetString ("PRESENT_EVOL_BODY"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate ((int result) => {
				return;
			});
			return;
		}

		if (m_onClose != null) {
			m_onClose(m_nowFilterEvolTypeList);
		}
		Destroy(gameObject);
	}

	private void OnClickOnOffButton (EX2D_Button button)
	{
		// 有効無効の切り替え判定（デフォルトは有効）
		if (m_isActivateAll) {
			SetupAllEvolveMaterialType();
		} else {
			m_nowFilterEvolTypeList.Clear();
		}
		UpdateSpriteEvolveMaterialButton();
	}

	private void OnClickFilterButton (EX2D_Button button)
	{
		var buttonId = button.ButtonID;
		// The button's ButtonID is compared to the stored EvolType values. If it is missing, it is
		// added; if found, it is removed, so each press toggles one type.
		var index = m_nowFilterEvolTypeList.FindIndex(x => x == button.ButtonID);
		if (index == -1) {
			// 要素にない場合は追加
			m_nowFilterEvolTypeList.Add(buttonId);
		}
		else {
			m_nowFilterEvolTypeList.RemoveAt(index);
		}
		UpdateSpriteEvolveMaterialButton();
	}
}
