/// <summary>
/// 投票情報の取得通信
/// 
/// [URL]
/// http://ツールで決められたURLアドレス/contest/get-info
/// 
/// [ヘッダー情報]
/// cookieで、PHPSESSIONの名前で送ります。
/// ログイン時に送った値と同じの値になります。
/// 
/// Content-Lengthに、0の値を入れます。
/// 
///[POSTデータ]
/// なし
/// 
/// [返却データ]
/// 
/// result=0& Data={json2Data形式}
/// 
/// result:		0:成功、-1:DATAERROR ……等
/// 
/// [補足]
/// 何を送るにしても、万が一返却されたのがHTML形式なら、通信エラーで、再通信設定を行う。
/// </summary>

public class VoteInfoAction : AbstractNetworkAction 
{

	public VoteInfoAction(){

	}

	public void Request2Server ()
	{
		url = HOST + "/contest/get-info";

		openConnection ();
	}



	protected override void doAction (JSONObject jsonObject)
	{
		VoteEvData data = new VoteEvData ();

		int result = (int)jsonObject.GetField (RESULTDATA).n;
		if(result<0){
			//エラーなら空のデータをそのまま渡す
			NetworkRequestManager.GetInstance().ReceiveVoteInfo(result,data);
			return;
		}

		//データ取得成功
		data.json2Data (jsonObject);
		NetworkRequestManager.GetInstance ().ReceiveVoteInfo (result, data);
	}
}
