/*
 * Lays out one FriendList row per entry in FriendManager's current FriendInfo as a vertical list.
 * Each row slides in from the side with a staggered iTween move, and the swipe range is set to the
 * list height. Row tap on/off events are forwarded through the OnEvent handler given to Open.
 * SetButtonEnable passes an enable flag to every row.
 */
using UnityEngine;

public class FriendSearchResult : MonoBehaviour
{
	[SerializeField] private GameObject swipe_target;
	/// <summary>
	/// Rows built by the last BuildPage; null until Open has run.
	/// </summary>
	private GameObject[] obj_list;
	public float list_default_y = 120f;
	public float list_line_height = 5f;
	public float swipe_max_y_offset = -400f;
	public float dbg_list_time = 0.5f;
	public float dbg_list_delay = 0.075f;
	public float dbg_list_delay_offset = 0f;
	public float dbg_list_default_pos = 600f;

	/*
	 *  子供がイベントを起こした
	 *   上位に知らせる場合に使用される
	 *  @param flag ON/OFF
	 */
	public delegate void OnEvent( bool flag );
	OnEvent onEvent = null;

	private void Start()
	{

	}

	//-----------------------------------------
	// 描画
	//-----------------------------------------
	private void BuildPage()
	{
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		float height = 0f;
		// height accumulates each row's height plus list_line_height, placing every row below the
		// previous one from list_default_y. For example, 100-tall rows with a line height of 5 sit
		// at y 120, 15 and -90.
		obj_list = new GameObject[info.data_list.Count];
		for( int i=0; i<info.data_list.Count; i++ )
		{
			obj_list[i] = (GameObject)Instantiate( Resources.Load("Prefabs/Friend/FriendList") );
			obj_list[i].transform.parent = swipe_target.transform;
			obj_list[i].transform.localPosition = new Vector3( dbg_list_default_pos, list_default_y - height, -1f );
			// Row i waits dbg_list_delay*i + dbg_list_delay_offset before its move. For example,
			// the fourth row waits 0.225 s, then eases to x 0 over 0.5 s.
			iTween.MoveTo( obj_list[i], iTween.Hash("x",0f, "islocal",true, "time",dbg_list_time, "delay",dbg_list_delay*i + dbg_list_delay_offset, "easetype",iTween.EaseType.easeOutQuart) );

			FriendList scr = obj_list[i].GetComponent<FriendList>();
			height += scr.GetHeight();
			height += list_line_height;

			FriendData data = (FriendData)info.data_list[i];
			// texture_array is indexed like data_list, so it needs at least as many entries.
			scr.Setup( data, info.texture_array[i], false, false, false );
			scr.SetButtonType( FriendList.BUTTON_TYPE.FOLLOW, FriendList.BUTTON_STATE.ENABLE );
			scr.SetDelegate( OnEventON, OnEventOFF, OnEventON, OnEventOFF, OnEventON, OnEventOFF );
		}

		EX2D_SwipeController.SwipeInfo scInfo = new EX2D_SwipeController.SwipeInfo();
		scInfo.target = swipe_target;
		// The swipe range is height plus swipe_max_y_offset, clamped at 0. For example, a height
		// of 630 gives 230, and a list shorter than 400 cannot scroll.
		scInfo.pos_max = new Vector2( 0f, Mathf.Max( 0f, height + swipe_max_y_offset ) );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo( scInfo );
	}

	/*
	 * 開く
	 */
	public void Open( OnEvent handle )
	{
		onEvent = handle;
		BuildPage();
	}

	void OnEventON()
	{
		// A null handler makes row events a no-op.
		if( onEvent != null ) onEvent( true );
	}

	void OnEventOFF()
	{
		if( onEvent != null ) onEvent( false );
	}

	void Update()
	{
	}

	//---------------------------------------------------
	// 各ボタン.
	//---------------------------------------------------
	private void OnBackButton( EX2D_Button button )
	{
		if( ProfileManager.isEnable() ) return;
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.SEARCH, false);
	}

  public void SetButtonEnable(bool _isButtonEnable)
  {
    // Does nothing before Open has built the rows.
    if( obj_list == null ) return;
    foreach( var item in obj_list ){
      item.GetComponent<FriendList>().SetButtonEnable(_isButtonEnable);
    }
  }
}
