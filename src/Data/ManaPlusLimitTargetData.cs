/*
 * Holds a mana plus limit target parsed from JSON: a type, a limit and a list of integer ids from
 * the "b" array. ToJson writes back only the type and the limit.
 */
using System.Collections.Generic;

/// <summary>
/// マナプラス解除クエストの対象情報
/// </summary>
public class ManaPlusLimitTargetData : AbstractData
{
	public const string MANA_PLUS_TARGET = "mmInfo";
    public const string MANA_PLUS_TYPE = "t";
    public const string MANA_PLUS_LIMIT = "pLmt";
    public const string MANA_PLUS_LIMIT_TARGET_BREED = "b";

    public int manaPlusType;
    public int manaPlusLimit;
    public List<int> breedList = new List<int>();

    public ManaPlusLimitTargetData()
    {

    }

    public override void json2Data(JSONObject jsonObj)
    {
        manaPlusType = this.getJsonIntField(jsonObj, MANA_PLUS_TYPE);
        manaPlusLimit = this.getJsonIntField(jsonObj, MANA_PLUS_LIMIT);
		
		JSONObject breedArray = jsonObj.GetField(MANA_PLUS_LIMIT_TARGET_BREED);
		// A missing "b" key leaves breedList as it was; each number is cast to int, dropping any
		// fraction, and appended without clearing, so repeated calls accumulate.
		if (breedArray != null)
		{
			for (int index = 0; index < breedArray.list.Count; index ++)
			{
				JSONObject breedData = (JSONObject)breedArray.list[index];
				int id = (int)breedData.n;
				breedList.Add(id);
			}
		}

    }

	/// <summary>
	/// マナプラスのロールバック用に使う、現状態をそっくりそのまま入れる
	/// </summary>
	/// <returns></returns>
	public JSONObject ToJson()
	{
		// breedList is not written, so json2Data on this output leaves the list untouched.
		JSONObject resJobj = new JSONObject(JSONObject.Type.OBJECT);
		resJobj.AddField(MANA_PLUS_TYPE, manaPlusType);
		resJobj.AddField(MANA_PLUS_LIMIT, manaPlusLimit);
		return resJobj;
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
