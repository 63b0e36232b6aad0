/*
 * Displays one item entry: its level, experience gauge, color background, icon and current skill,
 * or a no-support image when there is no data. Initialize fills the view. Close with refresh data
 * or with force schedules OnCloseComplete, which calls Initialize again with the stored data and
 * reopens the entry. The edit handler opens a skill list; picking a different skill refreshes the
 * entry first and then sends a set-skill request.
 */
using UnityEngine;
using System.Collections;

public class LCLItemShort : MonoBehaviour {
	
	/// <summary>
	/// Gauge width at 100 percent experience.
	/// </summary>
	private const float SYNCHROGAUGE_WIDTH = 268.0f;
	[SerializeField]
	private exSpriteFont m_LvLabel;
	[SerializeField]
	private exSpriteFont m_NameLabel;
	[SerializeField]
	private exSpriteBorder m_ExpGauge;
	[SerializeField]
	private Renderer m_LCLIconRenderer;
	[SerializeField]
	private EX2D_Button m_EditButton;
	[SerializeField]
	private LCLItemSKillShort m_LCLItemSKillShort;
	
	[SerializeField]
	private GameObject[] m_Bg; // 0 yellow、1 red、2 pink 。以下 object進來前inspector で合わせて下さい
	
	[SerializeField]
	private GameObject m_SupportObj;
	[SerializeField]
	private GameObject m_NoSupportObj;
	[SerializeField]
	private Renderer m_LCLNoSupportRenderer;

	private int m_CurrentSkillId;
	private EVELCLItemData m_CurrentEVELCLItemData;
	/// <summary>
	/// Set by Close and read by OnCloseComplete; a null value there gives the no-support view.
	/// </summary>
	private EVELCLItemData m_RefreshData;
	
	public void Initialize(EVELCLItemData data)
	{
		EVEEventAreaManager areamgr = AreaManager.GetInstance() as EVEEventAreaManager;
		
		// This branch returns before m_CurrentEVELCLItemData is assigned, so any earlier item data
		// stays in place.
		if (data == null)
		{
			m_SupportObj.SetActive(false);
			Texture2D t2d = null;
			if (areamgr.GetTextureFromCache (areamgr.GetEVEEventData().questNoSupportImg, ref t2d))
			{
				m_LCLNoSupportRenderer.material.mainTexture = t2d;
				m_LCLNoSupportRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			}
			m_NoSupportObj.SetActive(true);
			return ;
		}
		
		m_SupportObj.SetActive(true);
		m_NoSupportObj.SetActive(false);
		
		m_CurrentEVELCLItemData = data;
		m_LvLabel.text = m_CurrentEVELCLItemData.eveLV.ToString();
		m_LvLabel.Commit();
		
		int eveCurrentExp = m_CurrentEVELCLItemData.eveCurrentExp;
		int eveNextLvExp = m_CurrentEVELCLItemData.eveNextLvExp;

		// A next-level value of -1, or experience above it, fills the gauge. Otherwise the width
		// is proportional: 30 of 120 gives 0.25, so the width is 67.
		if (eveNextLvExp == -1 || eveCurrentExp > eveNextLvExp)
		{
			m_ExpGauge.width = SYNCHROGAUGE_WIDTH;
		}
		else if (eveCurrentExp == 0)
		{
			m_ExpGauge.width = 0.0f;
		}
		else 
		{
			float currentExpPer = (float)eveCurrentExp / (float)eveNextLvExp;
			if (currentExpPer > 1.0f)
			{
				currentExpPer = 1.0f;
			}
			m_ExpGauge.width = SYNCHROGAUGE_WIDTH * currentExpPer;
		}
		
		// background with color
		for (int i = 0; i < m_Bg.Length; i++)
		{
			// eveColor is 1-based, so a value of 2 activates m_Bg[1]. A value outside the array
			// leaves every background hidden.
			if (i == (int)data.eveColor - 1)
			{
				m_Bg[i].SetActive(true);
			}
			else
			{
				m_Bg[i].SetActive(false);
			}
		}
		
		if (areamgr != null)
		{
			Texture2D t = null;
			// The icon is hidden when its texture is not in the cache.
			if (areamgr.GetTextureFromCache (m_CurrentEVELCLItemData.eveIconPathM, ref t))
			{
				m_LCLIconRenderer.material.mainTexture = t;
				m_LCLIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
				m_LCLIconRenderer.gameObject.SetActive(true);
			}
			else
			{
				m_LCLIconRenderer.gameObject.SetActive(false);
			}
		}
		
		EVELCLItemSkillData currentSkill = m_CurrentEVELCLItemData.GetCurrentSkill(); // get and update
		// The cached id lets OnSkillListClosed ignore a choice that did not change.
		m_CurrentSkillId = m_CurrentEVELCLItemData.GetCurrentSelectedSkillId();
		
		RefreshSkillData(currentSkill);
	}
	
