/*
 * Fetches an event dungeon's extension data and uses the extensionType field to choose which data
 * class parses the reply. The chosen type is kept on the instance. Each handled type sends its
 * parsed object, together with the main result, to its own NetworkRequestManager callback.
 */
using UnityEngine;

public class EventDungeonExtensionAction : AbstractNetworkAction
{
	public enum ExtensionType{
		COLLECTION = 0,      	//コレクションイベント（プロローグクエストっぽい）[現在終了済み]
		IDOL_CATS2 = 1,      	//アイドルキャッツ２（チェックポイントクエスト）
		TOWERDUNGEON = 2,     	//イベント用フロア切り替えダンジョン
		EVENT_EXPANTION_SCENE = 3,	// イベント専用拡張シーン　マーレスリビィ以外
		MARELESS_REVERIE = 4,	// マーレスリビィ専用拡張シーン 色々特殊
		NONE = 5				// 何もなし
	}
	
	/// <summary>
	/// Key in the reply that holds the extension type number.
	/// </summary>
	private static readonly string EXTENSION_TYPE_KEY = "extensionType";

	public const string API_PARAM_EVENT_ID = "evId";
	
	/// <summary>
	/// 拡張データ表示タイプ
	/// </summary>
	public ExtensionType extensionType;

	public EventDungeonExtensionAction ()
	{
	}

	public virtual void Request2Server()
	{
		this.url = HOST + "/dungeon/get-event-extension";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//リザルト取得
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		
		//拡張タイプを取得
		if(jsonObject.HasField(EXTENSION_TYPE_KEY))
		{
			// When the field is missing, the type from an earlier reply on this instance is used;
			// a new instance starts at COLLECTION (0).
			this.extensionType = (ExtensionType)jsonObject.GetInt(EXTENSION_TYPE_KEY,0);
			// EVENT_EXPANTION_SCENE(3)とMARELESS_REVERIE(4)は同じデータクラスを使用
			if(this.extensionType == ExtensionType.MARELESS_REVERIE){
				this.extensionType = ExtensionType.EVENT_EXPANTION_SCENE;
			}
		}
		
		// NONE (5), or any value outside the handled cases, matches nothing, so no callback is
		// made. The result code is not checked first: handled types are parsed and sent whatever
		// the result.
		switch (extensionType)
		{
			case ExtensionType.COLLECTION: // コレクションイベント
			
				CollectionData collectionData = new CollectionData();
				collectionData.json2Data(jsonObject);
				NetworkRequestManager.GetInstance().ReceiveCollectionEventItemRack(resultu, collectionData);

				break;

			case ExtensionType.IDOL_CATS2: // アイドルキャッツ2
				
				IdolCats2Data idolCats2Data = new IdolCats2Data();
				idolCats2Data.json2Data(jsonObject);
				NetworkRequestManager.GetInstance().ReceiveIdolCats2Data(resultu, idolCats2Data);
				break;

			case ExtensionType.TOWERDUNGEON: // タワー（階層移行ダンジョン）
				

				TowerDungeonFloorListData floorListData = new TowerDungeonFloorListData();
				floorListData.json2Data(jsonObject);
				NetworkRequestManager.GetInstance().ReceiveTowerDungeonData(resultu, floorListData);
				break;
	
			case ExtensionType.EVENT_EXPANTION_SCENE:	// 汎用イベント拡張シーンデータ	/ マーレスリビィ以外
			
				EventExpansionSceneData eventExpansionSceneData = new EventExpansionSceneData();
				eventExpansionSceneData.json2Data(jsonObject);
				NetworkRequestManager.GetInstance().ReceiveEventExpansionSceneData(resultu, eventExpansionSceneData); 
				break;
		}
	}
}
