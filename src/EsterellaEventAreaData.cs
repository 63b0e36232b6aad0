/*
 * Reads one event area's icons, rule page, point balance and point-recovery timings from a server
 * JSON object, passing a default for each key, and stamps the time of that read. validateData
 * accepts every parsed instance.
 */
using System.Text;

public class EsterellaEventAreaData : AbstractData
{
    public int boxId;
    public int point;
    public int pointGeneratorAssetVersion = 0;
    public int currentPrizeBoxPoint = 0;
    public float timeStamp = 0f;

    public string buttonImageName = string.Empty;
    public string ruleButtonImageName = string.Empty;
    public string ruleUrl = string.Empty;
    public string ruleTitle = string.Empty;
    /// <summary>
    /// float.MaxValue is the fallback for both recovery times when their keys are absent.
    /// </summary>
    public float pointRecoveryTime = float.MaxValue;
    public float pointMaxRecoveryTime = float.MaxValue;
    public string pointGeneratorTipImage = string.Empty;
    public string pointGeneratorAssetname = string.Empty;
    /// <summary>
    /// int.MaxValue is the fallback when "pbUnitPt" is missing.
    /// </summary>
    public int prizeBoxCost = int.MaxValue;
 
	public override void json2Data( JSONObject jsonObj )
    {
        buttonImageName = jsonObj.GetString("mapIcn", string.Empty);
        boxId = jsonObj.GetInt("boxId", 0);// カードボックス・トレードID
        ruleButtonImageName = jsonObj.GetString("ruleIcn", string.Empty);//ルールボタン画像
        ruleUrl = jsonObj.GetString("ruleUrl", string.Empty);//ルール用unity url
        ruleTitle = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "ruleTitle"));//ルールタイトル
        point = getJsonIntField(jsonObj, "pt", 0);// 現在の所持ポイント数
        pointRecoveryTime = getJsonFloatField(jsonObj, "ptRecoveryTime", float.MaxValue);//ポイント回復アニメーションの秒数
        pointMaxRecoveryTime = getJsonFloatField(jsonObj, "ptMaxTime", float.MaxValue);//満タン状態から5ptまで回復にかかる秒数
        pointGeneratorTipImage = getJsonStrField(jsonObj, "ptPlaceTipsImg");//ptPlaceTipsImgは５アイコン真上に出現する矢印画像のファイル名
        pointGeneratorAssetname = getJsonStrField(jsonObj, "ptPlaceAst");//ここに出てくるアイコンファイル名
        pointGeneratorAssetVersion = getJsonIntField(jsonObj, "ptPlaceAstVer", 0);//上記の画像のversion
        currentPrizeBoxPoint = getJsonIntField(jsonObj, "evPt", 0);//現在のイベントPtカード所持数　何個あるか
		prizeBoxCost = getJsonIntField(jsonObj, "pbUnitPt", int.MaxValue);//景品交換所で何ポイント使ったか
		// Time.time is seconds since the game started, so this records when the point value above
		// was read.
		timeStamp = UnityEngine.Time.time;
    }

	public override bool validateData()
	{
		// No field is checked, so even an empty JSON object yields valid data.
		return true;
	}

}
