using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル(AS/SS)の分類で絞り込むダイアログ（ボタンの ButtonID は分類番号）
/// </summary>
public class EditCardSkillFilterDialog : MonoBehaviour {
	[SerializeField]
	private exSprite[] m_asButtonSprites;	// AS の分類ボタン
	[SerializeField]
	private exSprite[] m_ssButtonSprites;	// SS の分類ボタン

	// 分類ボタンの分類番号（表示順、サーバーの分類一覧 UserCardListAction と同じ並び）
	private static readonly int[] AS_CATEGORIES = {
		(int)UserCardListAction.SkillFilterASCategory.AS_ATTACK, (int)UserCardListAction.SkillFilterASCategory.AS_ATTACK_ALL,
		(int)UserCardListAction.SkillFilterASCategory.AS_ATK_UP, (int)UserCardListAction.SkillFilterASCategory.AS_SPECIAL_ATTACK,
		(int)UserCardListAction.SkillFilterASCategory.AS_COMBO_ATTACK, (int)UserCardListAction.SkillFilterASCategory.AS_RECOVERY };
	private static readonly int[] SS_CATEGORIES = {
		(int)UserCardListAction.SkillFilterSSCategory.SS_ATTACK, (int)UserCardListAction.SkillFilterSSCategory.SS_ATTACK_ALL,
		(int)UserCardListAction.SkillFilterSSCategory.SS_DEFENCE, (int)UserCardListAction.SkillFilterSSCategory.SS_PANEL,
		(int)UserCardListAction.SkillFilterSSCategory.SS_SUPPORT, (int)UserCardListAction.SkillFilterSSCategory.SS_RECOVERY };

	private EditCardSortDialog m_sortDialog;
	private List<int> m_selectedAS = new List<int>();
	private List<int> m_selectedSS = new List<int>();

	public void Initialize(EditCardSortDialog sortDialog) {
		m_sortDialog = sortDialog;
		ReOpenInit();
	}

	// 保存してある選択状態で開き直す（未選択は全て選択）
	public void ReOpenInit() {
		gameObject.SetActive(true);
		EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
		m_selectedAS = LoadSelected(manager.GetSeletedFilterASSkillCategorys(), AS_CATEGORIES);
		m_selectedSS = LoadSelected(manager.GetSeletedFilterSSSkillCategorys(), SS_CATEGORIES);
		UpdateSprites();
	}

	private static List<int> LoadSelected(List<int> saved, int[] categories) {
		if (saved != null && saved.Count > 0) {
			return new List<int>(saved);
		}
		return new List<int>(categories);
	}

	public void DisableDialog(bool isActive) {
		gameObject.SetActive(isActive);
	}

	private void UpdateSprites() {
		for (int i = 0; i < m_asButtonSprites.Length; i++) {
			SetButtonSprite(m_asButtonSprites[i], m_selectedAS.Contains(AS_CATEGORIES[i]));
		}
		for (int i = 0; i < m_ssButtonSprites.Length; i++) {
			SetButtonSprite(m_ssButtonSprites[i], m_selectedSS.Contains(SS_CATEGORIES[i]));
		}
	}

	private void SetButtonSprite(exSprite sprite, bool isEnable) {
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(isEnable ? "4_btn_card_ok" : "2_btn_sort"), false);
	}

	private static void Toggle(List<int> list, int id) {
		if (!list.Remove(id)) {
			list.Add(id);
		}
	}

	private void OnPressASButton(EX2D_Button button) {
		Toggle(m_selectedAS, button.ButtonID);
		UpdateSprites();
	}

	private void OnPressSSButton(EX2D_Button button) {
		Toggle(m_selectedSS, button.ButtonID);
		UpdateSprites();
	}

	private void OnPressASDetailButton(EX2D_Button button) {
		m_sortDialog.OpenDetailSkillList(EditCardManager.SkillFilterKind.AS);
	}

	private void OnPressSSDetailButton(EX2D_Button button) {
		m_sortDialog.OpenDetailSkillList(EditCardManager.SkillFilterKind.SS);
	}

	private void OnPressDecideButton(EX2D_Button button) {
		m_sortDialog.OnEditCardSkillFilterDialogClosed(new List<int>(m_selectedAS), new List<int>(m_selectedSS));
	}
}
