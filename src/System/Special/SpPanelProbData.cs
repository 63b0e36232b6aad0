/*
 * Holds one probability entry: a prob value and a list of types, each with a ratio type and a
 * ratio value, plus optional Sub and Ext ratio values. json2Data reads numbered key groups until a
 * type is missing, and the setters let other loaders fill the same fields from LS records.
 */
using System.Collections.Generic;
public class SpPanelProbData : AbstractData
{
	public const string PANELDATA_PROB = "prob";
	public const string PANELDATA_TYPE = "type";
	public const string PANELDATA_RATIOTYPE = "ratioType";
	public const string PANELDATA_RATIOVALUE = "ratioValue";

	public const string PANELDATA_RATIOVALUE_SUB_PREFIX = "Sub";
	public const string PANELDATA_RATIOVALUE_EXT_PREFIX = "Ext";

	private int	m_prob;
	private List<int> m_types;
	private Dictionary<int,int> m_ratioTypeDic;
	private Dictionary<int,int> m_ratioValueDic;
	private Dictionary<int,int> m_ratioValueSubDic;
	private Dictionary<int,int> m_ratioValueExtDic;
	
	public SpPanelProbData()
	{
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		m_prob = jsonObj.GetInt(PANELDATA_PROB, 0);
		m_types = new List<int>();
		m_ratioTypeDic = new Dictionary<int,int>();
		m_ratioValueDic = new Dictionary<int,int>();
		m_ratioValueSubDic = new Dictionary<int,int>();
		m_ratioValueExtDic = new Dictionary<int,int>();

		// Key groups are numbered from the second one on: index 0 reads type, ratioType and
		// ratioValue, index 1 reads type2, ratioType2 and ratioValue2, and so on.
		int i = 0;
		while(true)
		{
			string type = PANELDATA_TYPE;
			string ratioType = PANELDATA_RATIOTYPE;
			string ratioValue = PANELDATA_RATIOVALUE;

			if(i > 0 )
			{
				type += (i + 1).ToString();
				ratioType += (i + 1).ToString();
				ratioValue += (i + 1).ToString();
			}
			int key = jsonObj.GetInt(type,-1);
			// A missing or negative type ends the list, so the numbering must have no gaps, and an
			// entry with no type key yields no types at all.
			if(key < 0)
			{
				break;
			}
			m_types.Add(key);
			{
				int attribute = jsonObj.GetInt(ratioType,0);
				// Dictionary.Add throws if the same type value appears twice.
				m_ratioTypeDic.Add(key,attribute);
			}
			{
				int ratio = jsonObj.GetInt(ratioValue,0);
				m_ratioValueDic.Add(key,ratio);
			}
			// Sub and Ext values are stored only when present, for example under ratioValueSub or
			// ratioValue2Ext, so a type may be absent from these two maps.
			string subKey = ratioValue + PANELDATA_RATIOVALUE_SUB_PREFIX;
			if (jsonObj.HasField(subKey))
			{
				int ratio = jsonObj.GetInt(subKey,0);
				m_ratioValueSubDic.Add(key,ratio);
			}
			string extKey = ratioValue + PANELDATA_RATIOVALUE_EXT_PREFIX;
			if (jsonObj.HasField(extKey))
			{
				int ratio = jsonObj.GetInt(extKey,0);
				m_ratioValueExtDic.Add(key,ratio);
			}
			i++;
		}
	}

	public int Prob
	{
		get
		{
			return m_prob;
		}
		set
		{
			m_prob = value;
		}
	}

	public List<int> Types
	{
		get
		{
			return m_types;
		}
		set
		{
			m_types = value;
		}
	}
	
	public Dictionary<int, int> RatioTypeDic
	{
		get
		{
			return m_ratioTypeDic;
		}
		set
		{
			m_ratioTypeDic = value;
		}
	}
	public Dictionary<int, int> RatioValueDic
	{
		get
		{
			return m_ratioValueDic;
		}
		set
		{
			m_ratioValueDic = value;
		}
	}

	public Dictionary<int, int> RatioValueSubDic
	{
		get
		{
			return m_ratioValueSubDic;
		}
		set
		{
			m_ratioValueSubDic = value;
		}
	}
	
	public Dictionary<int, int> RatioValueExtDic
	{
		get
		{
			return m_ratioValueExtDic;
		}
		set
		{
			m_ratioValueExtDic = value;
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
