/// <summary>
/// ワールドマップで再生する演出 (dataRequest の "wef")
/// </summary>
public class WorldEffectData : AbstractData {
  /// <summary>
  /// 演出の種類
  /// </summary>
  public enum WorldEffectType {
    NORMAL = 0,							// アセットのみ
    NEED_IMAGE_VOICE_DL,				// 画像とボイスも使う (カウントダウン)
    NEED_IMAGE_VOICE_DL_BACKBUTTON,		// 画像とボイスも使う、戻るボタンで閉じる
  }

  /// <summary>
  /// カウントダウン演出の素材
  /// </summary>
  public class CountDownData {
    public string charaImgPath = string.Empty;
    public string dateImgPath = string.Empty;			// 残り日数(1の位)
    public string dateImgPathTenDigit = string.Empty;	// 残り日数(10の位)
    public string bgImgPath = string.Empty;
    public AssetFileData voice;
  }

  public int effectType;
  public AssetFileData asset;
  public CountDownData countDownData;
  public ItemCommon reward;				// 演出で見せる報酬
  public ItemCommon dialogReward;			// ダイアログで見せる報酬
  public string dialogText = string.Empty;
  public string notificationTitle = string.Empty;
  public string url = string.Empty;

  public override void json2Data(JSONObject jsonObject) {
    effectType = getJsonIntField(jsonObject, "type", 0);
    asset = new AssetFileData(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "astName")), getJsonIntField(jsonObject, "astVer", 0));
    dialogText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "dlgText"), true);
    notificationTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ntfTitle"));
    url = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "url"));

    countDownData = null;
    if (jsonObject.HasField("countDown")) {
      JSONObject countDownJson = jsonObject.GetField("countDown");
      countDownData = new CountDownData();
      countDownData.charaImgPath = getJsonStrField(countDownJson, "charaImg");
      countDownData.dateImgPath = getJsonStrField(countDownJson, "dateImg");
      countDownData.dateImgPathTenDigit = getJsonStrField(countDownJson, "dateImgTen");
      countDownData.bgImgPath = getJsonStrField(countDownJson, "bgImg");
      if (countDownJson.HasField("voice")) {
        countDownData.voice = new AssetFileData(getJsonStrField(countDownJson, "voice"), getJsonIntField(countDownJson, "voiceVer", 0));
      }
    }

    reward = null;
    if (jsonObject.HasField("reward")) {
      reward = new ItemCommon();
      reward.json2Data(jsonObject.GetField("reward"));
    }

    dialogReward = null;
    if (jsonObject.HasField("dlgReward")) {
      dialogReward = new ItemCommon();
      dialogReward.json2Data(jsonObject.GetField("dlgReward"));
    }
  }

  public WorldEffectType GetWorldEffectType() {
    return (WorldEffectType)effectType;
  }

  public override bool validateData() {
    return asset != null && !string.IsNullOrEmpty(asset.FileName);
  }
}