	public void RefreshSkillData(EVELCLItemSkillData currentSkill)
	{
		if (m_CurrentEVELCLItemData != null)
		{
			// Does nothing until Initialize has been given non-null data.
			m_LCLItemSKillShort.Setup(currentSkill, m_CurrentEVELCLItemData.eveColor);
		}
	}
	
	public void RefreshCurrentSkill(int SkillID)
	{
		EVELCLItemSkillData currentSkill = m_CurrentEVELCLItemData.RefreshCurrentSkill(SkillID);
		
		RefreshSkillData(currentSkill);
	}
	
	// button callback method for edit
	private void OnPressedEditButtonDelegate(EX2D_Button button)
	{
		// Presses are ignored while a network request is in progress.
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return ;
		}
		
		GameObject resource = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/Event/EVE/LCLItemSkillList"));
		LCLItemSkillList list = resource.GetComponent<LCLItemSkillList>();

		list.Initialize(
			m_CurrentEVELCLItemData.eveSkillDatas,
			m_CurrentEVELCLItemData.GetCurrentSelectedSkillId(),
			OnSkillListClosed,
			m_CurrentEVELCLItemData.eveColor
		);
	}
	
	private void OnSkillListClosed(int skillID)
	{
		// An unchanged choice causes no refresh and no request.
		if (m_CurrentSkillId == skillID)
		{
			return ;
		}
		
		// set current skill
		m_CurrentSkillId = skillID;
		RefreshCurrentSkill(m_CurrentSkillId);
		
		EVEEventAreaManager manager = AreaManager.GetInstance() as EVEEventAreaManager;
		
		// The skill id is read back from GetCurrentSkill after the local refresh.
		NetworkRequestManager.GetInstance().RequestSetEVESkill(
			AbstractNetworkAction.userId,
			m_CurrentEVELCLItemData.eveID,
			m_CurrentEVELCLItemData.GetCurrentSkill().skillId,
			manager.OnSetEveSkill
		);
	}
	
	public void PrepareOpen(bool isOpen)
	{
		// Collapses the height to zero so that Open grows it from 0 to 1. When isOpen is false,
		// the entry stays collapsed.
		transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		
		if (isOpen)
		{
			Open();
		}
	}
	
	public void RefreshWithQuestExp(QuestData data)
	{
		Open();
	}
	
	public void Open()
	{
		iTween.ScaleTo(gameObject, iTween.Hash(
			"y", 1f, 
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 0.3f));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
	}
	
	public void Close(EVELCLItemData refreshData = null, bool isForce = false)
	{
		Hashtable table = new Hashtable();
		table.Add("y", 0.0f);
		table.Add("islocal", true);
		table.Add("time", 0.2f);
		
		// Without refresh data or force, no completion callback is set and the entry stays closed.
		// Force with null data reopens the entry in its no-support state.
		if (refreshData != null || isForce)
		{
			m_RefreshData = refreshData;
			table.Add("oncomplete", "OnCloseComplete");
			table.Add("oncompletetarget", this.gameObject);
		}
		
		iTween.ScaleTo(gameObject, table);
	}
	
	public void OnCloseComplete()
	{
		Initialize (m_RefreshData);
		Open ();
	}
	
	// Pressed rule button
	public void OnPressedRuleBtn(EX2D_Button button)
	{
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return ;
		}

		EVEEventAreaManager mgr = AreaManager.GetInstance() as EVEEventAreaManager;
		EVEEventAreaData d = mgr.GetEVEEventData();
		if (d != null && !string.IsNullOrEmpty(d.ruleURL)) {
			GameObject.Instantiate(Resources.Load("Prefabs/System/Notification"));
			// The page address is HOST with ruleURL appended. It opens only when event data and a
			// non-empty URL exist.
			EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + d.ruleURL, d.ruleTitle, true);
		}
	}


}
