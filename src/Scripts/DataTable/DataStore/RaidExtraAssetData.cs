/*
 * Turns a list of extra raid assets into ElementsData entries, each with a type, asset name and
 * version. json2Data reads a JSON array, and SetData takes the LSData form. Both replace
 * elementsDataList with a new list rather than appending to it. In a JSON element, a missing type
 * or version becomes 0 and a missing name leaves assetName null. A null object, or an object with
 * no list, returns early and leaves the previous list untouched.
 */
using System.Collections.Generic;

// 後発狩猟用 追加素材データ
public class RaidExtraAssetData : AbstractData
{
	// ElementsData
	public class ElementsData
	{
		/// <summary>
		/// Target for an asset. The values run in order from NONE = 0, so NPCWINDOW is 1,
		/// BUFF_EFFECT is 2 and OVERRIDE_PANEL is 3.
		/// </summary>
		public enum TYPE
		{
			NONE = 0,
			NPCWINDOW,		// 伝達先 NPCウィンドウ
			BUFF_EFFECT,	// 伝達先 バフエフェクト
			OVERRIDE_PANEL,	// 伝達先 クエスト開始中のパネル上書き
			MAX,
		};
		
		public int type;
		public string assetName;
		public int assetVer;
		
		// =-=-=-=-=-=-=-=-=-=-=-=-=-= JSON のキーだけ設定しておく =-=-=-=-=-=-=-=-=-=-=-=-=-=-=
		public const string KEY_TYPE = "type";
		public const string KEY_NAME = "astNm";
		public const string KEY_VERSION = "astVer";
	};
	
	
	// Fields
	public List<ElementsData> elementsDataList;
	
	
	public RaidExtraAssetData()
	{
	}

	
	//	-== Json To Data ==-
	public override void json2Data(JSONObject jsonObj)
	{
		if(( jsonObj == null )||(jsonObj.list == null ))
		{
			return;
		}
		
		// The top-level object itself is the array; each item is cast to JSONObject and read as
		// one element.
		int listCount = jsonObj.list.Count;
		this.elementsDataList = new List<ElementsData>();
		for( int i = 0; i < listCount; ++i )
		{
			ElementsData elem = new ElementsData();
			JSONObject obj = (JSONObject) jsonObj.list[i];
			
			elem.type		= getJsonIntField( obj,  ElementsData.KEY_TYPE, 0);
			if( obj.HasField(ElementsData.KEY_NAME ) )
			{
				elem.assetName	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( obj, ElementsData.KEY_NAME));
			}
			elem.assetVer	= getJsonIntField( obj, ElementsData.KEY_VERSION, 0);

			this.elementsDataList.Add(elem);
		}
		
	}
	// LSData(MessagePack形式`)から自前のデータ型に詰め替える
	public void SetData( List<LSRaidRaidExtraAssetElementsData> dataList )
	{
		this.elementsDataList = new List<ElementsData>();

		for( int i = 0; i < dataList.Count; ++i )
		{
			LSRaidRaidExtraAssetElementsData lsData = dataList[i];

			// Null entries are skipped, so the new list can be shorter than dataList.
			if( lsData != null )
			{
				ElementsData elem = new ElementsData();
				elem.type			= lsData.type;
				// The LSData field name maps to assetName, and ver maps to assetVer.
				elem.assetName		= lsData.name;	// ← ここがちょっと違う
				elem.assetVer		= lsData.ver;
				this.elementsDataList.Add( elem );
			}

		}

	}

	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }
};
