/*
 * Parses an event collection-book record: six image names, a reward link and title, and the
 * per-card collection state under "pBook". Right after the image names are read,
 * completeIconImagePath rewrites them in place into full asset paths, so once json2Data returns
 * these fields hold paths, not bare names. Card entries become PictBookCardData objects in the
 * complete array, in list order.
 */
using UnityEngine;

// イベント図鑑(新仕様).
public class EventPictBookData : AbstractData
{
	public const string KEY_DESCRIBE_IMG = "describe";              // 説明テキストの画像ファイル名.
	public const string KEY_LOGO_BOOK_BUTTON = "btn";                   // ロゴの画像ファイル名.
	public const string KEY_REWARD_URL = "rewardUrl";               // ポイント交換所へのリンク先URL.
	public const string KEY_REWARD_TITLE = "rewardTitle";
	public const string KEY_QUEST_LIST_FRAME = "sFrame";            // クエスト一覧の枠の縁取りの画像ファイル名.
	public const string KEY_PICT_BOOK_FRAME = "dFrame";             // 図鑑のカード一覧画面の枠の縁取りの画像ファイル名.
	public const string KEY_PICT_BOOK_COLLECT_FRAME = "nFrame";     // 図鑑に収集済みのカードのフレームの画像ファイル名.
	public const string KEY_PICT_BOOK_BAR = "uLine";                    // 図鑑のタイトルとスクロールボタンの横の帯の画像ファイル名.
	public const string KEY_PICT_BOOK = "pBook";                    // 図鑑の収集状況.

	public string describeImgPath = string.Empty;
	public string pictBookImgPath = string.Empty;
	public string questListFrameImgPath = string.Empty;
	public string pictBookFrameImgPath = string.Empty;
	public string pictBookCollectFrameImgPath = string.Empty;
	public string pictBookBarImgPath = string.Empty;
	public string rewardUrl = string.Empty;
	public string rewardTitle = string.Empty;

	/// <summary>
	/// Null when "pBook" is missing, is empty, or starts with a JSON null; otherwise it has one
	/// element per list entry.
	/// </summary>
	public PictBookCardData[] complete = null;    //! 図鑑のカードの収集状況.

	public override void json2Data( JSONObject jsonObject )
	{
		describeImgPath = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_DESCRIBE_IMG ) );
		pictBookImgPath = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_LOGO_BOOK_BUTTON ) );
		questListFrameImgPath = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_QUEST_LIST_FRAME ) );
		pictBookFrameImgPath = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_PICT_BOOK_FRAME ) );
		pictBookCollectFrameImgPath = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_PICT_BOOK_COLLECT_FRAME ) );
		pictBookBarImgPath = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_PICT_BOOK_BAR ) );
		// Must run after the six image reads above. The reward URL and title read afterwards are
		// not passed through createImagePath.
		this.completeIconImagePath();
		rewardUrl = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_REWARD_URL ) );
		rewardTitle = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_REWARD_TITLE ) );

		JSONObject jsonCompleteObject = jsonObject.GetField( KEY_PICT_BOOK );
		// The null and Count checks protect the list[0] access on the next line.
		if( jsonCompleteObject != null && jsonCompleteObject.list != null && 0 < jsonCompleteObject.list.Count )
		{
			// Only the first entry's type is tested; when that entry is not JSON null, the whole
			// array is allocated and every entry is parsed.
			JSONObject firstJsonCardObject = jsonCompleteObject.list[ 0 ] as JSONObject;
			if( firstJsonCardObject.type != JSONObject.Type.NULL )
			{
				complete = new PictBookCardData[ jsonCompleteObject.list.Count ];
				for ( int i = 0; i < jsonCompleteObject.list.Count; i++ )
				{
					JSONObject jsonCardObject = (JSONObject)jsonCompleteObject.list[i];
					PictBookCardData data = new PictBookCardData();
					data.json2PictBookCardData( jsonCardObject );
					complete[ i ] = data;
				}	
			}
		}
	}
	
	private void completeIconImagePath()
	{
		describeImgPath = createImagePath( describeImgPath );
		pictBookImgPath = createImagePath( pictBookImgPath );
		questListFrameImgPath = createImagePath( questListFrameImgPath );
		pictBookFrameImgPath = createImagePath( pictBookFrameImgPath );
		pictBookCollectFrameImgPath = createImagePath( pictBookCollectFrameImgPath );
		pictBookBarImgPath = createImagePath( pictBookBarImgPath );
	}

	private string createImagePath( string path )
	{
		// For example, "frame01" becomes "event/collection/frame01.png". A null or empty name
		// gives string.Empty, so callers can test the result with IsNullOrEmpty.
		if ( !string.IsNullOrEmpty( path ) )
		{
			return "event/collection/" + path + ".png";
		}
		else
		{
			return string.Empty;
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
