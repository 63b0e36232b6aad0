/*
 * Exchanges each deck's equipped supporter card ids with the server. request2Server picks a read
 * or update endpoint and opens the connection. doAction reads the reply's result codes, per-deck
 * card id lists and tutorial text, and passes them all to NetworkRequestManager.
 * Parse2PostDataList writes card ids as one comma-separated "cardIds" field, and ParseCardIds
 * reads that same format back from the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 役職スキル(エクシードコンバージョン)装備品スキルAPIリクエストクラス
/// </summary>
public class EditDeckExAwakeSupporterEquipAction : AbstractNetworkAction
{

#region accessor

	/// <summary>
	/// 役職スキル(エクシードコンバージョン)装備品スキル取得リクエスト
	/// </summary>
	/// <param name="isUpdate"></param>
	public void request2Server( bool isUpdate )
	{
		// The read endpoint is the default, and it is replaced by the update endpoint only when
		// isUpdate is true.
		url = HOST + "/card/get-user-ext-awake";
		if( isUpdate )
		{
			url = HOST + "/card/update-user-ext-awake";
		}
		openConnection();
	}
#endregion

	/// <summary>
	/// 役職カード装備API
	/// </summary>
	/// <param name="jsonObject"></param>
	protected override void doAction( JSONObject jsonObject )
	{
		
		// These defaults are passed on unchanged when the reply lacks either field, so an
		// incomplete reply still reaches the manager.
		int result = RESULT_DATAERROR;
		int secondaryResult = 0;
		if( jsonObject.HasField ( RESULTDATA ) )
			result = (int)jsonObject.GetField (RESULTDATA).n;
		
		if( jsonObject.HasField( SECONDARY_RESULTDATA ) )
			secondaryResult = (int)jsonObject.GetField( SECONDARY_RESULTDATA ).n;
		
		// The array is null when "UserExtAwake" is missing or is not a list. The tutorial info is
		// null only when jsonObject is null.
		EditDeckExAwakeSupporterEquipContainer.RecieveData[] recieveDataList = Parse2RecieveData ( jsonObject );
		EditDeckExAwakeSupporterEquipContainer.TutorialInfo tutorialInfo = Parse2TutorialInfo ( jsonObject );

		NetworkRequestManager.GetInstance().RecieveEditDeckExAwakeSupporterEquip(result, secondaryResult, recieveDataList, tutorialInfo);
	}

#region recieveData perse
	/// <summary>
	/// チュートリアルURL情報と、チュートリアルタイトル情報をパースして返す
	/// </summary>
	private EditDeckExAwakeSupporterEquipContainer.TutorialInfo Parse2TutorialInfo( JSONObject jsonObject )
	{
		if( null == jsonObject )
		{
			return null;
		}
		EditDeckExAwakeSupporterEquipContainer.TutorialInfo info 
			= new EditDeckExAwakeSupporterEquipContainer.TutorialInfo ();
		// Each field is set only when present. For example, a reply with only "aboutTitle" yields
		// an info whose URL keeps its default.
		if (jsonObject.HasField ("aboutUrl")) {
			info.tutorialURL = AbstractData.convertJSONUnicode2UTF8( jsonObject.GetString ("aboutUrl", string.Empty) );
		}
		if (jsonObject.HasField ("aboutTitle")) {
			info.tutorialTitle = AbstractData.convertJSONUnicode2UTF8( jsonObject.GetString ("aboutTitle", string.Empty) );
		}
		
		return info;
	}

	/// <summary>
	/// 役職スキル(エクシードコンバージョン)装備品スキルリストのレスポンスをパースして返す
	/// </summary>
	private EditDeckExAwakeSupporterEquipContainer.RecieveData[] Parse2RecieveData( JSONObject jsonObject )
	{
		string FIELD_NAME = "UserExtAwake";
		
		if( null == jsonObject 
		   || false == jsonObject.HasField( FIELD_NAME ) )
		{
			return null;
		}
		
		ArrayList list = jsonObject.GetField( FIELD_NAME ).list;
		if( null == list )
		{
			return null;
		}
		
		List<EditDeckExAwakeSupporterEquipContainer.RecieveData> exAwakeSupporterCardIdList
			= new List<EditDeckExAwakeSupporterEquipContainer.RecieveData>();
		
		int count = list.Count;
		for ( int i = 0; i < count; i++ )
		{
			EditDeckExAwakeSupporterEquipContainer.RecieveData resp 
				= new EditDeckExAwakeSupporterEquipContainer.RecieveData();
			// The cast assumes every array element is a JSONObject.
			JSONObject obj = (JSONObject)list[ i ];
			
			// When "no" is absent, deckNum keeps the RecieveData default, and -1 applies only if
			// the field exists but cannot be read.
			if( obj.HasField( "no" ) )
			{
				int deckNum = obj.GetInt( "no", -1 );
				resp.deckNum = deckNum;
			}
			resp.exAwakeSupporterCardId = ParseCardIds( obj );
			exAwakeSupporterCardIdList.Add( resp );
		}
		return exAwakeSupporterCardIdList.ToArray();
	}

	/// <summary>
	/// 渡されたJSONObjectから"cardIds"の文字列を取得して、int[]にして返す
	/// </summary>
	private int[] ParseCardIds( JSONObject jsonObject )
	{
		if( false == jsonObject.HasField( "cardIds" ) )
		{
			return null;
		}

		string cardIdsStr = jsonObject.GetString( "cardIds", string.Empty );
		if( string.IsNullOrEmpty( cardIdsStr ) )
		{
			return null;
		}

		List<int> cardIdsIntList = new List<int>();

		// Tokens that fail to parse are skipped, so "12,,x,34" gives [12, 34]. If every token is
		// invalid, the result is an empty array rather than null.
		string[] cardIdsSplit = cardIdsStr.Split( new char[]{ ',' } );
		int splitLength = cardIdsSplit.Length;
		for( int i = 0; i < splitLength; i++ )
		{
			int cardId;
			if( !int.TryParse( cardIdsSplit[ i ], out cardId ) )
			{
				continue;
			}
			cardIdsIntList.Add( cardId );
		}
		return cardIdsIntList.ToArray();
	}
	
#endregion	
	
#region request postData perse
	/// <summary>
	/// POST送信用のデータリストを生成する
	/// </summary>
	/// <param name="requestData"></param>
	public ArrayList Parse2PostDataList( EditDeckExAwakeSupporterEquipContainer.RequestData requestData )
	{
		List<int> equipCardIdList = requestData.equipCardIdList;
		string cardIdsStr = string.Empty;
		int cardIdsCount = equipCardIdList.Count;
		// The ids are joined with commas and no trailing separator, so [5, 8, 13] becomes
		// "5,8,13", and an empty list sends an empty string.
		for( int i = 0; i < cardIdsCount; i++ )
		{
			if( i > 0 )
			{
				cardIdsStr += ",";
			}
			cardIdsStr += equipCardIdList[ i ];
		}

		ArrayList list = new ArrayList ();
		list.Add (new PostData("cardIds", cardIdsStr));
		return list;
	}

#endregion
	

	
}
