/// <summary>
/// LCL item skill list. スキルを選んで閉じる
/// </summary>
using UnityEngine;
using System.Collections.Generic;

public class LCLItemSkillList : MonoBehaviour {
	
	private const float ITEM_HEIGHT = 150.0f;
	
	[SerializeField]
	private GameObject m_ListRoot;
	
	private int m_SelectedSkillId;
	private System.Action<int> m_OnClose;
	
	public void Initialize(List<EVELCLItemSkillData> skillDatas, int currentSkillId, System.Action<int> onClose, EVELCLItemData.EVEColorType type)
	{
		m_SelectedSkillId = currentSkillId;
		m_OnClose = onClose;
		
		for (int i = 0; i < skillDatas.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/EVE/LCLItemSKillShort"));
			obj.transform.parent = m_ListRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0.0f, i * -ITEM_HEIGHT, -1.0f);
			
			LCLItemSKillShort skill = obj.GetComponent<LCLItemSKillShort>();
			skill.Setup(skillDatas[i], type);
			skill.SetIndexAndCallback(skillDatas[i].skillId, gameObject);
			skill.SetHasBeenSelected(skillDatas[i].skillId == currentSkillId);
		}
	}
	
	// button callback method for lclItemSkillShort
	private void OnSkillSelectd(EX2D_Button button)
	{
		m_SelectedSkillId = button.ButtonID;
		Close();
	}
	
	// button callback method for close
	private void OnPressedCloseButton(EX2D_Button button)
	{
		Close();
	}
	
	private void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose(m_SelectedSkillId);
			m_OnClose = null;
		}
		Destroy(gameObject);
	}
}
