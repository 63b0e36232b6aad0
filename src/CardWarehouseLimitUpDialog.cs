/*
 * Dialog for raising the card holding limit. Initialize stores the settings and callback, builds a
 * number drum from 3 up to the remaining capacity in steps of 3, and scales the root in
 * vertically. Update rewrites the body text from the drum value every frame. The OK and close
 * handlers pass the drum value divided by 3 to the callback, then destroy the dialog when
 * auto-close is set.
 */
using UnityEngine;
using System;
/// <summary>
///  @class 	CardWarehouseLimitUpDialog
///  @brief  カードの所持数拡張ウィンドウ
/// </summary>
public class CardWarehouseLimitUpDialog : MonoBehaviour {

	[SerializeField] private GameObject		m_dialogRoot;	//!< ダイアログルート
	[SerializeField] private SysFontText	m_titleText;	//!< タイトルテキスト
	[SerializeField] private SysFontText	m_limitUpText;	//!< 拡張テキスト
	[SerializeField] private SysFontText	m_selectText;	//!< 選択テキスト
	[SerializeField] private GameObject		m_drumRoot;		//!< ドラム座標	
	[SerializeField] private GameObject		m_arrowRight;	//!< 右矢印座標
	[SerializeField] private GameObject		m_arrowLeft;	//!< 左矢印座標
	[SerializeField] private GameObject		m_numberText;	//!< プラステキスト座標

	private NumberCtrlDrum m_drumCtrl;	// 回る回るドラム太鼓

	private InitData m_initData;	// ダイアログの初期化パラメーター
	private Action<Result, int> m_onClose;	// コールバック関数
	/// <summary>
	/// Chooses which formula Update uses for the body text; nothing here sets it, so it stays false
	/// and the divide-by-10 branch runs.
	/// </summary>
	private bool m_isSetCrystal = false;
	public enum Result {
		OK,
		Cancel,
	}

	public class InitData {
		public int nowCardLimit;
		public int maxCardLimit;
		public bool isAutoClose;
	}
	
	/// <summary>
	/// Returns 0 when CreateDrum returned early and no drum exists, for example when fewer than 3
	/// slots remain.
	/// </summary>
	public int GetNumber() {
		return (m_drumCtrl != null) ? m_drumCtrl.GetNumber() : 0;
	}

	//
	// 初期化
	//
	public void Initialize( InitData _data, Action<Result, int> _onClose ) {
		// The drum maximum is the remaining capacity: nowCardLimit 70 and maxCardLimit 100 give
		// 30, so the entries are 3, 6, …, 30.
		m_initData = _data;
		m_onClose = _onClose;
		m_titleText.Text = GameString.GetString( "CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE" );
		m_selectText.Text = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_EX_TITLE");

		// ドラムを生成
		CreateDrum( 0 , 3 , _data.maxCardLimit - _data.nowCardLimit , 3 );	// 0406ガイド変更（最大値をcardLimitUpMax -> maxCardLimitに変更）

		// サイズを0から1にする(gameObject無効にすると、Update等も無効になるため、0にして非表示にする)
		iTween.ScaleTo( m_dialogRoot , iTween.Hash( "y" , 1.0f , "time" , 0.3f ) );
	}
	// ドラムの数値が変更された時に呼ばれる検知用(親の回し方次第では通らない？)
	void Update() {
		// Runs only once a drum exists. With the flag false, a drum value of 30 is formatted as 3
		// and 30, followed by the player's crystal count.
		if( m_drumCtrl != null ) {
			if( m_isSetCrystal ) {
				//変化後はガイド内容も変化させれるように処理変更
				int n_num = GetNumber();
				m_limitUpText.Text = string.Format( GameString.GetString( "CARD_WAREHOUSE_LIMIT_UP_EX_DIALOG_BODY" ) ,
													n_num,
													GetNumber() * 3,
													EL_Singleton<PlayersStatus>.GetInstance().Crystal);
			}
			else {
				//変化後はガイド内容も変化させれるように処理変更
				int n_num = GetNumber() / 10;
				m_limitUpText.Text = string.Format( GameString.GetString( "CARD_WAREHOUSE_LIMIT_UP_EX_DIALOG_BODY" ) ,
													n_num,
													GetNumber(),
													EL_Singleton<PlayersStatus>.GetInstance().Crystal);
			}
		}
	}

	//
	// ドラムウィンドウ生成
	//
	private void CreateDrum( int cur , int min , int max , int _add ) {
		// Creates no drum when the step is not positive or the range is empty; now 99 and max 100
		// give max 1 < min 3, which leaves m_drumCtrl null.
		if( (_add <= 0) || (max < min) ) {
			return;
		}

		// Loads the drum prefab from Resources and places it under m_drumRoot at z -1 with unit
		// scale.
		m_drumCtrl = ((GameObject)Instantiate( Resources.Load( "Prefabs/System/NumberCtrlDrum" ) )).GetComponent<NumberCtrlDrum>();
		m_drumCtrl.transform.parent = m_drumRoot.transform;
		m_drumCtrl.transform.localPosition = new Vector3( 0 , 0 , -1 );
		m_drumCtrl.transform.localScale = Vector3.one;

		var initData = new NumberCtrlDrum.InitData();
		// Builds the selectable values min, min+add, … up to max; min 3, max 30 and add 3 give ten
		// entries.
		for( int i = min; i <= max; i += _add ) {
			initData.drumList.Add( i );
		}
		initData.curNum = 0;
		// Digit count is the character length of max, so a max of 30 gives 2.
		initData.digit = max.ToString().Length;
		initData.speedWeight = 0.4f;
		initData.speedScale = 3.0f;
		initData.speedLimit = 20.0f;
		m_drumCtrl.Initialize( initData );
		
		//桁数分座標をずらす
		//初期座標の状態で解像度対応とかされてるので、相対距離で計算
		m_arrowLeft.transform.localPosition += Vector3.left * (30 + (15 * (initData.digit - 1)));
		// The arrows move outward from their current position by 30 plus 15 per extra digit, 45
		// each for two digits; since the shift is relative, a second Initialize would shift them
		// again.
		m_arrowRight.transform.localPosition += Vector3.right * (30 + (15 * (initData.digit - 1)));
		// The plus text, unlike the arrows, is set absolutely at x 50 plus 15 per extra digit.
		m_numberText.transform.localPosition = new Vector3(50 + (15 * (initData.digit - 1)) , -3 , 0);
	}
	
	//
	// ボタンイベント
	//
	private void OnOK( EX2D_Button btn ) {
		if( m_onClose != null ) {
			// Integer division turns the drum value into a count: 30 gives 10, 4 would give 1, and
			// no drum gives 0.
			m_onClose( Result.OK , ((GetNumber() / 3))); 
		}
		AutoDestroy();
	}
	private void OnClose( EX2D_Button btn ) {
		if( m_onClose != null ) {
			// Cancel also passes the computed count, so the callback must check the result.
			m_onClose( Result.Cancel , ((GetNumber() / 3)));
		}
		AutoDestroy();
	}

	//
	// 自動削除
	//
	private void AutoDestroy() {
		// Needs Initialize to have run, since m_initData is dereferenced; without isAutoClose the
		// dialog stays alive after the callback.
		if( m_initData.isAutoClose ) {
			Destroy( gameObject );
		}
	}
}
