/*
 * Fills one gallery row from a GalleryImageData. It shows the title, plus either an opened-piece
 * count out of 15 or, when all 15 are open, a completion icon in place of the count. Awake caches
 * the transform that the dialog reads through CachedTransform when parenting rows.
 */
using UnityEngine;

/// <summary>
/// ギャラリーダイアログのアイテム.
/// </summary>
public class GalleryScrollViewDialogItem : MonoBehaviour
{
	#region 定数.

	/// <summary>
	/// Zero-pads both numbers to two digits, so 7 opened shows "07 / 15".
	/// </summary>
	private static readonly string PIECE_COUNT_FORMAT = "{0:D2} / {1:D2}";	//!< 解放済み数のフォーマット.

	#endregion

	#region インスペクタ設定項目.

	[SerializeField]
	private SysFontText m_titleLabel;				//!< タイトル.

	[SerializeField]
	private SysFontText m_pieceCountLabel;			//!< ピース解放済み数.

	[SerializeField]
	private exSprite m_completeIcon;				//!< 全ピース解放完了アイコン.

	[SerializeField]
	private EX2D_Button       m_button;             //!< ボタン.

	[SerializeField]
	private UIScrollListItem  m_scrollItem;         //!< スクロールアイテム.

	#endregion

	#region 公開プロパティ.

	/// <summary>
	/// EX2D_Button を取得する.
	/// </summary>
	/// <value>ボタン.</value> 
	public EX2D_Button        Button     { get { return this.m_button;     } }

	/// <summary>
	/// スクロールアイテムを取得する.
	/// </summary>
	/// <value>スクロールアイテム.</value>
	public UIScrollListItem ScrollItem { get { return this.m_scrollItem; } }

	/// <summary>
	/// キャッシュTransformを取得する.
	/// </summary>
	/// <value>キャッシュTransform.</value>
	public Transform CachedTransform { get { return m_cachedTransform; } }

	#endregion

	#region メンバ変数.

	private Transform	m_cachedTransform;		//!< 自身のTransform.

	#endregion

	#region メソッド.

	/// <summary>
	/// 実行を開始する.
	/// </summary>
	private void Awake() {
		// CachedTransform is null until Awake has run on this row.
		m_cachedTransform = transform;
	}

	/// <summary>
	/// 初期値を設定する.
	/// </summary>
	/// <param name="imageData">画像データ.</param>
	public void Initialize( GalleryImageData imageData ) {
		m_titleLabel.Text = imageData.title;

		int openPieceNum = imageData.GetOpenPieceCount();
		// 15 serves as the total both here and in the label text; exactly one of the label and the
		// icon stays active.
		if( openPieceNum == 15 ) {
			// 全てのピースが解放済みなので解放状態を非表示で完了アイコンを表示.
			m_pieceCountLabel.gameObject.SetActive( false );
			m_completeIcon.gameObject.SetActive( true );
		} else {
			m_pieceCountLabel.gameObject.SetActive( true );
			m_pieceCountLabel.Text = string.Format( PIECE_COUNT_FORMAT, openPieceNum, 15 );
			m_completeIcon.gameObject.SetActive( false );
		}
	}

	#endregion
}
