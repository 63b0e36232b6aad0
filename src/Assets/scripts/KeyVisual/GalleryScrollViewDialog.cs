/*
 * Builds a scrollable gallery list dialog. Initialize takes the gallery data from the scene
 * manager singleton, clones one hidden row template per image under a grid, and pushes the back
 * button. It then hands the base dialog a title, a description and a back callback that reports
 * m_selectNo. Open places the selection highlight on the current key visual and adds the CustomUI
 * layer to the GUI layer mask. Close disables input and, after 0.2 seconds, closes the base dialog
 * and restores the saved mask.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ギャラリー一覧ダイアログ.
/// </summary>
public class GalleryScrollViewDialog : ScrollViewDialog
{
	[SerializeField]
	private GameObject m_itemBase;				//!< アイテムベース.

	[SerializeField]
	private GameObject m_selectItemBase;		//!< 選択アイテムのベース.

	[SerializeField]
	private UIGrid m_grid;						//!< グリッド.

	[SerializeField]
	private exSpriteBorder m_dialogBgSprite;	//!< ダイアログ背景.

	[SerializeField]
	private TouchCollision m_touchCollision;	//!< タッチスクロールの領域判定.

	private List<GalleryScrollViewDialogItem>	m_itemList;		//!< ダイアログアイテム一覧.

	/// <summary>
	/// Index into m_itemList. The back-button callback reads it when invoked, so it reports the
	/// latest value set by OnSelectItem or OnClickClose.
	/// </summary>
	private int	m_selectNo;							//!< 選択中のイベント番号.
	/// <summary>
	/// Saved by ChangeGUICamera so ResetGUICamera can restore it, so Open must precede Close for it
	/// to hold a real mask.
	/// </summary>
	private int m_defaultGUILayerMask;				//!< デフォルトのGUIレイヤーマスク

	/// <summary>
	/// 初期化します.
	/// </summary>
	/// <param name="onClose">ダイアログを閉じたときのデリゲート.</param>
	public void Initialize( Action<int> onClose ) {
		// Without the manager or its data no rows are built and the base Initialize is never
		// reached.
		if( EL_Singleton<GallerySceneManager>.IsValid() == false ) {
			return ;
		}
		GalleryData data = EL_Singleton<GallerySceneManager>.I.Data;
		if( data == null ) {
			return ;
		}
		// The templates stay hidden so only clones show; Open reactivates the highlight.
		m_itemBase.SetActive( false );
		m_selectItemBase.SetActive( false );

		int itemCount = data.ImageDataList.Count;
		m_itemList = new List<GalleryScrollViewDialogItem>( itemCount );
		for( int i = 0; i < itemCount; ++i ) {
			GameObject go = Instantiate( m_itemBase ) as GameObject;
			// D2 pads the index, giving item_00, item_01 and so on.
			go.name = string.Format( "item_{0:D2}", i );
			go.SetActive( true );

			GalleryScrollViewDialogItem item = go.GetComponent<GalleryScrollViewDialogItem>();
			// Rows are parented under the grid and their transforms reset before Reposition lays
			// them out.
			item.CachedTransform.parent = m_grid.CachedTransform;
			Utils.InitTransform( item.CachedTransform );
			item.Initialize( data.ImageDataList[i] );
			m_itemList.Add( item );
		}
		m_grid.Reposition();

		// 戻るボタンをスタックに保存する
		EL_Singleton<EX2D_GUIController>.I.PushBackButton( backButton );

		Initialize(
			GameString.GetString( "GALLERY_EVENT_LIST_TITLE" ),		// タイトル
			GameString.GetString( "GALLERY_EVENT_LIST_HEADER" ),	// 説明
			swipeRoot,
			() => onClose( m_selectNo ),	// 戻るボタンを押したとき
			null,
			false );

		// スクロールバーを表示しない場合は上部、下部の余白を均等化する
		if( !this.scrollList.IsActiveScrollBar ) {
			// Without a scroll bar, length is the gap between the last row's bottom and the
			// viewport bottom. For example, with the row at y -200 and the viewport at -300,
			// length is 100. The background shrinks by 100 and the four header and scroll elements
			// each move down by 50.
			float length;
			float commonSpaceX;
			Vector3 temp;

			temp = m_itemList[itemCount - 1].ScrollItem.BottomRightPosition;
			length = temp.y - scrollList.Viewport.BottomRight.position.y;

			commonSpaceX = length * 0.5f;

			//-- ダイアログBGの縦幅を余白の分だけ減らす
			m_dialogBgSprite.height -= length;

			//-- 余白オブジェクトの座標を補正する
			//-- タイトル
			this.SetOffsetPositionY( this.titleRoot.transform, -commonSpaceX );
			//-- 戻るボタン
			this.SetOffsetPositionY( this.backButton.transform, -commonSpaceX );
			//-- 説明文
			this.SetOffsetPositionY( this.descriptionRoot.transform, -commonSpaceX );
			//-- スクロール
			this.SetOffsetPositionY( this.scrollList.CashedTransform, -commonSpaceX );
		}
	}

	/// <summary>
	/// オフセットポジションのYを調整します.
	/// </summary>
	/// <param name="trans">対象のTransform.</param>
	/// <param name="offsetY">オフセット値.</param>
	private void SetOffsetPositionY( Transform trans, float offsetY ) {
		Vector3 pos = trans.localPosition;
		pos.y += offsetY;

		trans.localPosition = pos;
	}

	/// <summary>
	/// GUIのカメラを変更します.
	/// </summary>
	private void ChangeGUICamera() {
		// ORs the CustomUI layer bit into the current mask, keeping the saved value for
		// ResetGUICamera.
		m_defaultGUILayerMask = ( int ) EL_Singleton<EX2D_GUIController>.I.GUILayerMask;
		EL_Singleton<EX2D_GUIController>.I.GUILayerMask = ( LayerMask ) ( m_defaultGUILayerMask | ( 1 << LayerMask.NameToLayer( "CustomUI" ) ) );
	}

	/// <summary>
	/// 変更したGUIのカメラを戻します.
	/// </summary>
	private void ResetGUICamera() {
		EL_Singleton<EX2D_GUIController>.I.GUILayerMask = ( LayerMask ) m_defaultGUILayerMask;
	}

	/// <summary>
	/// ダイアログを開きます.
	/// </summary>
	public override void Open() {
		m_selectItemBase.SetActive( true );
		// The highlight is moved to the current key visual on every open, and the scroll is reset
		// before the base open animation starts.
		ResetSelectItem( EL_Singleton<GallerySceneManager>.I.CurrentKeyVisualNo );
		scrollList.ResetScroll();
		ChangeGUICamera();
		base.Open();
	}

	/// <summary>
	/// アニメーション完了時に呼ばれます.
	/// </summary>
	protected override void OnCompleteOpenTween() {
		// Touch and row buttons are enabled only once the open animation finishes.
		m_isTweening = false;
		SetTouchEnable( true );
		SetEnabledItemButton( true );
	}
		/// <summary>
	/// ダイアログを閉じます.
	/// </summary>
	public override void Close() {
		// Input is cut immediately so no second selection happens during the delayed close.
		SetTouchEnable( false );
		SetEnabledItemButton( false );
		// 上にいくほどコールバックは後になる.
		// 下のオブジェクトからアニメーションは始まるため、上だけコールバックを呼んでもアニメーションが完了するとは限らない.
		StartCoroutine(
			Utils.WaitForSecondsCallback(
				0.2f,
				() => {
					base.Close();
					// The mask is restored only after the base close has run.
					ResetGUICamera();
				}
			)
		);
	}

	/// <summary>
	/// アイテム選択のコールバック.
	/// </summary>
	/// <param name="button">選択したアイテム.</param>
	private void OnSelectItem( EX2D_Button button ) {
		// Rows are matched by button reference; a button not in the list is ignored.
		int index = m_itemList.FindIndex( ( target ) => ( target.Button == button ) );
		if( index < 0 ) {
			return ;
		}
		m_selectNo = index;
		ResetSelectItem( m_selectNo );
		Close();
	}

	/// <summary>
	/// 閉じるボタンを押したときのコールバック.
	/// </summary>
	private void OnClickClose() {
		// Closing without choosing resets the reported index to the current key visual, dropping
		// any earlier value.
		m_selectNo = EL_Singleton<GallerySceneManager>.I.CurrentKeyVisualNo;
		Close();
	}

	/// <summary>
	/// 選択中のアイテムをリセットする.
	/// </summary>
	/// <param name="selectNo">選択番号.</param>
	private void ResetSelectItem( int selectNo ) {
		Transform cachedTransform = m_selectItemBase.transform;
		// selectNo must be a valid row index; the highlight becomes a child of that row at local z
		// -2 with unit scale.
		cachedTransform.parent = m_itemList[selectNo].transform;
		cachedTransform.localPosition = new Vector3( 0f, 0f, -2f );
		cachedTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// アイテムのボタンの有効無効をセットする.
	/// </summary>
	/// <param name="isEnabled"></param>
	private void SetEnabledItemButton( bool isEnabled ) {
		for( int i = 0, num = m_itemList.Count; i < num; ++i ) {
			m_itemList[i].Button.ButtonEnable = isEnabled;
		}
	}

	/// <summary>
	/// 指定位置を押したときの処理
	/// </summary>
	/// <param name="pos">Position.</param>
	private void OnPressed(Vector3 pos)
	{
		// Touch input is forwarded only when a TouchCollision is assigned.
		if( m_touchCollision == null ) {
			return;
		}
		
		m_touchCollision.OnPressed(pos);
	}

	/// <summary>
	/// 指定位置に押したまま指がスワイプしたときの処理
	/// </summary>
	/// <param name="pos">Position.</param>
	private void OnMoved(Vector3 pos)
	{
		if( m_touchCollision == null ) {
			return;
		}
		
		m_touchCollision.OnMoved(pos);
	}

}
