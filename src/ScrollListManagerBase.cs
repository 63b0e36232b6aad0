/*
 * Base for a vertically swiped list that is drawn by its own camera. Initialize fits the list
 * camera's viewport between two anchor objects seen by the scene UI camera and works out how many
 * rows fit on screen. Setup resets scale, scroll position and touch handling. A subclass fills
 * m_scrollObjList and then calls SetupSwipeRange, which builds a ScrollListCtrl. Update then
 * advances that controller every frame and passes its progress to the scrollbar. TouchCollision
 * calls OnTouch and OnSwipe by name, and Initialize must run before SetupSwipeRange because
 * screenItemCount and the camera size come from it.
 */
using UnityEngine;
using System.Collections.Generic;

//スクロールリスト基底クラス
public abstract class ScrollListManagerBase : MonoBehaviour {

	#region [Inspectorデータ]
	[SerializeField]
	protected GameObject m_scrollListRoot;			// スクロールリスト親
	[SerializeField]
	protected ScrollBarCtrl m_scrollBarRoot;
	[SerializeField]
	protected GameObject m_swipeRoot;				// LISTたち
	[SerializeField]
	protected Camera m_scrollListCamera;			// スクロールリスト枠のカメラ

	[SerializeField]
	protected float LIST_TOP_SPACE = 30.0f;			// 1番上のリストからの距離

	[SerializeField]
	protected float LIST_ITEM_SPACE = 10.0f;		// リスト間のスペース

	[SerializeField]
	protected float LIST_HEIGHT = 100.0f;			// 1リストの高さ

	[SerializeField]
	protected GameObject scrollViewRightTopAnchor;	// スクロールリストの右上にあるコリジョンを指す
	[SerializeField]
	protected GameObject scrollViewLeftBottomAnchor;// スクロールリストの左下にあるコリジョンを指す
	[SerializeField]
	protected TouchCollision m_touchCollision;		// タッチ判定

	protected List<ScrollListItem> m_scrollObjList = new List<ScrollListItem>();	// 表示用オブジェクトのリスト

	protected ScrollListCtrl m_swipeListCtrl = null;
	#endregion

	protected bool m_swipeBlock = false;			// スワイプ　処理しないフラグ
	protected bool m_pressEnable = false;			// スクロールリスト内　ボタン有効フラグ

	[SerializeField]
	protected int screenItemCount;					// 同一画面上の最大リスト数 画面サイズから計算

	#region [アクセサ]

	/// <summary>
	/// Gets a value indicating whether this instance is swipe block.
	/// trueならswipe処理を抜けます
	/// falseならswipe処理
	/// </summary>
	protected bool IsSwipeBlock{
		get{ return m_swipeBlock; }
	}
	#endregion

	#region [abstract メソッド 表示予定内容	データ注入処理（PVP情報）]
	public abstract void SetupListItemData<T>(T _dataList);	// 表示内容	データ注入処理（PVP情報）
	#endregion



	#region abstract methods
	public abstract void OpenList(float time, System.Action _callback);	// 開く
	public abstract void CloseList(float time, System.Action _callback);	// 閉まる
	#endregion


	/// <summary>
	/// Run this before SetupSwipeRange, which reads screenItemCount and the list camera's
	/// orthographic size set here.
	/// </summary>
	public virtual void Initialize(){

		m_scrollBarRoot.Initialize (-1);


		// シーン上のカメラを取得
		Camera sceneUICamera = EL_Singleton<GameManager>.GetInstance().UICamera;

		// リストコリジョンより、リストカメラの描画エリアの計算
		// DW.UICameraの位置（コリジョンの位置）で、高さ幅、オフセットを計算
		Vector3 top = sceneUICamera.WorldToViewportPoint( scrollViewRightTopAnchor.transform.position );
		// Both anchors are in viewport space (0 to 1), so the difference between them is the
		// fraction of the screen the list area covers.
		Vector3 bot = sceneUICamera.WorldToViewportPoint( scrollViewLeftBottomAnchor.transform.position );

		// 座標を求めて、カメラのrect変更
		float height = top.y - bot.y;
		float width = top.x - bot.x;
		m_scrollListCamera.rect = new Rect(bot.x, bot.y, width, height);


		// Scaling by the height fraction keeps world units per pixel the same as the UI camera.
		// Example: a UI size of 320 and a height of 0.5 give 160.
		m_scrollListCamera.orthographicSize = sceneUICamera.orthographicSize * height;

		// 画面上のリストアイテム数を計算
		screenItemCount = (int)(m_scrollListCamera.orthographicSize * 2.0f / (LIST_ITEM_SPACE + LIST_HEIGHT));
	}

