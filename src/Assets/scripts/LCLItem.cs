/// <summary>
/// LCL item.
/// </summary>
using UnityEngine;

public class LCLItem : MonoBehaviour {
	
	public delegate void OnPressedEditButtonDelegate(EVELCLItemData data, LCLItem lclItem);
	/// <summary>
	/// Full width of the experience gauge; partial widths scale from it.
	/// </summary>
	private const float SYNCHROGAUGE_WIDTH = 273.0f;
	[SerializeField]
	private exSpriteFont m_LvLabel;
	[SerializeField]
	private exSpriteFont m_NameLabel;
	[SerializeField]
	private exSpriteBorder m_ExpGauge;
	[SerializeField]
	private Renderer m_LCLIconRenderer;
	[SerializeField]
	private Renderer m_PlugRenderer;
	[SerializeField]
	private EX2D_Button m_EditButton;
	[SerializeField]
	private LCLItemSKill m_LCLItemSKill;
	
	[SerializeField]
	private GameObject[] m_Bg; // 0 yellow、1 red、2 pink 。以下 object進來前inspector で合わせて下さい
	
	/// <summary>
	/// Compared in OnSkillListClosed so that an unchanged choice sends no request.
	/// </summary>
	private int m_CurrentSkillId;
	private EVELCLItemData m_CurrentEVELCLItemData;
	/// <summary>
	/// When set, pressing edit calls this instead of opening the skill list.
	/// </summary>
	private OnPressedEditButtonDelegate m_buttonDelegate;
	
	public void Initialize(EVELCLItemData data)
	{
		m_CurrentEVELCLItemData = data;
		m_LvLabel.text = m_CurrentEVELCLItemData.eveLV.ToString();
		m_LvLabel.Commit();
		
		int eveCurrentExp = m_CurrentEVELCLItemData.eveCurrentExp;
		int eveNextLvExp = m_CurrentEVELCLItemData.eveNextLvExp;
		
		// No experience empties the gauge. A current value of -1 or a next-level value of 0 fills
		// it, which also avoids dividing by zero. Otherwise it is proportional: 50 of 200 gives
		// 273 × 0.25 = 68.25.
		if (eveCurrentExp == 0)
		{
			m_ExpGauge.width = 0.0f;
		}
		else if (eveCurrentExp == -1 || eveNextLvExp == 0)
		{
			m_ExpGauge.width = SYNCHROGAUGE_WIDTH;
		}
		else
		{
			float currentExpPer = (float)eveCurrentExp / (float)eveNextLvExp;
			m_ExpGauge.width = SYNCHROGAUGE_WIDTH * currentExpPer;
		}
		
		// background with color
		for (int i = 0; i < m_Bg.Length; i++)
		{
			// Colour values are offset by one from the array index: an eveColor whose int value is
			// 1 enables m_Bg[0], and all other backgrounds are switched off.
			if (i == (int)data.eveColor - 1)
			{
				m_Bg[i].SetActive(true);
			}
			else
			{
				m_Bg[i].SetActive(false);
			}
		}
		
		SetRendererTexture(m_LCLIconRenderer, m_CurrentEVELCLItemData.eveIconPathL);
		SetRendererTexture(m_PlugRenderer, m_CurrentEVELCLItemData.plugImg);
		
		EVELCLItemSkillData currentSkill = m_CurrentEVELCLItemData.GetCurrentSkill(); // get and update
		// Read after GetCurrentSkill, whose call the existing note marks as also updating the
		// item.
		m_CurrentSkillId = m_CurrentEVELCLItemData.GetCurrentSelectedSkillId();
		
		RefreshSkillData(currentSkill);
	}
	
	/// <summary>
	/// Looks the image up in the area manager's texture cache. On a hit it assigns the texture with
	/// clamped wrapping and shows the renderer; on a miss it hides the renderer. If the current
	/// area manager is not an EVEEventAreaManager, the renderer is left as it was.
	/// </summary>
	private void SetRendererTexture(Renderer targetRenderer, string imagePath)
	{
		EVEEventAreaManager mgr = AreaManager.GetInstance() as EVEEventAreaManager;
		if (mgr != null)
		{
			Texture2D t = null;
			if (mgr.GetTextureFromCache (imagePath, ref t))
			{
				targetRenderer.material.mainTexture = t;
				targetRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
				targetRenderer.gameObject.SetActive(true);
			}
			else
			{
				targetRenderer.gameObject.SetActive(false);
			}
		}
	}
	
	public void RefreshSkillData(EVELCLItemSkillData currentSkill)
	{
		// Does nothing until Initialize has stored item data.
		if (m_CurrentEVELCLItemData != null)
		{
			m_LCLItemSKill.Setup(currentSkill, m_CurrentEVELCLItemData.eveColor);
		}
	}
	
	public void RefreshCurrentSkill(int skillID)
	{
		EVELCLItemSkillData currentSkill = m_CurrentEVELCLItemData.RefreshCurrentSkill(skillID);
		
		RefreshSkillData(currentSkill);
	}
	
	// button callback method for lclItemSkill
	private void OnPressedEditButton(EX2D_Button button)
	{
		// A registered delegate takes over entirely. Otherwise a skill list prefab is loaded from
		// Resources and handed this item's skills, selected id, colour and OnSkillListClosed as
		// its close callback.
		if (m_buttonDelegate != null)
		{
			m_buttonDelegate(m_CurrentEVELCLItemData, this);
			return;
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
	
	private void OnSkillListClosed(int skillId)
	{
		// The same id as before ends here without a network request.
		if (m_CurrentSkillId == skillId)
		{
			return ;
		}
		
		// set current skill
		m_CurrentSkillId = skillId;
		// Updates the item data and display first, so the request below reads the skill id back
		// from GetCurrentSkill, with the area manager's OnSetEveSkill handling the response.
		RefreshCurrentSkill(m_CurrentSkillId);
		
		EVEEventAreaManager manager = AreaManager.GetInstance() as EVEEventAreaManager;
		
		NetworkRequestManager.GetInstance().RequestSetEVESkill(
			AbstractNetworkAction.userId,
			m_CurrentEVELCLItemData.eveID,
			m_CurrentEVELCLItemData.GetCurrentSkill().skillId,
			manager.OnSetEveSkill
		);
	}
	
	public void SetEditButtonDelegate(OnPressedEditButtonDelegate buttonDelegate)
	{
		m_buttonDelegate = buttonDelegate;
	}
	
	public EVELCLItemData GetEVELCLItemData()
	{
		return m_CurrentEVELCLItemData;
	}
}
