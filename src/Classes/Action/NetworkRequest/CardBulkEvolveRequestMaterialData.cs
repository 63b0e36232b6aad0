using System.Collections.Generic;
using System.Linq;

//--------------------------------------
// 一括進化に必要な素材 (cardBulkEvolveRequestMaterial)
//--------------------------------------
public class CardBulkEvolveRequestMaterialData : AbstractData
{
	public enum ENABLE_EVOL_STATUS
	{
		ENABLE = 0,				// 進化できる
		SHORTAGE_GOLD,			// ゴールドが足りない
		SHORTAGE_MATERIAL,		// 素材が足りない
	}

	public int requiredGold;
	public string notificationTitle = string.Empty;
	public string notificationUrl = string.Empty;
	public List<BulkEvolveMaterialCardData> allEvoMaterialDataList = new List<BulkEvolveMaterialCardData>();		// 進化素材
	public List<BulkEvolveMaterialCardData> allCompoMaterialDataList = new List<BulkEvolveMaterialCardData>();	// 合成素材

	public override void json2Data(JSONObject jsonObject)
	{
		requiredGold = getJsonIntField(jsonObject, "reqMoney", 0);
		notificationTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ntfTitle"));
		notificationUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ntfUrl"));
		allEvoMaterialDataList = getJsonListField<BulkEvolveMaterialCardData>(jsonObject, "evoMaterial");
		allCompoMaterialDataList = getJsonListField<BulkEvolveMaterialCardData>(jsonObject, "compoMaterial");
	}

	public bool IsEnoughMoney
	{
		get { return requiredGold <= EL_Singleton<PlayersStatus>.GetInstance().Money; }
	}

	public ENABLE_EVOL_STATUS EnableEvolStatus
	{
		get
		{
			if (allEvoMaterialDataList.Concat(allCompoMaterialDataList).Any(data => !data.satisfied))
			{
				return ENABLE_EVOL_STATUS.SHORTAGE_MATERIAL;
			}
			if (!IsEnoughMoney)
			{
				return ENABLE_EVOL_STATUS.SHORTAGE_GOLD;
			}
			return ENABLE_EVOL_STATUS.ENABLE;
		}
	}

	public bool CanEvol
	{
		get { return EnableEvolStatus == ENABLE_EVOL_STATUS.ENABLE; }
	}

	/// <summary>
	/// 素材をカード編集用の情報にして返す
	/// </summary>
	public EditCardInfo[] GetMaterialEditCardInfos()
	{
		return allEvoMaterialDataList.Concat(allCompoMaterialDataList).Select(data => new EditCardInfo(data)).ToArray();
	}

	public EditCardInfo[] GetMaterialEditCardInfosSortedRarity()
	{
		return GetMaterialEditCardInfos().OrderByDescending(info => info.rarity).ToArray();
	}

	public override bool validateData()
	{
		return true;
	}
}