	// 表示中情報リセット
	public virtual void Setup() {
		m_swipeBlock = false;
		m_pressEnable = true;

		m_scrollListRoot.transform.localScale = Vector3.one;

		// リスト位置を元に戻す
		m_swipeRoot.transform.localPosition = new Vector3(m_swipeRoot.transform.localPosition.x, 0, m_swipeRoot.transform.localPosition.z);

		// リスト用当り判定を一度品で検知しないように
		m_touchCollision.gameObject.SetActive(false);
		// The object is deactivated here, and this object is registered as the receiver of the
		// named OnTouch/OnSwipe messages. The 16 is the same value VerticalScrollList passes as
		// DEFAULT_THRESHOLD.
		m_touchCollision.Initialize(gameObject, "OnTouch", "OnSwipe", 16);
	}

	#region Swipeリスト制御関係の処理
	// ScrollListCtrl初期化
	protected virtual void SetupSwipeRange() {
		// 表示しているリストの数を勘定
		// animateActive対策。基本animateActiveで制御されてないのでactiveSELF使う
		int screenActiveItemCount = 0;		// 表示数 シーン上:切り替え
		// Only items whose own active flag is set are counted, so hidden items add no scroll
		// length.
		for(int i = 0; i < m_scrollObjList.Count; ++i) {
			screenActiveItemCount += m_scrollObjList[i].gameObject.activeSelf ? 1 : 0;
		}

		// リスト全体の長さ＝表示中のリスト数*リストたての全長＋スペース数*リスト数
		float maxSwipeLength = screenActiveItemCount * (LIST_HEIGHT + LIST_ITEM_SPACE) + LIST_ITEM_SPACE;
		// リストが画面以上の場合はリスト全体から画面長を引いて移動可能量
		float length = screenActiveItemCount - screenItemCount <= 0 ? 0 : maxSwipeLength - m_scrollListCamera.orthographicSize * 2.0f;

		// ScrollListControlクラス初期化処理
		float maxPos = 0f;
		// The controller clamps the root's local y into [0, length], so 0 is the unscrolled
		// position.
		m_swipeListCtrl = new ScrollListCtrl(m_swipeRoot, maxPos, length);

		// The scrollbar is shown only when more items are active than fit on screen.
		m_scrollBarRoot.gameObject.SetActive(screenActiveItemCount > screenItemCount);
	}

	protected virtual void Update() {
		if (m_swipeListCtrl != null) {
			m_swipeListCtrl.Update();
				// The knob gets the scrolled fraction, from 0 to 1.
				m_scrollBarRoot.SetKnob (m_swipeListCtrl.GetSwipeRange());
		}
	}
	#endregion // Swipeリスト制御関係の処理

	#region  タッチ関係の処理

