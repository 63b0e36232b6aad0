/*
 * Sends a deck update and reports the decks and main deck number it gets back to
 * recieveUserDeckChange. doAction first builds one array of positive user card IDs per deck from
 * UserDeck, then picks the code to report. That code is 1 for any positive result, else the
 * secondary result when present, else the raw result, and RESULT_DATAERROR when there is no result
 * field.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 戦闘のデッキ変更
/// 
/// [URL]
/// http://ツールで決められたURLアドレス/deck/deckupdate
/// 
/// [ヘッダー情報]
/// cookieで、PHPSESSIONの名前で送ります。
/// ログイン時に送った値と同じの値になります。
/// 
/// [返却データ]
/// UserDeck:	各デッキのcard1～cardNにユーザーカードの主キー
/// mainDeckNo:	メインデッキの番号
/// </summary>
public class UserDeckChangeAction : AbstractNetworkAction
{
	public const string POSTDATA_USERDECKCHANGE = "udc";
    /// <summary>
    /// Secondary result values this class names; doAction forwards whatever secondary value arrives
    /// without checking it against these.
    /// </summary>
    public const int RESULT2_ERROR_NOT_EXIST_USERCARDID = -1;       // 既存のユーザーカードIDが存在しなかった
    public const int RESULT2_ERROR_SELL_OWNER_DIFFERENT = -2;       // 売りに出そうとしたカードの持ち主が違ったので中止
    public const int RESULT2_ERROR_DECK_OVER_REQUEST = -3;          // 編成指定数超過
    public const int RESULT2_ERROR_NOT_UNIQUE_USERCARDID = -4;      // ユーザーカードIDが固有ではない
    public NetworkRequestManager.UserDeckChangeErrorDelegate userDeckChangeErrorDelegate;
	
	public UserDeckChangeAction ()
	{

	}
	
	public void request2Server ()
	{
        url = HOST + "/deck/deckupdate";
		
		openConnection ();
	}
	
	protected override void doAction (JSONObject jsonObject)
	{
        List<long[]> table = new List<long[]>();

        if ( jsonObject.HasField("UserDeck") )
        {
            ArrayList deckList = jsonObject.GetField("UserDeck").list;
            foreach (JSONObject deckData in deckList)
            {
                var temp = new List<long>();

                // Reads card1 to cardN, where N is the key count of the deck object, so a deck
                // with keys card1 to card3 is read three times. IDs of 0 or less, including
                // missing ones that default to 0, are dropped, so an array can be shorter than N.
                for (var count = 1; count < (deckData.keys.Count + 1); count++)
                {
                    var duid = deckData.GetLong("card" + count, 0);
                    if (0 < duid)
                    {
                        temp.Add(duid);
                    }
                }

                table.Add(temp.ToArray());
            }
        }

        var index = jsonObject.GetInt("mainDeckNo", 0);

        if (jsonObject.HasField(RESULTDATA))
        {
            int result = (int)jsonObject.GetField(RESULTDATA).n;

            // Any positive result is reported as 1; a result of 0 takes the error branch.
            if (result > 0)
            {
                NetworkRequestManager.GetInstance().recieveUserDeckChange(1, table.ToArray(), index);
            }
            else
            {
                if (jsonObject.HasField(SECONDARY_RESULTDATA))
                {
                    var result2 = jsonObject.GetField(SECONDARY_RESULTDATA).n;
                    NetworkRequestManager.GetInstance().recieveUserDeckChange((int)result2, table.ToArray(), index);
                }
                else
                {
                    // エラー時はそのままエラー番号を通知
                    NetworkRequestManager.GetInstance().recieveUserDeckChange(result, table.ToArray(), index);
                }
            }
        }
        else
        {
            NetworkRequestManager.GetInstance().recieveUserDeckChange(RESULT_DATAERROR, table.ToArray(), index);
        }
    }
}
