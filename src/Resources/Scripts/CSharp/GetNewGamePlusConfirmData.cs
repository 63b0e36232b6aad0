using System;

/// <summary>
/// 盾2弾開放申請承認情報（モデルデータ）
/// </summary>
public class GetNewGamePlusConfirmData : AbstractData
{
    // ---------------------------------------------------
    #region 変数
    // 必要な結晶数
    private int needCrystal;

    // 所持結晶数
    private int haveCrystal;

    // 申請できる状態か？
    private bool canNewGamePlus;

    // 承認文字列
    private string confirmStr = string.Empty;
    #endregion

    // 定数
    private const int OVER_LIMIT_STATUS = -6;


    // ---------------------------------------------------
    #region JSON正規化
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GetNewGamePlusConfirmData()
    {
    }


    /// <summary>
    /// jsonから変数に書き出し
    /// </summary>
    /// <param name="jsonObject">Json object.</param>
    public override void json2Data(JSONObject jsonObject)
    {
        this.confirmStr = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "confirmStr"));

        this.confirmStr = this.confirmStr.Replace("@@", "\n");

        // 必要な結晶数
        this.needCrystal = getJsonIntField(jsonObject, "needCrystal", 0);

        // 所持結晶数
        this.haveCrystal = getJsonIntField(jsonObject, "haveCrystal", 0);

        // アイテムが既に使われて申請できない場合は値が入る
        var status = jsonObject.GetInt("status", 0);
        this.canNewGamePlus = (status != OVER_LIMIT_STATUS);
    }


    /// <summary>
    /// データ出力
    /// </summary>
    public void printData()
    {
    }


    /// <summary>
    /// 検証
    /// </summary>
    public override bool validateData()
    {
        return true;
    }
    #endregion

    
    /// <summary>
    /// 確認文字取得
    /// </summary>
    public string GetConfirmString()
    {
        return this.confirmStr;
    }


    /// <summary>
    /// 結晶数文字取得
    /// </summary>
    /// <returns></returns>
    public string GetCrystalInfoString()
    {
        return string.Format(GameString.GetString("CONFIRM_NEW_GAME_PLUS"), new object[] { this.needCrystal, this.haveCrystal });
    }

    /// <summary>
    /// 申請状態可能か？
    /// </summary>
    /// <returns>The new game plus.</returns>
    public bool CanNewGamePlus()
    {
        return this.canNewGamePlus;
    }
}
