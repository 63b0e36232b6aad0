/*
 * Describes special answer panels from a skill: their count, up to four attribute overrides, a
 * rate, the skill type and per-panel results. It derives from Coop2PSocketDataBase rather than the
 * skill base. The constants hold JSON key names, including sub and ext prefixes.
 */
using System;
using UnityEngine;

[Serializable]
public class Coop2PSkillSpecialPanelData : Coop2PSocketDataBase
{

	#region Fields
	
	public const string RAID_NUM_PANEL = "spnum";
	public const string RAID_PANEL_TYPE = "sptyp";
	public const string RAID_RATIO_TYPE = "sprty";
	public const string RAID_RATIO_VALUE = "sprvl";
	
	public const string RAID_PANEL_TYPE_2 = "sptyp2";
	public const string RAID_RATIO_TYPE_2 = "sprty2";
	public const string RAID_RATIO_VALUE_2 = "sprvl2";
	public const string RAID_RATIO_VALUE_RATE = "sprrt";
	
	public const string RAID_RATIO_VALUE_SUB_PREFIX = "sub";
	public const string RAID_RATIO_VALUE_EXT_PREFIX = "ext";
	
	public int numSpPanel = 0;
	/// <summary>
	/// -1 marks an attribute as unset; HasPanelChangeAttribute is true as soon as any of the four
	/// differs from -1.
	/// </summary>
	public int attr1 = -1;
	public int attr2 = -1;
	public int attr3 = -1;
	public int attr4 = -1;
	public float rate = 1f;
	public QuizManager.SpPanelResult[] panelResultList;
    public SkillData.Type skillDataType = SkillData.Type.Invalid;
	#endregion Fields
	
	#region Properties
	
	public bool HasPanelChangeAttribute
	{
		get 
		{ 
			return attr1 != -1 || attr2 != -1 || attr3 != -1 || attr4 != -1; 
		}
	}
	
	#endregion Properties
}