	// Viewport→World座標変換用
	protected virtual void OnTouch(TouchCollision.TouchParam param) {
		if (!m_pressEnable) {
			return;
		}

		Vector3 pos = param.pos;

     
        // The touch is mapped into the list camera's viewport coordinates relative to the touched
        // collider's rectangle. The offset from the centre is divided by the half extent, giving
        // -1 to 1, and then mapped to 0 to 1. Example: a touch at the centre gives 0.5, and one on
        // the right edge gives x=1.
        Vector3 center = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0);
        Vector3 lt = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0) - new Vector3(param.hitColl.width / 2, param.hitColl.height / 2, 0);
        Vector3 rb = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0) + new Vector3(param.hitColl.width / 2, param.hitColl.height / 2, 0);
        Vector2 wh = new Vector2(rb.x - lt.x, rb.y - lt.y);	// Viewport
        Vector2 p = new Vector2((pos.x - center.x) / (wh.x / 2), (pos.y - center.y) / (wh.y / 2));
        p = (p + new Vector2(1, 1)) / 2;
        pos.x = p.x;
        pos.y = p.y;

        pos.z = m_scrollListCamera.transform.position.z - m_scrollListCamera.nearClipPlane;

		// The ray is cast through the list camera, so only what that camera shows at this viewport
		// point can be hit.
		Ray ray = m_scrollListCamera.ViewportPointToRay(pos);
		
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000.0f)) {
			EX2D_Button button = hit.collider.GetComponent<EX2D_Button>();
			if (button != null) {
				// Any swipe in progress is stopped before the button reacts, so the list does not
				// keep drifting after a tap. This needs SetupSwipeRange to have created
				// m_swipeListCtrl.
				m_swipeListCtrl.speed = 0;
				m_swipeListCtrl.State = ScrollListCtrl.STATE.IDLE;

				button.InvokeCallBack();
			}
		}
	}

	protected virtual void OnSwipe(TouchCollision.MoveParam param) {

		if (m_swipeListCtrl != null && !IsSwipeBlock) {
			// The speed setter splits the signed vertical move into a magnitude and a direction.
			// SWIPE makes Update start moving the list.
			m_swipeListCtrl.speed = param.curMove.y;

			// スワイプ状態
			m_swipeListCtrl.State = ScrollListCtrl.STATE.SWIPE;
		}
	}

	#endregion // タッチ関係の処理

	#region [Porta]

	// いまいる位置
	public float GetScrolledLength(){
		// This is the local y of the moving root, 0 when unscrolled and rising up to the range
		// computed in SetupSwipeRange.
		return m_swipeRoot.transform.localPosition.y;
	}
	#endregion

	// スワイプによるリスト移動制御
	protected class ScrollListCtrl {

		public enum STATE {
			IDLE,
			SWIPE,
			MAX,
		}

		private STATE m_state;
		private GameObject m_swipeRoot;
		private float m_swipeMin;
		private float m_swipeMax;
		private float m_swipeMove;
		private float m_speed;
		private float m_dist;
		private float m_brake = 1.0f;

		/// <summary>
		/// The min and max are the clamp limits for the root's local y.
		/// </summary>
		public ScrollListCtrl(GameObject swipeRoot, float min, float max) {
			m_swipeMin = min;
			m_swipeMax = max;
			m_swipeRoot = swipeRoot;
		}

		public STATE State {
			get { return m_state; }
			set { m_state = value; }
		}

		// 速度の大きさと向きを分けて保持
		public float speed {
			get { return m_speed; }
			set {
				m_speed = Mathf.Abs(value);
				m_dist = value < 0 ? -1.0f : 1.0f;
			}
		}

		public void Update() {
			switch (m_state) {
			case STATE.IDLE:
				break;
			case STATE.SWIPE:
				UpdateSwipe();
				break;
			}
		}

		// スワイプ範囲に対する現在位置の割合
		public float GetSwipeRange() {
			if (m_swipeMax == m_swipeMin) {
				return 0;
			}
			// Dividing by the full range gives a 0 to 1 fraction when min is 0. Example: y=120
			// with a range of 240 gives 0.5.
			return m_swipeRoot.transform.localPosition.y / (m_swipeMax - m_swipeMin);
		}

		private void UpdateSwipe() {
			if (m_swipeRoot == null) {
				return;
			}
			Transform trans = m_swipeRoot.transform;
			Vector3 pos = trans.localPosition;
			// The move is counted per frame, not per second: each frame moves the current speed
			// and then lowers it by m_brake. Example: a speed of 5 moves 5, 4, 3, 2 and 1 units
			// over five frames (15 in total), and the sixth frame sees 0 and switches to IDLE.
			m_swipeMove = m_speed;
			m_speed -= m_brake;
			float y = pos.y + m_swipeMove * m_dist;
			// Clamping keeps the list inside the range, so a strong swipe stops at the ends.
			y = Mathf.Max(m_swipeMin, Mathf.Min(y, m_swipeMax));
			trans.localPosition = new Vector3(pos.x, y, pos.z);

			// 止まったら待機状態へ
			if (m_swipeMove < 0.001f) {
				m_swipeMove = 0;
				m_state = STATE.IDLE;
			}
		}
	}
}
