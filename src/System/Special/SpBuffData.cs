/*
 * Holds one buff entry of five integers (a type, two ratio values, a ratio type and a turn count),
 * read from JSON by json2Data or set one by one through the property setters, which
 * SpSupportData.LSToData uses.
 */
using System;
public class SpBuffData : AbstractData
{
	public const string KEY_TYPE = "type";
	public const string KEY_RATIO_VALUE = "ratioValue";
	public const string KEY_RATIO_VALUE2 = "ratioValue2";
	public const string KEY_RATIO_TYPE = "ratioType";
	public const string KEY_TURN = "turn";
	
	private int m_type;
	private int m_ratioValue;
	private int m_ratioValue2;
	private int m_ratioType;
	private int m_turn;
	
	public SpBuffData()
	{
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		// Each missing key yields 0, so an empty object gives an entry of all zeros.
		m_type = jsonObj.GetInt(KEY_TYPE, 0);
		m_ratioValue = jsonObj.GetInt(KEY_RATIO_VALUE, 0);
		m_ratioValue2 = jsonObj.GetInt(KEY_RATIO_VALUE2, 0);
		m_ratioType = jsonObj.GetInt(KEY_RATIO_TYPE, 0);
		m_turn = jsonObj.GetInt(KEY_TURN, 0);
	}
	
	public int Type
	{
		get
		{
			return m_type;
		}
		set
		{
			m_type = value;
		}
	}
	public int RatioValue
	{
		get
		{
			return m_ratioValue;
		}
		set
		{
			m_ratioValue = value;
		}
	}
	public int RatioValue2
	{
		get
		{
			return m_ratioValue2;
		}
		set
		{
			m_ratioValue2 = value;
		}
	}
	public int RatioType
	{
		get
		{
			return m_ratioType;
		}
		set
		{
			m_ratioType = value;
		}
	}
	public int Turn
	{
		get
		{
			return m_turn;
		}
		set
		{
			m_turn = value;
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
