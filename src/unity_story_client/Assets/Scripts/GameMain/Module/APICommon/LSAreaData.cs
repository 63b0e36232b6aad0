/// <summary>
/// LocalSave用エリアデータ.
/// </summary>
public class LSAreaData
{
    /// <summary>.
    /// エリアID.
    /// </summary>
    public int id;
    
    /// <summary>.
    /// ワールドID.
    /// </summary>
    public int worldId;

    /// <summary>.
    /// エリア名.
    /// </summary>
    public string name;

    /// <summary>
    /// 引継ぎもとのエリアID.
    /// </summary>
    public int prevArea;

    /// <summary>.
    /// 報酬カードID.
    /// </summary>
    public int cardId;

    /// <summary>.
    /// 報酬クリスタル個数.
    /// </summary>
    public int crystal;

    /// <summary>.
    /// ステータス.
    /// </summary>
    public int state;

    /// <summary>.
	/// 画像名.
	/// </summary>
    public string imgName;
    
    public string iconAssetName;
    
    public int iconAssetVer;

    public float x;
    public float y;


    //ギルド終点座標.
    public float guildX;
    public float guildY;
    //調査ミッション座標
    public float missionX;
    public float missionY;

    public int bgmId = 1;

    public bool hasEasyMode;
    public bool hasHardMode;

    /// <summary>
    /// 恩恵エリア用に拡張.
    /// </summary>
    public bool hasExtraMode;

    /// <summary>.
    /// BGMイントロ長さ.
    /// </summary>
    public float bgmIntroLen;

    //  新イベント対応START

    /// <summary>
    /// イベントエリアタイプ.
    /// </summary>
    public int eventAreaType;

    /// <summary>
    /// エリア背景用アセットバンドル名.
    /// </summary>
    public string bgAssetName;

    public int bgAssetVer;
    //  新イベント対応END

    // リサイタル対応

    /// <summary>
    /// 死にイベントエリアデータ.
    /// </summary>
    public LSDieEventAreaData dieEventData;

    // こにイベント対応

    /// <summary>
    /// こにイベントエリアデータ.
    /// </summary>
    public LSKonyEventAreaData konyEventData;

    public LSEVEAreaData eveEventData;

    /// <summary>.
    /// Gather.Sephiroth Event Area Data.
    /// </summary>
    public LSSacredWorldAreaData sacredWorldEventData;

    /// <summary>
    /// DreamRosalys用のLSイベントデータ.
    /// </summary>
    public LSUHGEventAreaData uhgEventData;

    /// <summary>
    /// Esterella用のLSイベントデータ.
    /// </summary>
    public LSEsterellaEventAreaData esterellaEventData;

    /// <summary>
    /// MarelessReverie用のLSイベントデータ.
    /// </summary>
	public LSMarelessReverieEventAreaData marelessReverieEventData;

    /// <summary>
    /// ホームで表示するカード用の座標.
    /// </summary>
    public float recollectionX = 100f;

    /// <summary>
    /// ホームで表示するカード用の座標.
    /// </summary>
    public float recollectionY = 100f;

    /// <summary>
    /// 報酬のカードデータ.
    /// </summary>
    public LSCardData rewardCard;

    /// <summary>
    /// Easyで受け取る報酬のカードデータ.
    /// </summary>
    public LSCardData rewardCardEasy;

    /// <summary>
    /// Hardで受け取る報酬のカードデータ.
    /// </summary>
    public LSCardData rewardCardHard;

    /// <summary>
    /// ギルドマスターの画像１枚絵.
    /// </summary>
	public string guildMasterImg;

    /// <summary>
    /// ギルドマスターの背景用画像.
    /// </summary>
	public string guildMasterBgImg;

    /// <summary>
    /// クエストクリア時の追加報酬表示文.
    /// </summary>
    public string clearRewardMsg1;

    /// <summary>
    /// クエストクリア時の追加報酬表示文.
    /// </summary>
    public string clearRewardMsg2;

    /// <summary>
    /// BGM用.
    /// </summary>
    public int bgmIntroId = -1;
}
