/*
 * Builds a dialog that lists a deck cell's EX awake skill slots, lets the player pick entries, and
 * removes the picked ones from that cell. Initalize destroys any earlier rows, re-evaluates the
 * unequip button and parents the dialog. Open then creates one row per slot in m_exAwakeList,
 * sizes the window to the slot count, places the buttons, title and row root from that height, and
 * fires the open callback. The unequip path removes the selected row indexes from m_ownerCell
 * before closing. Both close paths run the close callback and then destroy the dialog's
 * GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Xml.Xsl;
using System.Xml.Serialization;

public class CardExAwakeUnEquipDialog : MonoBehaviour {

	/// <summary>
	/// Input for Open: exceedAwakeSkillSlotNum alone sets how many rows are built, and skillCards
	/// is read by slot index and may be shorter, longer or null.
	/// </summary>
	public class UnEquipDialogDrawData
	{
		public EditCardInfo[] skillCards;
		public int exceedAwakeSkillSlotNum;
	}

	[SerializeField] private GameObject m_windowObj = null;
	[SerializeField] private exSpriteBorder m_windowSprite = null;
	[SerializeField] private GameObject m_closeButtonObj = null;
	[SerializeField] private EX2D_Button m_unEquipButtonObj = null;
	[SerializeField] private GameObject m_titleObj = null;
	[SerializeField] private SysFontText m_titleText = null;
	[SerializeField] private GameObject m_exAwakeObjRoot = null;
	[SerializeField] private ExAwakeUnEquipItem m_exAwakePrefab = null;
	[SerializeField] private GameObject m_fadeObject = null;

	private List<ExAwakeUnEquipItem> m_exAwakeList = new List<ExAwakeUnEquipItem>();

	private Action m_closeCallBack = null;
	private Action m_openCallBack = null;
	private EditDeckExAwakeEquipCell m_ownerCell = null;


	private const float DIALOG_BASE_Z = -450f;
	/// <summary>
	/// Vertical step between rows, also added once per slot to the window height.
	/// </summary>
	private const float DISTANCE_EXAWAKE_ITEM = 150f;
	/// <summary>上端からタイトルまでのマージン</summary>
	private const float MERGIN_TOP_TO_TITLE = 60f;
	/// <summary>タイトルとExAwakeアイテムまでのマージン</summary>
	private const float MERGIN_TITLE_TO_ITEM = 20f;
	/// <summary>
	/// Added to MERGIN_TITLE_TO_ITEM, so the row root sits 30 units below the title.
	/// </summary>
	private const float MERGIN_TITLE_TO_ITEM_ADJUST = 10f;
	/// <summary>ExAwakeアイテムと解除ボタンまでのマージン</summary>
	private const float MERGIN_ITEM_TO_BUTTON = 50f;
	/// <summary>ボタンからウインドウ底辺までのマージン</summary>
	private const float MERGIN_BUTTON_TO_BOTTOM = 45f;

	/// <summary>
	/// Clearing first leaves the list empty, so the following button check always greys the unequip
	/// button out.
	/// </summary>
	public void Initalize(Transform parent, Vector3 _position)
	{
		ClearExAwakeItemList();
		CheckChangeUnEquipButtonActive();
		this.transform.parent = parent;
		this.transform.localPosition = _position;

	}

	/// <summary>
	/// Owner and callbacks are stored before anything else because RemoveExAwake and the callback
	/// helpers read them later. Rows are appended without clearing m_exAwakeList, so calling Open
	/// twice without Initalize stacks rows.
	/// </summary>
	public void Open(UnEquipDialogDrawData drawData, EditDeckExAwakeEquipCell cell, Action openCallBack, Action closeCallBack)
	{
		m_ownerCell = cell;
		m_openCallBack = openCallBack;
		m_closeCallBack = closeCallBack;

		// Without a card array every slot becomes an empty row with no cost text and a deactivated
		// button.
		if (drawData.skillCards == null)
		{
			for (int i = 0; i < drawData.exceedAwakeSkillSlotNum; i++)
			{
				ExAwakeUnEquipItem exAwakeItem = GameObject.Instantiate(m_exAwakePrefab) as ExAwakeUnEquipItem;
				// Row i sits 150·i below the root, e.g. the third row (i = 2) is at y = -300, and
				// z = -5 places it in front of the root.
				float itemPos = -DISTANCE_EXAWAKE_ITEM * i;

				exAwakeItem.transform.parent = m_exAwakeObjRoot.transform;
				exAwakeItem.transform.localPosition = new Vector3(0f, itemPos, -5f);
				exAwakeItem.transform.localScale = Vector3.one;
				exAwakeItem.SetItem(null, false);
				exAwakeItem.SetOwner(this);
				exAwakeItem.ClearCostText();
				exAwakeItem.DeactivateButton();
				m_exAwakeList.Add(exAwakeItem);

			}
		}
		else
		{
			for (int i = 0; i < drawData.exceedAwakeSkillSlotNum; i++)
			{
				ExAwakeUnEquipItem exAwakeItem = GameObject.Instantiate(m_exAwakePrefab) as ExAwakeUnEquipItem;
				SkillData skill = null;
				// A card fills the slot only if the index is in range, the entry is non-null and
				// it is an EX awake card, and then its first awake skill is shown.
				if (i < drawData.skillCards.Length && drawData.skillCards[i] != null && drawData.skillCards[i].isExAwakeCard)
				{
					skill = drawData.skillCards[i].awakeSkills[0];
				}

				if (skill != null)
				{
					exAwakeItem.SetItem(skill, true);
					exAwakeItem.SetExAwakeCardName(drawData.skillCards[i].name);
					exAwakeItem.SetOwner(this);
					exAwakeItem.SetCostUnitText();
					// The second argument is true only for a non-negative cost.
					exAwakeItem.SetCostText(skill.cost, skill.cost >= 0);
				}
				else if( IsShowDummySkillData(cell, i) )
				{
					// Fallback when the card gives no skill: the cell's current skill list is used
					// if it has an entry at this index, and the name comes from that skill rather
					// than from a card.
					var skills = cell.GetNowExAwakeSkills();
					var s = skills[i];
					exAwakeItem.SetItem( s, true );
					exAwakeItem.SetExAwakeCardName( skills[i].ExAwakeEquipCardName );
					exAwakeItem.SetOwner( this );
					exAwakeItem.SetCostUnitText();
					exAwakeItem.SetCostText( s.cost, s.cost >= 0 );
				}
				else
				{
					// Neither source has a skill, so the row is left empty and inactive, as in the
					// null-array case.
					exAwakeItem.SetItem(null, false);
					exAwakeItem.SetOwner(this);
					exAwakeItem.ClearCostText();
					exAwakeItem.DeactivateButton();
				}

				m_exAwakeList.Add(exAwakeItem);

				float itemPos = -DISTANCE_EXAWAKE_ITEM * i;

				exAwakeItem.transform.parent = m_exAwakeObjRoot.transform;
				exAwakeItem.transform.localPosition = new Vector3(0f, itemPos, -5f);
				exAwakeItem.transform.localScale = Vector3.one;
			}
		}

		//ウインドウのサイズを計算
		float windowHegiht = 80f + (DISTANCE_EXAWAKE_ITEM * drawData.exceedAwakeSkillSlotNum) + MERGIN_ITEM_TO_BUTTON + MERGIN_BUTTON_TO_BOTTOM;

		//解除ウインドウを変更
		m_windowSprite.height = windowHegiht;
		// Height is 80 + 150 per slot + 50 + 45. For 2 slots that is 80 + 300 + 95 = 475.
		m_windowSprite.Commit();

		//閉じるボタンと解除ボタンの位置を変更
		Vector3 buttonPosition = m_closeButtonObj.transform.localPosition;
		Vector3 unEquipButtonPosition = m_unEquipButtonObj.transform.localPosition;
		// The window is centred on its origin, so both buttons sit 45 above the bottom edge. With
		// height 475 that is -237.5 + 45 = -192.5.
		buttonPosition.y = -windowHegiht * 0.5f + MERGIN_BUTTON_TO_BOTTOM;
		unEquipButtonPosition.y = buttonPosition.y;

		m_closeButtonObj.transform.localPosition = buttonPosition;
		m_unEquipButtonObj.transform.localPosition = unEquipButtonPosition;

		//タイトルの位置を変更
		buttonPosition = m_titleObj.transform.localPosition;
		// Title sits 60 below the top edge, e.g. 237.5 - 60 = 177.5.
		buttonPosition.y = windowHegiht * 0.5f - MERGIN_TOP_TO_TITLE;
		m_titleObj.transform.localPosition = buttonPosition;


		//ExAwakeアイテムのルート位置を変更
		buttonPosition.x = m_exAwakeObjRoot.transform.localPosition.x;
		// buttonPosition still holds the title's y and z, so the root keeps the title's z, uses
		// its own x and sits 30 lower, e.g. 147.5.
		buttonPosition.y = buttonPosition.y - MERGIN_TITLE_TO_ITEM - MERGIN_TITLE_TO_ITEM_ADJUST;
		m_exAwakeObjRoot.transform.localPosition = buttonPosition;

		//タイトル文言を変更
		m_titleText.Text = GameString.GetString("STATUS_NAME_EX_AWAKE_SKILL");

		OnOpenComplete();
	}

	/// <summary>
	/// False when the cell returns a null list or has no entry at this index.
	/// </summary>
	private bool IsShowDummySkillData( EditDeckExAwakeEquipCell cell, int index )
	{
		var skills = cell.GetNowExAwakeSkills();
		if( skills != null && skills.Count > index )
		{
			return true;
		}
		return false;
	}

	private void OnOpenComplete()
	{
		if (m_openCallBack != null)
		{
			m_openCallBack();
		}

		// Cleared so the callback fires at most once per Open.
		m_openCallBack = null;
	}

	private void OnCloseButtonPressed()
	{
		// Rows are deactivated before the close callback runs.
		for (int i = 0; i < m_exAwakeList.Count; i ++)
		{
			m_exAwakeList[i].DeactivateButton();
		}

		Close();
	}

	private void Close()
	{
		OnCloseComplete();
	}

	/// <summary>
	/// The close callback runs before Destroy, which Unity carries out at the end of the frame.
	/// </summary>
	private void OnCloseComplete()
	{
		//クローズ用のコールバックを実施
		if (m_closeCallBack != null)
		{
			m_closeCallBack();
		}

		//解除ダイアログを破棄する
		GameObject.Destroy(this.gameObject);
	}

	private void OnUnEquipButtonPressed()
	{
		// Removal comes before Close, so the owner cell already reflects it when the close
		// callback runs.
		RemoveExAwake();

		Close();
	}


	private void RemoveExAwake()
	{
		if (m_ownerCell == null)
		{
			return;
		}

		// Indexes passed are row positions, which match the slot index i used in Open. The
		// left-justify call runs once after the loop, even if no row is selected.
		int count = m_exAwakeList.Count;
		for (int i = 0; i < count; ++i)
		{
			if (m_exAwakeList[i] != null && m_exAwakeList[i].IsSelected)
			{
				m_ownerCell.RemoveExAwakeByIndex(i);
			}
		}
		m_ownerCell.ExAwakeBallDoLeftJustifiy();
	}

	public void ClearExAwakeItemList()
	{
		// Destroys each row's GameObject and empties the list so a later Open starts from zero
		// rows.
		if (m_exAwakeList == null)
		{
			return;
		}

		foreach (var exAwakeItem in m_exAwakeList)
		{
			GameObject.Destroy(exAwakeItem.gameObject);
		}

		m_exAwakeList.Clear();
	}

	public void CheckChangeUnEquipButtonActive()
	{
		bool isActive = false;

		// An empty list keeps isActive false, so the button is greyed.
		if (m_exAwakeList != null && 0 < m_exAwakeList.Count)
		{
			isActive = m_exAwakeList.Any(a => a.IsSelected);
		}

		SetUnEquipButtonActive(isActive);
	}

	/// <summary>
	/// 解除ボタンのアクティブを変更する
	/// </summary>
	/// <param name="isActive">アクティブにする場合はtrue</param>
	private void SetUnEquipButtonActive(bool isActive)
	{
		//アクティブ
		if (isActive)
		{
			Utils.SetButtonEnableFromGrayScale(m_unEquipButtonObj);
		}
		else
		{
			Utils.SetButtonEnableWithGrayScale(m_unEquipButtonObj);
		}
	}

	/// <summary>
	/// Follows the close-button path: it deactivates the rows, runs the close callback and destroys
	/// the dialog, with no removal.
	/// </summary>
	public void ForceClose()
	{
		//クローズボタン押下
		OnCloseButtonPressed();
	}
}
