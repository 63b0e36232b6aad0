using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class AIScriptData
{
	/// <summary>
	/// These short keys are shared by data2Json and json2Data, so changing one stops JSON written
	/// under the old key from being read.
	/// </summary>
	public const string KEY_VERSION = "ver";
	public const string KEY_NUM_GLOBALVAL = "ngv";
	public const string KEY_STRING_LIST = "stl";
	public const string KEY_STRING_VALUE = "ss"; 
	public const string KEY_CODE_LIST = "cdl";
	public const string KEY_OPERATE = "op";
	public const string KEY_FLAG = "flg";
	public const string KEY_DATA = "data";
	public const string KEY_ADDR_MAIN = "admn";
	public const string KEY_ADDR_SKILLCOUNTER = "adsc";
	public const string KEY_ADDR_COUNTER = "adct";
	public const string KEY_ADDR_ALWAYSSKILLCOUNTER = "adasc";
	public const string KEY_MOTION_NAME_ADDR_STRING = "malst";
	public const string KEY_ADDR_ENEMYDEAD = "enmdd";
	public const string KEY_ADDR_ENEMYDEADACTION = "enmddact";

	/// <summary>
	/// Only json2Data sets this; after AttachData it stays 0.
	/// </summary>
	int m_versionID = 0;
	List<string> m_stringList;
	List<CodeInfo> m_codeInfoList;
	/// <summary>
	/// data2Json indexes m_codeInfoList from 0 up to this count, so it must not exceed the list's
	/// length; json2Data sets it to the list's actual count.
	/// </summary>
	int m_numCode = 0;
	int m_numGlobalVariable = 0;
	/// <summary>
	/// Handler start addresses. json2Data overwrites each one only when its key is present, so a
	/// missing key keeps the earlier value, which starts at 0.
	/// </summary>
	int m_addrMain;
	int m_addrSkillCounter;
	int m_addrEnemyDead;
	int m_addrCounter;
	int m_addrAlwaysSkillCounter;
	/// <summary>
	/// Written to JSON as one comma-separated string rather than as an array.
	/// </summary>
	List<int> m_motionNameAddrList;
	int m_addrEnemyDeadAction;

#region properties
	public List<string> StringList
	{
		get
		{
			return m_stringList;
		}
	}

	public List<CodeInfo> CodeInfoList
	{
		get
		{
			return m_codeInfoList;
		}
	}

	public int NumCode
	{
		get
		{
			return m_numCode;
		}
	}

	public int NumGlobalVariable
	{
		get
		{
			return m_numGlobalVariable;
		}
	}

	public int VersionID
	{
		get
		{
			return m_versionID;
		}
	}

	public int BaseAddrMain
	{
		get
		{
			return m_addrMain;
		}
	}

	public int BaseAddrSkillCounter
	{
		get
		{
			return m_addrSkillCounter;
		}
	}

	public int BaseAddrCounter
	{
		get
		{
			return m_addrCounter;
		}
	}

	public int BaseAddrAlwaysSkillCounter
	{
		get
		{
			return m_addrAlwaysSkillCounter;
		}
	}

	public int BaseAddrEnemyDead
	{
		get
		{
			return m_addrEnemyDead;
		}
	}

	public int BaseAddrEnemyDeadAction
	{
		get
		{
			return m_addrEnemyDeadAction;
		}
	}
#endregion properties

	public AIScriptData()
	{
	}

	/// <summary>
	/// The lists are reference types assigned directly, so this object shares them with the export
	/// and later changes to those lists show here.
	/// </summary>
	public void AttachData(AIScriptCompiler.AIEXPORT_DATA data) 
	{
		m_stringList = data.stringList;
		m_codeInfoList = data.codeInfoList;
		m_numCode = data.numCode;
		m_numGlobalVariable = data.numGlobalVariable;
		m_addrMain = data.addrFuncMain;
		m_addrSkillCounter = data.addrFuncSkillCounter;
		m_addrEnemyDead = data.addrFuncEnemyDead;
		m_addrAlwaysSkillCounter = data.addrFuncAlwaysSkillCounter;
		m_addrCounter = data.addrFuncCounter;
		m_motionNameAddrList = data.motionNameAddrList;
		m_addrEnemyDeadAction = data.addrFuncEnemyDeadAction;
	}

    /// <summary>
    /// The version is always written as 2, whatever m_versionID holds, and m_stringList must
    /// already be set because its Count is read.
    /// </summary>
    public JSONObject data2Json()
    {
        
        JSONObject json = new JSONObject();

        json.AddField(AIScriptData.KEY_VERSION,2);
        json.AddField(AIScriptData.KEY_NUM_GLOBALVAL, m_numGlobalVariable);
        json.AddField(AIScriptData.KEY_ADDR_MAIN, m_addrMain);
        json.AddField(AIScriptData.KEY_ADDR_COUNTER, m_addrCounter);
        json.AddField(AIScriptData.KEY_ADDR_SKILLCOUNTER, m_addrSkillCounter);
        json.AddField(AIScriptData.KEY_ADDR_ALWAYSSKILLCOUNTER, m_addrAlwaysSkillCounter);
		json.AddField(AIScriptData.KEY_ADDR_ENEMYDEAD, m_addrEnemyDead); 
		json.AddField(AIScriptData.KEY_ADDR_ENEMYDEADACTION, m_addrEnemyDeadAction);

        // An empty string table leaves the key out; json2Data then builds an empty list.
        if (m_stringList.Count > 0) 
        {
            var arr = new JSONObject(JSONObject.Type.ARRAY);
            foreach (string stringValue in m_stringList)
            {
                var stringObj = new JSONObject(JSONObject.Type.OBJECT);
                stringObj.AddField(AIScriptData.KEY_STRING_VALUE, stringValue);
                arr.Add(stringObj);
            }
            json.AddField(AIScriptData.KEY_STRING_LIST, arr);
        }

		// state名を以下の形式のcsv形式にして出力
		// motion0,motion1,motion2,motion3
        if ((m_motionNameAddrList != null) && (m_motionNameAddrList.Count > 0))
        {
			List<string> motionNumStringList = new List<string>();

			foreach (int motionNum in m_motionNameAddrList)
			{
				motionNumStringList.Add (motionNum.ToString());
			}

			// For example, addresses 3, 7 and 12 become "3,7,12".
			string motionNameAddr = string.Join(",", motionNumStringList.ToArray());

			json.AddField(AIScriptData.KEY_MOTION_NAME_ADDR_STRING, motionNameAddr);
        }

        // With no code the method returns null, and the header fields built above are discarded.
        if (m_numCode > 0)
        {
            var arr = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < m_numCode; i++)
            {
                CodeInfo codeInfo = m_codeInfoList[i];
                var codeInfoObj = new JSONObject(JSONObject.Type.OBJECT);
                // The enum is stored as its integer, and json2Data casts it back to OPERATEID.
                codeInfoObj.AddField(AIScriptData.KEY_OPERATE, (int)codeInfo.operate);
                codeInfoObj.AddField(AIScriptData.KEY_FLAG, codeInfo.flag);
                codeInfoObj.AddField(AIScriptData.KEY_DATA, codeInfo.data);
                arr.Add(codeInfoObj);
            }
            json.AddField(AIScriptData.KEY_CODE_LIST, arr);
        }
        else
        {
            return null;
        }

        return (json);
    }

	/// <summary>
	/// Both lists are replaced with new ones. Missing version, global count or per-instruction
	/// fields read as 0.
	/// </summary>
	public void json2Data(JSONObject jsonObject)
	{
		m_versionID = jsonObject.GetInt (KEY_VERSION, 0);
		m_numGlobalVariable	= jsonObject.GetInt (KEY_NUM_GLOBALVAL, 0);

		m_stringList = new List<string> ();

		if (jsonObject.HasField (KEY_STRING_LIST))
		{
			ArrayList stringList = jsonObject.GetField (KEY_STRING_LIST).list;

			if (stringList != null) 
			{
				foreach (JSONObject stringObj in stringList) 
				{
					// A string entry without the value key becomes an empty string, because
					// getJsonStrField returns empty and decoding keeps it empty.
					string str = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (stringObj, KEY_STRING_VALUE));
					m_stringList.Add (str);
				}
			}
		}

		m_codeInfoList = new List<CodeInfo> ();

		if (jsonObject.HasField (KEY_CODE_LIST))
		{
			ArrayList infoList = jsonObject.GetField (KEY_CODE_LIST).list;

			if (infoList != null) 
			{
				foreach (JSONObject infoObj in infoList) 
				{
					CodeInfo codeInfo = new CodeInfo ();
					codeInfo.operate = (OPERATEID)infoObj.GetInt (KEY_OPERATE, 0);
					codeInfo.flag = infoObj.GetInt (KEY_FLAG, 0);
					codeInfo.data = infoObj.GetInt (KEY_DATA, 0);
					m_codeInfoList.Add (codeInfo);
				}
			}
		}

		// Recomputed from the parsed entries, so NumCode always matches CodeInfoList here.
		m_numCode = m_codeInfoList.Count;
		
		if (jsonObject.HasField (KEY_ADDR_MAIN))
		{
			m_addrMain = jsonObject.GetInt (KEY_ADDR_MAIN, 0);
		}
		
		if (jsonObject.HasField (KEY_ADDR_COUNTER))
		{
			m_addrCounter = jsonObject.GetInt (KEY_ADDR_COUNTER, 0);
		}
		
		if (jsonObject.HasField (KEY_ADDR_SKILLCOUNTER))
		{
			m_addrSkillCounter = jsonObject.GetInt (KEY_ADDR_SKILLCOUNTER, 0);
		}
        
		if (jsonObject.HasField (KEY_ADDR_ALWAYSSKILLCOUNTER))
		{
			m_addrAlwaysSkillCounter = jsonObject.GetInt (KEY_ADDR_ALWAYSSKILLCOUNTER, 0);
		}

		if (jsonObject.HasField (KEY_ADDR_ENEMYDEAD))
		{
			m_addrEnemyDead = jsonObject.GetInt (KEY_ADDR_ENEMYDEAD, 0);
		}

		if (jsonObject.HasField (KEY_ADDR_ENEMYDEADACTION))
		{
			m_addrEnemyDeadAction = jsonObject.GetInt (KEY_ADDR_ENEMYDEADACTION, 0);
		}
	}


	/// <summary>
	/// Performs no checks and returns true for any content.
	/// </summary>
	public bool validateData()
	{
		return true;
	}

    /// <summary>
    /// Returns an empty string instead of null when the field is absent, so callers do not need a
    /// null check.
    /// </summary>
    string getJsonStrField(JSONObject jsonObject, string name)
    {
        var obj = jsonObject.GetField(name);
        if (obj == null)
        {
            return string.Empty;
        }
        return obj.str;
    }

    public static string convertJSONUnicode2UTF8WithoutEncoding(string str) 
    {
        /// 一度エンコードされたか否か
        str = DecodeEncodedNonAsciiCharacters(str, false);
        return str;
    }

    private static String DecodeEncodedNonAsciiCharacters(string val, bool enableEncode)
    {
		string url = string.Empty;

		if (enableEncode)
		{
        	url = UnityEngine.WWW.UnEscapeURL(val);
		}
		else
		{
			url = val;
		}

        // A null input is also caught here and returned as an empty string.
        if (url == string.Empty || string.IsNullOrEmpty(url)) 
        {
            return string.Empty;
        }

        string decode = Regex.Replace(url,
            @"\\u(?<Value>[a-fA-F0-9]{4})",
			(m)=>{
				return ((char)Int32.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString();
			});

        return decode;
    }
}
