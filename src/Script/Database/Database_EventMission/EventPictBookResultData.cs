/*
 * Parses the message and the list of newly obtained collection cards shown in the result dialog
 * after a card is collected. Each card's name and rarity are read from the short keys "b" and "c"
 * into an array of structs.
 */
using UnityEngine;

// イベント図鑑カード獲得直後の結果ダイアログに遷移したときに遷移先画面に渡す情報.
public class EventPictBookResultData : AbstractData
{
	public const string KEY_MESSAGE = "dialogMsg";                  // メッセージ.
	public const string KEY_PICT_BOOK = "card";                     // 図鑑の収集状況.
	// 直近で読みこんだ図鑑カードの情報.
	public struct EventPictBookCardResultData
	{
		public string cardName;
		public int cardRarity;
	};

	public string dialogMsg = string.Empty;
	/// <summary>
	/// Null when "card" is missing, is empty, or starts with a JSON null.
	/// </summary>
	public EventPictBookCardResultData[] collectingCardList = null;
	
	public const string KEY_CARD_NAME = "b";
	public const string KEY_CARD_RARITY = "c";
	
	public override void json2Data( JSONObject jsonObject )
	{
		dialogMsg = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_MESSAGE ) );
		
		JSONObject jsonCompleteObject = jsonObject.GetField( KEY_PICT_BOOK );
		if( jsonCompleteObject != null && jsonCompleteObject.list != null && 0 < jsonCompleteObject.list.Count )
		{
			JSONObject firstJsonCardObject = jsonCompleteObject.list[ 0 ] as JSONObject;
			if( firstJsonCardObject.type != JSONObject.Type.NULL )
			{
				collectingCardList = new EventPictBookCardResultData[ jsonCompleteObject.list.Count ];
				for ( int i = 0; i < jsonCompleteObject.list.Count; i++ )
				{
					JSONObject jsonCardObject = (JSONObject)jsonCompleteObject.list[i];
					// The struct fields are written through the array index, which updates the
					// stored element; writing to a local copy of the element would leave the array
					// unchanged.
					collectingCardList[ i ].cardName = convertJSONUnicode2UTF8(getJsonStrField(jsonCardObject, KEY_CARD_NAME));
					// A missing rarity is stored as 0, the fallback passed here.
					collectingCardList[ i ].cardRarity = getJsonIntField( jsonCardObject, KEY_CARD_RARITY, 0 ); 
				}
			}
		}
	}

	public override bool validateData()
	{
		return true;
	}
	
	public void Release()
	{
	}
}
