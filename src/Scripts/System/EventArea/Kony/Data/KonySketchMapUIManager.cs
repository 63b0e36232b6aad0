/*
 * Builds the sketch-map screen from one prefab: four corner slots, one stage slot, six table slots
 * and twelve member slots, each placed on a fixed grid. Each slot is filled from the player's
 * saved layout when one exists. Tapping a slot opens the shared scroll drum reel with the table,
 * corner or testimony list that matches the slot's type. A single lock flag serialises slot taps,
 * the answer button and the reset-all dialog, and each path releases the lock from its completion
 * callback. On destroy, the slot list, which never holds the stage slot, is written back as the
 * saved layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KonySketchMapUIManager : EL_Singleton<KonySketchMapUIManager> {
	public enum STATE {
		UNDEFINED = -1,
		MAX
	}

	//-- 定数定義 --
	const float CORNEROBJ_TOP_POS = 90f;
	const float CORNEROBJ_BOTTOM_POS = -300f;
	const float CORNEROBJ_LEFT_POS = -150f; 
	const float CORNEROBJ_RIGHT_POS = 150f;
	const float TABLEOBJ_TOP_POS = 20f;
	const float TABLEOBJ_BOTTOM_POS = -170f;
	const float TABLEOBJ_LEFT_POS = -140f;
	const float TABLEOBJ_RIGHT_POS = 140f;
	const float MEMBER_POS_Y_OFFSET = -70f;
	/// <summary>
	/// Members sit this far left or right of their table's column: even indices to the left, odd
	/// indices to the right.
	/// </summary>
	const float MEMBER_POS_X_OFFSET = 32f;
	/// <summary>
	/// The position math below assumes 2x2 corners, 3x2 tables and 6x2 members, so raising a count
	/// alone stacks slots on top of each other. For example, a seventh table would land on table 3.
	/// </summary>
	const int MAX_CORNER_OBJ_COUNT = 4;
	const int MAX_TABLE_COUNT = 6;
	const int MAX_MEMBER_COUNT = 12;
	const int TUTORIAL_CORNEROBJ_INDEX = 0;
	//-- メンバ定義 --
	[SerializeField] GameObject m_rootObj;
	[SerializeField] GameObject m_cornerObjRoot;
	[SerializeField] GameObject m_tableObjRoot;
	[SerializeField] GameObject m_memberObjRoot;
	[SerializeField] GameObject m_UIRoot;
	STATE m_state;
	bool m_buttonTapped;
	/// <summary>
	/// Holds corners 0-3, then tables, then members, in creation order. The stage slot lives only
	/// in m_stageObj, so reset-all, duplicate checks and the saved layout all skip it.
	/// </summary>
	List<KonySketchMapTouchableObject> m_touchableObjList;
	KonyScrollDrumReel drumManager;
	/// <summary>
	/// Saved layout entries, cast to KonyTouchableObjectData on every read; they are consulted only
	/// while m_hasSaveData is set.
	/// </summary>
	System.Collections.ArrayList m_saveDataList;
	bool m_hasSaveData;
	GameObject m_fingerIcon;
	KonySketchMapTouchableObject m_stageObj;
	KonyEventAreaManager konyAreaMgr;
	
	// Properies.
	void SetState( STATE _s ){ m_state = _s; }
	public  STATE  State{ get{ return m_state; } }
	public void SetLock(){ m_buttonTapped = true; }
	public void ResetLock(){ m_buttonTapped = false; }
	public bool IsLocked{ get{ return m_buttonTapped; } }

	//-- 処理 --
	protected override void Initialize()
	{
		// Cleared first so the search helpers return default slot data when no save exists.
		m_saveDataList = null;
		m_hasSaveData = false;
		// Without an area manager, no slots or drum are built.
		if( !EL_Singleton< AreaManager >.IsValid() ) { return; }
		KonyEventAreaManager tmp = EL_Singleton< AreaManager >.GetInstance() as KonyEventAreaManager;
		konyAreaMgr = tmp;
		if( EL_Singleton<PlayersStatus>.IsValid() && EL_Singleton<PlayersStatus>.I.HasKonyEventSaveData() ){
			m_saveDataList = EL_Singleton<PlayersStatus>.I.GetKonySketchMapLayout();
			m_hasSaveData = true;
		}
		m_touchableObjList = new List<KonySketchMapTouchableObject>();
		var prefab = Resources.Load( "Prefabs/Area/Event/Kony/KonyScrollItemReel" );
		// The drum reel is created once and reused by every slot's dialog.
		if( null == drumManager ) {
			var obj2 = (GameObject)Instantiate( prefab );
			Transform t2 = obj2.transform;
			t2.parent = this.transform;
			t2.localPosition = Vector3.zero;
			drumManager = obj2.GetComponent<KonyScrollDrumReel>();
		}
		prefab = Resources.Load( "Prefabs/Area/Event/Kony/KonySketchMapTouchableObject" );
		for ( int i = 0; i < MAX_CORNER_OBJ_COUNT; i++ ){
			var obj = (GameObject)Instantiate( prefab );
			var t = obj.transform;
			t.parent = m_cornerObjRoot.transform;
			// Bit 0 of i picks the column and i/2 picks the row: 0 is top-left (-150, 90), 1
			// top-right (150, 90), 2 bottom-left (-150, -300), 3 bottom-right (150, -300).
			t.localPosition = new Vector3( ( i % 2 != 0 ) ? CORNEROBJ_RIGHT_POS : CORNEROBJ_LEFT_POS, ( ( i / 2 != 0 ) ? CORNEROBJ_BOTTOM_POS : CORNEROBJ_TOP_POS), -1f);
			var item = obj.GetComponent< KonySketchMapTouchableObject >();
			var cornerData = SearchAndParseCornerData( i );
			// The tap handler passes a callback that releases this slot's own lock once the drum
			// closes or the open is refused.
			item.InitializeCornerObj( i, KonyEvidenceManager.OBJ_TYPE.CORNER, cornerData, (KonyTouchableObjectBase cornerObj) => {
				OpenScrollListDialog( KonyEvidenceManager.OBJ_TYPE.CORNER, cornerObj, () => { item.ResetLock(); } );
			});
			m_touchableObjList.Add( item );
			// In the UI tutorial, ordinary slots start locked so only the stage slot responds.
			if( konyAreaMgr.IsUITutorial ){ item.SetLock(); }
		}
		{	// stage object
			var obj = (GameObject)Instantiate( prefab );
			Transform t = obj.transform;
			t.parent = m_cornerObjRoot.transform;
			t.localPosition = new Vector3( 0, CORNEROBJ_TOP_POS, -1f);
			m_stageObj = obj.GetComponent< KonySketchMapTouchableObject >();
			// Id -1 looks up the stage entry in the save. Outside the tutorial its id is forced to
			// 100, the same id the tutorial drum offers as its stage entry.
			var cornerData = SearchAndParseCornerData( -1 );
			if( !konyAreaMgr.IsUITutorial ){ cornerData.id = 100; }
			// Outside the tutorial, tapping the stage does nothing.
			m_stageObj.InitializeCornerObj( -1, KonyEvidenceManager.OBJ_TYPE.CORNER, cornerData, (KonyTouchableObjectBase cornerObj) => {
				if( konyAreaMgr.IsUITutorial ){
					OpenScrollListDialog( KonyEvidenceManager.OBJ_TYPE.CORNER, cornerObj, () => {} );
				}
			});
		}
		
		for( int i = 0; i < MAX_TABLE_COUNT; i++ ){
			var obj = (GameObject)Instantiate( prefab );
			var t = obj.transform;
			t.parent = m_tableObjRoot.transform;
			// i%3 picks the column (0 left -140, 1 centre 0, 2 right 140) and i/3 picks the row,
			// so table 4 lands at (0, -170).
			t.localPosition = new Vector3( i % 3 != 2 ? ( i % 3 != 0 ? 0 : TABLEOBJ_LEFT_POS ) : TABLEOBJ_RIGHT_POS, ( i / 3 != 0 ? TABLEOBJ_BOTTOM_POS : TABLEOBJ_TOP_POS ), -1f );
			var item = obj.GetComponent< KonySketchMapTouchableObject >();
			var tableData = SearchAndParseTableData( i );
			item.InitializeTableObj( i, KonyEvidenceManager.OBJ_TYPE.TABLE, tableData, (KonyTouchableObjectBase tableObj) => {
				OpenScrollListDialog( KonyEvidenceManager.OBJ_TYPE.TABLE, tableObj, () => { item.ResetLock(); } );
			});
			m_touchableObjList.Add( item );
			if( konyAreaMgr.IsUITutorial ){ item.SetLock(); }
		}
		
		for( int i = 0; i < MAX_MEMBER_COUNT; i++ ){
			var obj = (GameObject)Instantiate( prefab );
			var t = obj.transform;
			t.parent = m_memberObjRoot.transform;
			Vector3 memberPos = Vector3.back;
			// Members pair up under the table columns: i%6 of 0-1 goes left, 2-3 centre, 4-5
			// right; the pair is then split 32 to each side and i/6 picks the row. Example: member
			// 7 gives i%6 = 1, x = -140 + 32 = -108, y = -240, and z = -1 from Vector3.back.
			memberPos.x = i % 6 >= 2 ? ( i % 6 >= 4 ? TABLEOBJ_RIGHT_POS : 0 ) : TABLEOBJ_LEFT_POS;
			memberPos.x = ( i % 2 != 0 ) ? memberPos.x + MEMBER_POS_X_OFFSET : memberPos.x - MEMBER_POS_X_OFFSET;
			memberPos.y = ( i / 6 != 0 ) ? -240 : -50;
			t.localPosition = memberPos;
			var item = obj.GetComponent< KonySketchMapTouchableObject >();
			var memberData = SearchAndParseMemberData( i );
			item.Initialize( i, KonyEvidenceManager.OBJ_TYPE.MEMBER, memberData, (KonyTouchableObjectBase memberObj) => {
				OpenScrollListDialog( KonyEvidenceManager.OBJ_TYPE.MEMBER, memberObj, () => { item.ResetLock(); } );
			});
			m_touchableObjList.Add( item );
			if( konyAreaMgr.IsUITutorial ){ item.SetLock(); }
		}
	}
	
	/// <summary>
	/// Returns the saved data of the first entry matching this id with MEMBER type, or a fresh
	/// default object when nothing matches or no save exists.
	/// </summary>
	KonyEventEvidenceData SearchAndParseMemberData( int _id )
	{
		KonyEventEvidenceData retMemberInfo = new KonyEventEvidenceData();
		if( (null == m_saveDataList) || !m_hasSaveData ) { return retMemberInfo; }
		for (int i = 0; i < m_saveDataList.Count; i++){
			if( ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_myId == _id
			&& ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_objType == KonyEvidenceManager.OBJ_TYPE.MEMBER ){
				return ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_objData;
			}
		}
		return retMemberInfo;
	}
	
	/// <summary>
	/// Same lookup for tables, copying only the saved card id and name; id -1 with an empty name
	/// means the slot is unset.
	/// </summary>
	KonyTableObjectData SearchAndParseTableData( int _id )
	{
		KonyTableObjectData tableGridData = new KonyTableObjectData();
		tableGridData.id = -1;
		tableGridData.name = string.Empty;
		if( (null == m_saveDataList) || !m_hasSaveData ) { return tableGridData; }
		for (int i = 0; i < m_saveDataList.Count; i++){
			if( ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_myId == _id
			&& ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_objType == KonyEvidenceManager.OBJ_TYPE.TABLE ){
				tableGridData.id   = ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_objData.cardId;
				tableGridData.name = ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_objData.cardName;
				break;
			}
		}
		return tableGridData;
	}
	
	/// <summary>
	/// Corner lookup copies only the card id, so the name stays empty even for a saved corner; id
	/// -1 means no saved corner.
	/// </summary>
	KonyCornerObjectData SearchAndParseCornerData( int _id )
	{
		KonyCornerObjectData retCornerInfo = new KonyCornerObjectData();
		retCornerInfo.id = -1;
		retCornerInfo.name = string.Empty;
		if( (null == m_saveDataList) || !m_hasSaveData ) { return retCornerInfo; }
		for (int i = 0; i < m_saveDataList.Count; i++){
			if( ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_myId == _id
			&& ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_objType == KonyEvidenceManager.OBJ_TYPE.CORNER ){
				retCornerInfo.id   = ((KonyTouchableObjectBase.KonyTouchableObjectData)m_saveDataList[i]).m_objData.cardId;
				break;
			}
		}
		return retCornerInfo;
	}
	
	public List<KonySketchMapTouchableObject> GetListData(){ return m_touchableObjList; }
	/// <summary>
	/// An empty list is not written, so nothing is saved in that case.
	/// </summary>
	void OnDestroy()
	{
		if( EL_Singleton<PlayersStatus>.IsValid() ) {
			if( 0 < GetListData().Count ){ EL_Singleton<PlayersStatus>.I.SetKonySketchMapLayout( GetListData() ); }
		}
	}
	
	// 「回答を見る」ボタンが押された時のコールバック
	void OnPressedShowAnswerButton()
	{
		// The lock is taken only after this check, so the early return leaves it free.
		if( !EL_Singleton< AreaManager >.IsValid() ) { return; }
		if( IsLocked ) return;
		SetLock();
		// Until the answer is unlocked, only the hint text is shown; afterwards, the answer image
		// is shown from cache or downloaded first. The dialog's close callback releases the lock,
		// and with no text or image the lock is released at once.
		if( false == konyAreaMgr.KonyEviUIData.isShowAnswerFlag ){
			if( !string.IsNullOrEmpty( konyAreaMgr.KonyEviUIData.answerInfoText ) ){
				string commentText = Utils.ReplaceReturnCodeToLocal( konyAreaMgr.KonyEviUIData.answerInfoText );
				DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
				GameObject prefab = (GameObject)Resources.Load( "Prefabs/System/Dialog" );
				GameObject tmp = (GameObject)Instantiate( prefab );
				dialog.SetDialogInfo( DialogManager.TYPE_OK, null, commentText );
				dialog.SetAutoDestroy( true );
				dialog.SetOnCloseCompleteDelegate( (int _result) => {
					ResetLock();
				});
			} else {
				ResetLock();
			}
		} else {
			System.Action onEnd = delegate(){
				ResetLock();
			} ;
			if( string.IsNullOrEmpty( konyAreaMgr.KonyEviUIData.answerImageName ) ){
				onEnd();
			} else {
				Texture2D tex = null;
				string path = EL_Singleton<PathManager>.I.GetImagePath( konyAreaMgr.KonyEviUIData.answerImageName, PathManager.ImageHeader.EVENT_AREAEVENT );
				if( konyAreaMgr.GetTextureFromCache( path, ref tex ) ){
					OpenAnswerImage( tex, onEnd );
				} else {
					var requestList = new List<string>( 1 ){ path };
					System.Action onRequestEnd = delegate(){
						// The cache is checked again after the download; if the image is still
						// missing, the lock is released without showing anything.
						if( konyAreaMgr.GetTextureFromCache( path, ref tex ) ){
							OpenAnswerImage( tex, onEnd );
						} else {
							onEnd();
						}
					};
					konyAreaMgr.ImageDownloadRequest( requestList, onRequestEnd );
				}
			}
		}
	}
	
	// 「全ての報告書をリセットする」ボタンが押された時のコールバック
	void OnPressedAllResetButton()
	{
		if( IsLocked ) return;
		SetLock();
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		GameObject prefab = (GameObject)Resources.Load( "Prefabs/System/Dialog" );
		GameObject tmp = (GameObject)Instantiate( prefab );
		dialog.SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString( "AREA_EV_UI_RESET_ALL" ) );
		dialog.SetAutoDestroy( true );
		dialog.SetOnCloseCompleteDelegate( (int _result) => {
			// Only result 1 resets all slots; the lock is released whatever the answer.
			if( _result == 1 ){
				OnResetAllObjectInfo();
			}
			ResetLock();
		});
	}
	
	// 報告書をすべてリセットする
	void OnResetAllObjectInfo(){
		// The stage slot is not in this list and keeps its data.
		for( int i = 0; i < m_touchableObjList.Count; i++ ){
			m_touchableObjList[i].ResetDefault();
		}
	}
	
	public void SetInvisible(){ m_rootObj.SetActive( false ); }
	public void SetVisible(){ m_rootObj.SetActive( true ); }
	
	/// <summary>
	/// ドラムを使用したリストダイアログを表示する
	/// </summary>
	/// <param name="_type">Type.</param>
	void OpenScrollListDialog( KonyEvidenceManager.OBJ_TYPE _type, KonyTouchableObjectBase obj, System.Action _callback ){
		// A tap while locked is refused but still runs the callback, so the tapped slot releases
		// its own lock instead of staying stuck.
		if( IsLocked ) { if( null != _callback ) { _callback(); } return; }
		SetLock();
		var evidata = konyAreaMgr.KonyEvData;
		if( _type == KonyEvidenceManager.OBJ_TYPE.TABLE ){	// テーブルは場所情報として扱う
			drumManager.InitializeByTableObjList(konyAreaMgr.KonyEviUIData.tableObjDataArray, obj);
		} else if( _type == KonyEvidenceManager.OBJ_TYPE.CORNER ){
			if( konyAreaMgr.IsUITutorial ){
				// The tutorial drum offers one fixed stage entry with id 100 instead of the area's
				// corner list.
				var cornerData = new KonyCornerObjectData[1];
				cornerData[0] = new KonyCornerObjectData();
				cornerData[0].id = 100;
				cornerData[0].name = "ステージ";
				drumManager.InitializeByCornerObjList(cornerData, obj);
			} else {
				drumManager.InitializeByCornerObjList(konyAreaMgr.KonyEviUIData.cornerObjDataArray, obj);
			}
		} else {
			// Every type other than TABLE and CORNER chooses from the event's testimony array.
			drumManager.InitializeByEvidenceList( evidata.testimonyArray, obj );
		}
		// Closing the drum frees the manager lock, then the slot's lock. In the tutorial it also
		// ends the tutorial; once the talk manager is generated, it clears the tutorial flag and
		// runs the evidence manager's back handler.
		drumManager.SetBackButtonCallback ( () => { ResetLock(); if( null != _callback ) { _callback(); } 
			if( konyAreaMgr.IsUITutorial ){	// チュートリアル終了
				konyAreaMgr.SetTutorialState( KonyEventAreaManager.TUTORIAL_STATE.END_TUTORIAL );
				EL_Singleton<KonyEvidenceManager>.I.GenerateTalkManager( () => {
					konyAreaMgr.KonyEviUIData.isTutorialFlag = false;
					EL_Singleton<KonyEvidenceManager>.I.OnBackButtonPressed();
					konyAreaMgr.OnEndTutorial();
				} );
			}
		});
		// Opening any drum removes the tutorial finger pointer.
		DestroyFingerIcon();
	}
	
	/// <summary>
	/// 回答内の画像を拡大表示するダイアログ
	/// </summary>
	/// <param name="tex">Tex.</param>
	/// <param name="onEnd">On end.</param>
	void OpenAnswerImage( Texture2D tex, System.Action onEnd ){
		if( !EL_Singleton<DialogManager>.IsValid() ) { return; }
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		GameObject prefab = (GameObject)Resources.Load( "Prefabs/Area/Event/Kony/KonyImageDialog" );
		GameObject dialogObj = Instantiate( prefab ) as GameObject;
		// The texture goes to the image dialog's own component, while close handling is registered
		// on the DialogManager singleton.
		dialogObj.GetComponent< KonyImageDialog >().SetDialogInfo( tex );
		dialog.SetAutoDestroy( true );
		dialog.SetOnCloseCompleteDelegate( (int _result) => { if( null != onEnd ) { onEnd(); } } );
	}
	
	/// <summary>
	/// 報告書の人間NPC・gimmick・地名をでかぶらないようにチェックの上リセットする
	/// </summary>
	/// <param name="obj">Object.</param>
	public void ResetDuplicatedObject( KonyTouchableObjectBase obj ){
		// Only member and corner slots are de-duplicated; tables may share values.
		if( obj.TYPE == KonyEvidenceManager.OBJ_TYPE.TABLE ){ return; }	// テーブルは除外
		int _count = m_touchableObjList.Count;
		// Scans slots of the same type with a different ID and resets the first one holding the
		// same value: members compare cardId, corners compare CornerData.id. For example, choosing
		// card 5 on member 2 while member 9 also holds 5 resets member 9, and the break stops
		// after that first match.
		for( int i = 0; i < _count; i++ ){
			if( obj.TYPE != m_touchableObjList[i].TYPE ){ continue; }	// 異タイプは飛ばす
			if( obj.ID == m_touchableObjList[i].ID   ){ continue; }		// 自分自身は飛ばす
			if( obj.TYPE == KonyEvidenceManager.OBJ_TYPE.MEMBER ){
				if( obj.MyData.cardId == m_touchableObjList[i].MyData.cardId ){
					// 他の同じcardIDのフリック報告書をリセットする
					m_touchableObjList[i].ResetDefault();
					break;
				}
			} else if( obj.TYPE == KonyEvidenceManager.OBJ_TYPE.CORNER
					&& ((KonySketchMapTouchableObject)obj).CornerData.id == m_touchableObjList[i].CornerData.id ){
				m_touchableObjList[i].ResetDefault();
				break;
			}
		}
	}
	
	public void SetCursorOnObject(){
		// The finger is parented to the stage slot so it follows that slot, placed 10 units in
		// front with default scale and rotation.
		if( m_stageObj != null ) {
			m_fingerIcon = (GameObject)Instantiate( Resources.Load("Prefabs/Tutorial/Finger") );
			Transform transform = m_fingerIcon.transform;
			transform.parent = m_stageObj.transform;
			transform.localPosition = new Vector3 ( 0, 0, -10f );
			transform.localScale = Vector3.one;
			transform.localRotation = Quaternion.identity;
		}
	}
	
	public void DestroyFingerIcon()
	{
		if( m_fingerIcon != null )
		{
			Destroy( m_fingerIcon );
			// Clearing the field makes later calls, such as those from every drum open, do
			// nothing.
			m_fingerIcon = null;
		}
	}
}
