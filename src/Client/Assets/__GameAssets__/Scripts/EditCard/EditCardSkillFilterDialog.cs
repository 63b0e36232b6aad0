using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル(AS/SS)の分類で絞り込むダイアログ（ボタンの ButtonID は分類番号）
/// </summary>
public class EditCardSkillFilterDialog : MonoBehaviour
{
	[SerializeField]
	private exSprite[] m_asButtonSprites;	// AS の分類ボタン
	[SerializeField]
	private exSprite[] m_ssButtonSprites;	// SS の分類ボタン

	private EditCardSortDialog m_sortDialog;
	private List<int> m_selectedAS = new List<int>();
	private List<int> m_selectedSS = new List<int>();

	public void Initialize(EditCardSortDialog sortDialog)
	{
		m_sortDialog = sortDialog;
		ReOpenInit();
	}

	// 保存してある選択状態で開き直す（未選択は全て選択）
	public void ReOpenInit()
	{
		gameObject.SetActive(true);
		EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
		m_selectedAS = LoadSelected(manager.GetSeletedFilterASSkillCategorys());
		m_selectedSS = LoadSelected(manager.GetSeletedFilterSSSkillCategorys());
		UpdateSprites();
	}

	private static List<int> LoadSelected(List<int> saved)
	{
		if (saved != null && saved.Count > 0)
		{
			return new List<int>(saved);
		}
		List<int> all = new List<int>();
		for (int i = 0; i < EditCardManager.SKILL_FILTER_COUT; i++)
		{
			all.Add(i);
		}
		return all;
	}

	public void DisableDialog(bool isActive)
	{
		gameObject.SetActive(isActive);
	}

	private void UpdateSprites()
	{
		for (int i = 0; i < m_asButtonSprites.Length; i++)
		{
			SetButtonSprite(m_asButtonSprites[i], m_selectedAS.Contains(i));
		}
		for (int i = 0; i < m_ssButtonSprites.Length; i++)
		{
			SetButtonSprite(m_ssButtonSprites[i], m_selectedSS.Contains(i));
		}
	}

	private void SetButtonSprite(exSprite sprite, bool isEnable)
	{
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(isEnable ? "4_btn_card_ok" : "2_btn_sort"), false);
	}

	private static void Toggle(List<int> list, int id)
	{
		if (!list.Remove(id))
		{
			list.Add(id);
		}
	}

	private void OnPressASButton(EX2D_Button button)
	{
		Toggle(m_selectedAS, button.ButtonID);
		UpdateSprites();
	}

	private void OnPressSSButton(EX2D_Button button)
	{
		Toggle(m_selectedSS, button.ButtonID);
		UpdateSprites();
	}

	private void OnPressASDetailButton(EX2D_Button button)
	{
		m_sortDialog.OpenDetailSkillList(EditCardManager.SkillFilterKind.AS);
	}

	private void OnPressSSDetailButton(EX2D_Button button)
	{
		m_sortDialog.OpenDetailSkillList(EditCardManager.SkillFilterKind.SS);
	}

	private void OnPressDecideButton(EX2D_Button button)
	{
		m_sortDialog.OnEditCardSkillFilterDialogClosed(new List<int>(m_selectedAS), new List<int>(m_selectedSS));
	}
}
