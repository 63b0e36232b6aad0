/*
 * Reads a special-panel skill result from JSON. For each panel it collects panel types and their
 * ratio settings from indexed field names, then reads the four attribute-change values, the colour
 * rate and the skill type, and finally calls RaidSkillData.Deserialize for the shared fields.
 */
using System;
using System.Collections.Generic;

public class RaidSkillSpecialPanelData : RaidSkillData
{
	public const string RAID_NUM_PANEL					= "spnum";
	public const string RAID_PANEL_TYPE					= "sptyp";
	public const string RAID_RATIO_TYPE					= "sprty";
	public const string RAID_RATIO_VALUE				= "sprvl";
	public const string RAID_RATIO_VALUE_SUB_PREFIX		= "sub";
	public const string RAID_RATIO_VALUE_EXT_PREFIX		= "ext";
	public const string RAID_RATIO_VALUE_RATE			= "sprrt";

	public int numSpPanel;
	public QuizManager.SpPanelResult[] panelResultList;

	// 属性変更スキル
	public int attr1 = -1;
	public int attr2 = -1;
	public int attr3 = -1;
	public int attr4 = -1;

	/// <summary>
	/// True when any of the four attributes differs from -1, the value used both as the initial
	/// value and as the default when a field is missing.
	/// </summary>
	public bool HasPanelChangeAttribute
	{
		get
		{
			return attr1 != -1 || attr2 != -1 || attr3 != -1 || attr4 != -1;
		}
	}

	public float rate = 1f;	// 拡張パネル使用時の色変倍率

	public SkillData.Type skillDataType = SkillData.Type.Invalid;

	public RaidSkillSpecialPanelData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		numSpPanel = jsonObj.GetInt( RAID_NUM_PANEL, 0 );

		// With a count of zero or less, panelResultList is not assigned here.
		if( numSpPanel > 0 )
		{
			panelResultList = new QuizManager.SpPanelResult[numSpPanel];
			
			for( int i = 0; i < numSpPanel; i++ )
			{
				QuizManager.SpPanelResult spPanelResult = new QuizManager.SpPanelResult();
				panelResultList[i] = spPanelResult;
				
				spPanelResult.panelTypes = new List<int>();
				spPanelResult.ratioTypeDic  = new Dictionary<int, int>();
				spPanelResult.ratioValueDic = new Dictionary<int, int>();

				spPanelResult.ratioValueSubDic	= new Dictionary<int, int>();
				spPanelResult.ratioValueExtDic	= new Dictionary<int, int>();

				// There is no upper bound: the loop stops at the first missing or non-positive
				// panel type, since GetInt defaults to -1.
				for( int num = 0; ; num++ )
				{
					string panelTypeField  = RAID_PANEL_TYPE;
					string ratioTypeField  = RAID_RATIO_TYPE;
					string ratioValueField = RAID_RATIO_VALUE;

					// Example key names for panel i=2: num=0 reads "sptyp2", num=1 reads
					// "sptyp2_2", and num=2 reads "sptyp3_2".
					if( num > 0 )
					{
						panelTypeField  += (num + 1).ToString() + "_";
						ratioTypeField  += (num + 1).ToString() + "_";
						ratioValueField += (num + 1).ToString() + "_";
					}

					int panelType = jsonObj.GetInt( panelTypeField + i, -1 );
					if( panelType <= 0 )
					{
						break;
					}
					spPanelResult.panelTypes.Add( panelType );

					int ratioType = jsonObj.GetInt( ratioTypeField + i, 0 );
					// The panel type is the dictionary key, so a repeated type within one panel
					// makes Dictionary.Add throw.
					spPanelResult.ratioTypeDic.Add( panelType, ratioType );

					int ratioValue = jsonObj.GetInt( ratioValueField + i, 0 );
					spPanelResult.ratioValueDic.Add( panelType, ratioValue );

					// The sub and ext keys are built from the ratio-type name, not the ratio-value
					// name. For num=0 and i=1 this gives "sprty1sub", and the entry is stored only
					// if that field exists.
					string ratioValueSubField = ratioTypeField + i + RAID_RATIO_VALUE_SUB_PREFIX;
					if( jsonObj.HasField( ratioValueSubField ) == true )
					{
						int ratioValueSub = jsonObj.GetInt( ratioValueSubField, 0 );
						spPanelResult.ratioValueSubDic.Add( panelType, ratioValueSub );
					}

					string ratioValueExtField = ratioTypeField + i + RAID_RATIO_VALUE_EXT_PREFIX;
					if( jsonObj.HasField( ratioValueExtField ) == true )
					{
						int ratioValueExt = jsonObj.GetInt( ratioValueExtField, 0 );
						spPanelResult.ratioValueExtDic.Add( panelType, ratioValueExt );
					}
				}
			}
		}

		attr1			= jsonObj.GetInt( "sspat1", -1 );
		attr2			= jsonObj.GetInt( "sspat2", -1 );
		attr3			= jsonObj.GetInt( "sspat3", -1 );
		attr4			= jsonObj.GetInt( "sspat4", -1 );
		rate			= jsonObj.GetFloat( "ssrate", 1 );
		skillDataType	= (SkillData.Type)jsonObj.GetInt( "sspct", 0 );

		// The base fields sst, sstt and ssemid are read last, from the same object.
		base.Deserialize( jsonObj );
	}
}
