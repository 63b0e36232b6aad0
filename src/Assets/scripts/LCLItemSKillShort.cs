/// <summary>
/// LCL item skill short.
/// </summary>
using UnityEngine;

public class LCLItemSKillShort : MonoBehaviour {
	
	public readonly Color FONT_YELLOW = new Color(0xe6 / 255f, 0x92 / 255f, 0x00 / 255f);
	public readonly Color FONT_RED    = new Color(0xff / 255f, 0x46 / 255f, 0x46 / 255f);
	public readonly Color FONT_PINK   = new Color(0xff / 255f, 0x6f / 255f, 0xca / 255f);
	
	[SerializeField]
	private SysFontText m_SKillName;
	[SerializeField]
	private SysFontText m_SKillDirctions;
	[SerializeField]
	private SysFontText m_SKillTurn;
	[SerializeField]
	private EX2D_Button m_SelectedButton;
	[SerializeField]
	private GameObject m_LockObj;
	[SerializeField]
	private GameObject m_MaskObj;
	[SerializeField]
	private GameObject m_PG;
	[SerializeField]
	private GameObject m_SelectedIcon;
	
	/// <summary>
	/// Copied from the last Setup; SetHasBeenSelected does nothing while it is false.
	/// </summary>
	private bool m_isOpen;
	
	/// <summary>
	/// Unlike LCLItemSKill, this has no null check and no truncation.
	/// </summary>
	public void Setup(EVELCLItemSkillData currentSkill, EVELCLItemData.EVEColorType type)
	{
		m_SKillName.Text = currentSkill.eveSkillName;
		
		switch (type)
		{
		case EVELCLItemData.EVEColorType.EveColorTypeYellow:
		{
			m_SKillName.FontColor = FONT_YELLOW;
			break;
		}
		case EVELCLItemData.EVEColorType.EveColorTypeRed:
		{
			m_SKillName.FontColor = FONT_RED;
			break;
		}
		case EVELCLItemData.EVEColorType.EveColorTypePink:
		{
			m_SKillName.FontColor = FONT_PINK;
			break;
		}
		}
		
		m_isOpen = currentSkill.eveSkillIsOpen;
		
		if (m_isOpen)
		{
			// Unlocks the visuals only when both lock and mask are showing, which is the locked
			// layout. It shows PG and the button and moves the name up to y 3. The directions and
			// turn text are refreshed either way.
			if (m_LockObj.activeSelf && m_MaskObj.activeSelf)
			{
				if (m_PG != null)
				{
					m_PG.SetActive(true);
				}
				m_LockObj.SetActive(false);
				m_MaskObj.SetActive(false);
				m_SelectedButton.gameObject.SetActive(true);
				m_SKillName.transform.localPosition = new Vector3(-29.0f, 3.0f, 0.0f);
			}
			m_SKillDirctions.Text = currentSkill.eveSkillDirctions;
			m_SKillTurn.Text = string.Format(GameString.GetString("CARD_SKILL_NEED_CORRENCT_NUM"), currentSkill.eveSkillTurn);
		}
		else
		{
			// PG and the selected icon are hidden only when both are assigned. The locked layout
			// hides the button, drops the name to y -55, clears the directions and shows the
			// opening level in a fixed format.
			if (m_PG != null && m_SelectedIcon != null)
			{
				m_PG.SetActive(false);
				m_SelectedIcon.SetActive(false);
			}
			m_LockObj.SetActive(true);
			m_MaskObj.SetActive(true);
			m_SelectedButton.gameObject.SetActive(false);
			m_SKillName.transform.localPosition = new Vector3(-29.0f, -55.0f, 0.0f);
			m_SKillDirctions.Text = string.Empty;
			m_SKillTurn.Text = string.Format("LV{0}以上で解放", currentSkill.eveSkillOpenLv);
		}
	}
	
	public void SetIndexAndCallback(int idx, GameObject callbackGameObject)
	{
		m_SelectedButton.ButtonID = idx;
		m_SelectedButton.CallBackClass = callbackGameObject;
		m_SelectedButton.MethodToInvoke = "OnSkillSelectd";
	}
	
	private void OnSkillSelectd(EX2D_Button button)
	{
		
	}
	
	public void SetHasBeenSelected(bool flag)
	{
		if (!m_isOpen)
		{
			return ;
		}
		
		// Any iTween components on the icon mark its animation as running.
		iTween[] tween = null;
		if (m_SelectedIcon != null)
		{
			tween = m_SelectedIcon.GetComponents<iTween>();
		}
		
		if (flag)
		{
			m_SelectedButton.gameObject.SetActive(false);
			m_SelectedIcon.SetActive(true);
			
			// The animation starts only when no tweens are present, so selecting again does not
			// restart it.
			if (tween != null && tween.Length == 0)
			{
				m_SelectedIcon.GetComponent<_ImageTrans03>().enabled = true;
				m_SelectedIcon.GetComponent<_ImageTrans03>().play();
			}
		}
		else
		{
			m_SelectedButton.gameObject.SetActive(true);
			m_SelectedIcon.SetActive(false);
			
			// Tweens are destroyed and _ImageTrans03 is stopped only when some exist.
			if (tween != null && tween.Length > 0)
			{
				foreach (iTween t in tween)
				{
					GameObject.Destroy(t);
				}
				m_SelectedIcon.GetComponent<_ImageTrans03>().stop();
				m_SelectedIcon.GetComponent<_ImageTrans03>().enabled = false;
			}
		}
	}
	
	public int GetSkillId()
	{
		// This is the value given to SetIndexAndCallback, which HorizontalSkillList sets to the
		// skill id.
		return m_SelectedButton.ButtonID;
	}
	
	
	public void SetPGOff()
	{
		if (m_PG != null)
		{
			m_PG.SetActive(false);
		}
	}
}
