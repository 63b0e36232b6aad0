using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// スキルの分類ごとに含まれるスキル名の一覧（各項目の[0]が分類名、残りがスキル名）
/// </summary>
public class EditCardSkillFilterList : MonoBehaviour {
	[SerializeField]
	private SysFontText m_listText;

	private EditCardSortDialog m_sortDialog;
	private List<List<string>> m_asList;
	private List<List<string>> m_ssList;

	public void Initialize(EditCardSortDialog sortDialog, List<List<string>> asList, List<List<string>> ssList) {
		m_sortDialog = sortDialog;
		m_asList = asList ?? new List<List<string>>();
		m_ssList = ssList ?? new List<List<string>>();
	}

	public void SetFirstView(EditCardManager.SkillFilterKind skillKind) {
		gameObject.SetActive(true);
		bool isAS = (skillKind == EditCardManager.SkillFilterKind.AS);

		StringBuilder sb = new StringBuilder();
		foreach (List<string> category in isAS ? m_asList : m_ssList) {
			for (int i = 0; i < category.Count; i++) {
				sb.Append(i == 0 ? "【" + category[i] + "】" : category[i]).Append('\n');
			}
		}
		m_listText.Text = sb.ToString();
	}

	public void DisableDialog(bool isActive) {
		gameObject.SetActive(isActive);
	}

	private void OnPressCloseButton(EX2D_Button button) {
		m_sortDialog.ClosedSkillList();
	}
}
