/*
 * Abstract base for a vertical list that is drawn through its own camera and scrolled by swiping.
 * Initialize fits that camera's viewport to the band between two marker objects and works out how
 * many rows fit. Setup clears the old items. Subclasses then create items, place them under the
 * swipe root and call SetupSwipeRange, which creates the nested ScrollListCtrl. OnTouch and
 * OnSwipe are private handlers that take TouchCollision's TouchParam and MoveParam. A swipe sets a
 * speed that Update hands to the controller every frame, and the scroll bar knob follows the
 * result. A touch is mapped into the list camera's viewport and raycast to find an EX2D_Button.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スクロールリストのベース処理.
/// </summary>
public abstract class ScrollList : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_scrollListRoot;			// スクロールリストのルート

	[SerializeField]
	protected ScrollBarCtrl m_scrollBarRoot;		// スクロールバーのルート

	[SerializeField]
	private GameObject m_swipeRoot;					// スワイプのルート

	[SerializeField]
	private Camera m_scrollListCamera;				// リスト用カメラ

	/// <summary>
	/// Created only by SetupSwipeRange. Until then Update does nothing.
	/// </summary>
	private ScrollListCtrl m_swipeListCtrl = null;	// スクロール制御クラス

	/// <summary>
	/// Read by OnSwipe, which ignores drags while this is true.
	/// </summary>
	private	bool m_swipeBlock = false;				// ドラッグ動作をブロックするか
	/// <summary>
	/// Set by Setup. OnTouch ignores touches until then.
	/// </summary>
	private	bool m_pressEnable = false;				// リストが表示されてアニメーションが終わったどうか

	/// <summary>
	/// An extra downward offset added to the y position of every placed item.
	/// </summary>
	[SerializeField]
	private float LIST_TOP_SPACE;					// リストーの開始位置

	[SerializeField]
	private float LIST_ITEM_SPACE = 10f;			// リスト毎のY幅

	[SerializeField]
	private float LIST_HEIGHT = 87.5f;				// リスト一個分の縦サイズ

	[SerializeField]
	private GameObject scrollViewTop;				// スクロールビューの最上部

	[SerializeField]
	private GameObject scrollViewBottom;			// スクロールビューの最下部

	/// <summary>
	/// Filled by subclasses. Setup destroys and clears it, while OpenList, CloseList and
	/// SetupSwipeRange iterate it.
	/// </summary>
	protected List<ScrollListItem> m_scrollObjList = new List<ScrollListItem>();	// リスト生成時に保持する配列

	/// <summary>
	/// Set in Initialize. SetupSwipeRange compares the item count with it, so Initialize has to run
	/// first.
	/// </summary>
	int screenItemCount;			// 画面に表示される件数

	protected Camera getScrollListCamera()
	{
		return m_scrollListCamera;
	}

	/// <summary>
	/// カメラとスクロール領域の初期化.
	/// </summary>
	public void Initialize()
	{
		m_scrollBarRoot.Initialize( -1f );

		// Cameraを少し下に配置
		m_scrollListCamera.transform.position = transform.position
			+ new Vector3( 0f, -m_scrollListCamera.orthographicSize, 0f );


		float scrollTop;
		float scrollBottom;
		float tmpSize;

		Camera uiCamera = EL_Singleton<GameManager>.GetInstance().UICamera;

		// スクロールエリアの上下の位置を調べる（ビューポート座標系に変換して調べる）
		Vector3 viewTop = uiCamera.WorldToViewportPoint( scrollViewTop.transform.position );
		scrollTop = viewTop.y; // ビューポート座標系で上が1

		scrollBottom = uiCamera.WorldToViewportPoint( scrollViewBottom.transform.position ).y; // ビューポート座標系で下が0

		tmpSize = (scrollTop - scrollBottom); //上下の差をリストの縦サイズとする

		// ビューポート座標系で上下左右に広がったカメラの領域を定義
		m_scrollListCamera.rect = new Rect ( 0.0f, scrollBottom, 1f, tmpSize );
		// The viewport height fraction also scales orthographicSize, which keeps a world unit the
		// same size on screen as under the UI camera. For example, a UI size of 480 and tmpSize
		// 0.5 give 240, a visible height of 480 units, so screenItemCount = (int)(480 / 97.5) = 4
		// with the default spacing.
		m_scrollListCamera.orthographicSize = ( uiCamera.orthographicSize * tmpSize );

		// 画面に見えるアイテム数は、スクロールビューの縦サイズ÷（1行のサイズとスペースの合計）
		screenItemCount = (int)((m_scrollListCamera.orthographicSize * 2 )  / ( LIST_ITEM_SPACE + LIST_HEIGHT ));
	}

	/// <summary>
	/// Force set camera position y.
	/// </summary>
	/// <param name="posY">Position y.</param>
	public void ForceSetCameraPosY(float posY)
	{
		// Moves only the camera in its local space. The swipe root is untouched, so
		// GetScrolledLength is unaffected.
		Vector3 trans = m_scrollListCamera.transform.localPosition;
		trans.y = posY;
		m_scrollListCamera.transform.localPosition = trans;
	}

	/// <summary>
	/// スクロールリストのセットアップ.
	/// </summary>
	public void Setup()
	{
		m_swipeBlock = false;
		m_pressEnable = true;

		// 前に生成したオブジェクトが残ってる場合は削除する
		if( m_scrollObjList != null )
		{
			// Destroy takes effect at the end of the frame, but the list is cleared right away so
			// that new items can be added in the same frame.
			foreach( ScrollListItem box in m_scrollObjList )
			{
				GameObject.Destroy( box.gameObject );
			}
			m_scrollObjList.Clear();
		}

		// Resetting the swipe root y to 0 below returns the list to its top.
		m_scrollListRoot.transform.localScale = Vector3.one;

		// スワイプのルートを画面上部に設定
		m_swipeRoot.transform.localPosition = new Vector3 (m_swipeRoot.transform.localPosition.x, 0f, m_swipeRoot.transform.localPosition.z );
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Does nothing until SetupSwipeRange has created the controller.
		if( m_swipeListCtrl != null ){
			// Steps the swipe motion once per frame. The knob then takes the new position ratio.
			m_swipeListCtrl.Update();

			// スクロールバーの位置を更新
			m_scrollBarRoot.SetKnob( m_swipeListCtrl.GetSwipeRange() );
		}
	}

	/// <summary>
	/// リストアイテムの表示位置設定.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="itemNo">Item no.</param>
	protected void FixScrollItemPosition( GameObject item, int itemNo )
	{
		// Parenting items under the swipe root lets moving the root scroll all of them together.
		item.transform.parent = m_swipeRoot.transform;
		// x 600 is the closed position that CloseList also uses. Rows step down by 97.5 by
		// default, so item 2 sits at y = -195 - 10 - LIST_TOP_SPACE.
		item.transform.localPosition = new Vector3 (600f, -(( LIST_HEIGHT + LIST_ITEM_SPACE ) * ( itemNo ) ) - LIST_ITEM_SPACE - LIST_TOP_SPACE, -1 );

		item.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// リストを開く処理.
	/// </summary>
	/// <param name="time">Time.</param>
	public void OpenList( float time )
	{
		//デッキ選択時自体に戻ってきた時にはモーションを行わない
		if(EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
		{
			//PlayerCharacterScrollListItem.cs内のOpenList(float time, int itemNo)で行っている処理と同じものを全てに適用しています
			for(int i = 0; i < m_scrollObjList.Count; ++i)
			{
				// Snaps to x 0, the same place the tween below ends.
				Vector3 localPos = m_scrollObjList[i].gameObject.transform.localPosition;
				
				m_scrollObjList[i].gameObject.transform.localPosition = new Vector3( 0.0f , localPos.y, localPos.z) ;
			}
			
			// The callback runs only on this path. The tweened path below does not call it.
			OpenListCallback();
			
			return;
		}
		
		for( int i = 0; i < m_scrollObjList.Count; i++ )
		{
			iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash(
                "x", 0f,
                "islocal", true,
                "time", time,
                "easetype", iTween.EaseType.easeInOutQuad
				));
		}
	}

	/// <summary>
	/// Empty hook for subclasses, called by OpenList after the items are snapped in without
	/// animation.
	/// </summary>
	protected virtual void OpenListCallback()
	{
	}

	/// <summary>
	/// リストを閉じる処理.
	/// </summary>
	/// <param name="time">Time.</param>
	public void CloseList( float time )
	{
		for( int i = 0; i < m_scrollObjList.Count; i++ )
		{
			// Slides each item back to x 600.
			iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash(
                "x", 600f,
                "islocal", true,
                "time", time,
                "easetype", iTween.EaseType.easeInOutQuad
				));
		}

		// The scroll bar is hidden at once, not when the tweens end.
		m_scrollBarRoot.gameObject.SetActive( false );
	}

	/// <summary>
	/// スワイプ範囲のセットアップ.
	/// </summary>
	protected void SetupSwipeRange()
	{
		// Needs the items to be added already and Initialize to have set screenItemCount.
		int count = m_scrollObjList.Count;

		// リストアイテムのY幅の合計がスワイプの可能範囲
		float listMax = count * ( LIST_HEIGHT + LIST_ITEM_SPACE ) + LIST_ITEM_SPACE;
		// アイテム数がスクロールリストに表示可能数を上回っている場合は スワイプの可能最大値（0以上）
		float swipeMax = ( count - screenItemCount ) <= 0 ? 0 : 
			listMax - ( m_scrollListCamera.orthographicSize * 2 ) + 30.0f;

		// For example, with 10 items, screenItemCount 4 and orthographicSize 240: listMax = 985
		// and swipeMax = 985 - 480 + 30 = 535. With 4 items or fewer, swipeMax is 0 and the list
		// cannot move.
		float swipeMin = 0f;

		// A fresh controller starts IDLE with speed 0 and leaves the root's current position as it
		// is.
		m_swipeListCtrl = new ScrollListCtrl( m_swipeRoot, swipeMin, swipeMax );

		// スクロールリストのアイテム数が規定数を上回っている場合は スクロールバーを有効にする
		m_scrollBarRoot.gameObject.SetActive( (count > screenItemCount) );
	}

	/// <summary>
	/// タッチ後の処理.
	/// </summary>
	/// <param name="param">Parameter.</param>
	private void OnTouch( TouchCollision.TouchParam param )
	{
		if( !m_pressEnable ) return;

		Vector3 pos = param.pos;
		// The centre of the touched rect: the collider object's position plus the rect's x and y.
		Vector3 hitCollPos = param.hitCollPos + new Vector3( param.hitColl.x, param.hitColl.y, 0 );
		Vector3 tl = param.hitCollPos + new Vector3( param.hitColl.x, param.hitColl.y, 0 ) 
			- new Vector3( param.hitColl.width / 2f, param.hitColl.height / 2f, 0 );
		Vector3 br = param.hitCollPos + new Vector3( param.hitColl.x, param.hitColl.y, 0 ) 
			+ new Vector3( param.hitColl.width / 2f, param.hitColl.height / 2f, 0 );

		Vector2 area = new Vector2( br.x - tl.x, br.y - tl.y );
		// The offset from the centre divided by half the size gives -1..1, and the next step maps
		// that to 0..1. A press at the centre becomes (0.5, 0.5), and one at the bottom-left
		// corner becomes (0, 0).
		Vector2 areaPercent = new Vector2( ( pos.x - hitCollPos.x ) / ( area.x / 2f ), 
			( pos.y - hitCollPos.y ) / ( area.y / 2f ) );

		areaPercent = ( areaPercent + new Vector2( 1f, 1f ) ) / 2f;
		// These fractions are used as list camera viewport coordinates, so the touch rect is taken
		// to cover the same screen area as that camera.
		pos.x = areaPercent.x;
		pos.y = areaPercent.y;

		pos.z = m_scrollListCamera.transform.position.z - m_scrollListCamera.nearClipPlane;

		Ray ray = m_scrollListCamera.ViewportPointToRay(pos);
	    RaycastHit hit;
	
	    if( Physics.Raycast( ray, out hit, 1000 ) )
	    {
	        EX2D_Button but = hit.collider.GetComponent<EX2D_Button>();
		    if( but )
		    {
				// Zeroing the speed and going IDLE stops any coasting scroll before the button
				// callback runs. This relies on SetupSwipeRange having created the controller.
				m_swipeListCtrl.speed = 0;
				m_swipeListCtrl.state = ScrollListCtrl.State.IDLE;
				but.InvokeCallBack();
				return;
		    }
	    }
	}

	/// <summary>
	/// スワイプ操作.
	/// </summary>
	/// <param name="param">Parameter.</param>
	private void OnSwipe( TouchCollision.MoveParam param )
	{
		if( m_swipeListCtrl != null && !m_swipeBlock )
		{
			// curMove.y is the drag change since the previous move. Its size becomes the per-frame
			// step and its sign the direction.
			m_swipeListCtrl.speed = param.curMove.y;
			m_swipeListCtrl.state = ScrollListCtrl.State.SWIPE;
		}
	}

	public float GetScrolledLength()
	{
		// 0 after Setup. While the controller drives it, it stays between 0 and swipeMax.
		return m_swipeRoot.transform.localPosition.y;
	}

	/// <summary>
	/// スワイプ制御.
	/// </summary>
	private class ScrollListCtrl
	{
		public enum State{
			IDLE,
			SWIPE,
			MAX,
		}

		private State m_state;			// 現在の状態情報

		private GameObject m_swipeRoot;

		private float m_swipeMin;
		private float m_swipeMax;
		private float m_swipeMove;

		/// <summary>
		/// m_speed is the per-frame step in local units, and m_dist is the direction, +1 or -1.
		/// </summary>
		private float m_speed;
		private float m_dist;
		private float m_brake = 1f;		// スワイプの減速量

		/// <summary>
		/// Initializes a new instance of the <see cref="ScrollList+ScrollListCtrl"/> class.
		/// </summary>
		/// <param name="swipeRoot">Swipe root.</param>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Max.</param>
		public ScrollListCtrl( GameObject swipeRoot, float min, float max )
		{
			m_swipeMin = min;
			m_swipeMax = max;
			m_swipeRoot = swipeRoot;
		}

		public State state
		{
			get{ return m_state; }
			set{ m_state = value; }
		}

		public float speed
		{
			get{ return m_speed; }
			set{ 
				// A negative value stores its size here and its sign in m_dist, so -8 gives a
				// speed of 8 and a direction of -1.
				m_speed = Mathf.Abs( value );
				m_dist = value < 0f ? -1f : 1f;
			}
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public void Update()
		{
			// IDLE leaves the root where it is.
			switch( m_state )
			{
			case State.IDLE:
				break;
			case State.SWIPE:
				UpdateSwipe();
				break;
			}
		}

		public float GetSwipeRange()
		{
			// Avoids dividing by zero when the list fits and swipeMax is 0.
			if( m_swipeMax == m_swipeMin )
			{
				return 0f;
			}

			// With min 0 and max 535, a root y of 267.5 gives 0.5.
			return m_swipeRoot.transform.localPosition.y / ( m_swipeMax - m_swipeMin );
		}

		/// <summary>
		/// Updates the swipe.
		/// </summary>
		private void UpdateSwipe()
		{
			if( m_swipeRoot != null )
			{
				Vector3 prevPos = m_swipeRoot.transform.localPosition;

				m_swipeMove = m_speed;
				// The step uses the speed from before braking. A speed of 5 moves 5, 4, 3, 2, 1
				// and then 0 units over six frames, 15 in total, then goes IDLE. Steps are per
				// frame, so the distance does not depend on frame time.
				m_speed -= m_brake;

				float posY = prevPos.y + ( m_swipeMove * m_dist );
				// Hitting a bound does not zero the speed. The controller keeps braking until the
				// step falls below the threshold.
				posY = Mathf.Max( m_swipeMin, Mathf.Min( posY, m_swipeMax ) );

				m_swipeRoot.transform.localPosition = new Vector3 ( prevPos.x, posY, prevPos.z );

				// 速度が規定値より小さいとき
				if( m_swipeMove < 0.001f )
				{
					m_swipeMove = 0f;
					m_state = State.IDLE;
				}
			}
		}
	}
}
