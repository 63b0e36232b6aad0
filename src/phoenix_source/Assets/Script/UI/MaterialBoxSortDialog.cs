/*
 * Runs a sort-and-filter dialog for a material box. Initialize copies the saved category, sort
 * key, sort order and two comma-separated filter strings from the PlayersStatus singleton into
 * paired begin and now fields. It then hides category buttons the player's flags don't allow, lays
 * out and sizes what remains, redraws every group and greys out categories for the given LockType.
 * Button handlers change only the now fields and redraw; the Standard category disables the
 * attribute, sort and order buttons. OK, or a tap outside, rebuilds the strings, saves only if
 * something differs from the begin values, reports that to the close callback and scales the
 * dialog away before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialBoxSortDialog : MonoBehaviour
{
	// 選択可能なタイプ
	public enum LockType
	{
		None = 0,	// なし

		/// <summary>
		/// Each non-None value greys out the categories listed for it in LockCategoryButton; None
		/// matches no case there, so nothing is locked.
		/// </summary>
		DeckAwakeEquip,
		DeckAwakeSupporter
	}

	// 属性フィルター：画面下の基準Ｚ軸値
	private const float EVOLVE_MATERIAL_FILTER_DIALOG_POSZ = -150f;

	// レイアウト用
	private const float COLUMN_COUNT = 3f;
	/// <summary>
	/// Vertical step between rows of category buttons in RisizeAndRelocateDialog, and the height
	/// one full row adds to the frame.
	/// </summary>
	private const int BUTTON_HIGHT = 72;
	/// <summary>
	/// Horizontal step between buttons within a row.
	/// </summary>
	private const int BUTTON_WIDTH = 130;

	// カードの種類：ボタンの定義
	#region カード並び替え種類のボタンの定義
	[SerializeField]
	private exSprite[] m_spriteCategoryButtonList;

	/// <summary>
	/// Indexed directly by m_nowSortID, so position i must be the button for sort ID i.
	/// </summary>
	[SerializeField]
	private exSprite[] m_spriteSortButtonList;

	#endregion

    #region カード属性フィルターのボタンの定義
    /// <summary>
    /// Position i is shown selected when m_nowFilterAttrList contains the value i, so
    /// SortAttrButtonIndex values must equal array positions.
    /// </summary>
    [SerializeField]
	private exSprite[] m_spriteAttrButtonList;
    #endregion

	// 並び替えソート昇順降順ボタン
	#region カード並び替え昇順降順のボタンの定義
	[SerializeField]
	private exSprite m_spriteAscOrder;

	/// <summary>
	/// Selected when m_nowSortOrder is non-zero; m_spriteAscOrder is selected for zero.
	/// </summary>
	[SerializeField]
	private exSprite m_spriteDecOrder;
	#endregion

	// 決定ボタンの定義
	[SerializeField]
	private GameObject m_btnOK;

	// 戻るボタンの定義
	[SerializeField]
	private GameObject m_btnBack;

	// 背景　親オブジェクト
	[SerializeField]
	private GameObject m_rootObj;

	// ヘッダーの親オブジェクト
	[SerializeField]
	private GameObject m_headerRootObj;

	// フッターの親オブジェクト
	[SerializeField]
	private GameObject m_footerRootObj;

	// カテゴリーの親オブジェクト
	[SerializeField]
	private GameObject m_categoryRootObj;

	// カテゴリーボタンのオブジェクト
	[SerializeField]
	private GameObject[] m_categoryButtonList;

	// 背景オブジェクト
	[SerializeField]
	private exSpriteBorder m_frame;

	#region 開いた時のカテゴリーと並び順情報と属性フィルター情報
	// 開いた時の並び順
	private int m_beginSortTypeID;

	// 開いた時のカテゴリー
	private int m_beginCategoryID;

	// 開いた時の属性
	private string m_beginFilterEvolType;
	/// <summary>
	/// Both strings are compared as plain text against the strings rebuilt in OnOkButtonPressed, so
	/// the format must match: "-1", or integers joined by commas.
	/// </summary>
	private string m_beginFilterAttr;

	// 開いた時の昇降順
	private int m_beginSortOrder;
	#endregion

	#region 更新後のカテゴリーと並び順と属性フィルター情報
	// 更新後のカテゴリー
	private int m_nowCategoryID;

	// 更新後の並び順
	private int m_nowSortID;

	// 更新後の昇降順
	private int m_nowSortOrder;

	// カテゴリーを「進化」にしている場合：選択中の属性フィルター情報
	private List<int> m_nowFilterEvolTypeList = new List<int>();

    // カテゴリーを「覚醒」にしている場合：選択中の属性フィルター情報
    private List<int> m_nowFilterAttrList = new List<int>();
	#endregion

	#region クローズ時アクション
	// ダイアログを閉じた時の時の呼び出しアクション
	private System.Action<bool> m_onCloseDialog;
	#endregion


	void Awake()
	{
	}

	// 初期化
	public void Initialize( System.Action<bool> onCloseDialog, LockType lockType )
	{
		// コールバックアクションを登録する
		m_onCloseDialog = onCloseDialog;

		// プレイヤー情報を使用するのでここで初期化する
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		playerStatus.GetMaterialFilterSettings();

		// フィルター情報設定用
		m_beginCategoryID = m_nowCategoryID = playerStatus.MaterialBoxFilterCategoryID;
		// Begin and now start equal; any later difference makes OnOkButtonPressed save and report
		// a change.
		m_beginSortTypeID = m_nowSortID = playerStatus.MaterialBoxSortID;
		m_beginSortOrder = m_nowSortOrder = playerStatus.MaterialBoxSortOrder;

		m_beginFilterEvolType = playerStatus.MaterialBoxFilterEvolType;		// 進化しか来ない
		m_beginFilterAttr = playerStatus.MaterialBoxFilterAttr;				// 覚醒しか来ない
		m_nowFilterEvolTypeList = new List<int>();
		// "-1" means no evolve filter and leaves the list empty; otherwise "2,5" becomes [2, 5].
		// int.Parse throws on any part that isn't an integer.
		if( m_beginFilterEvolType != (-1).ToString() )
		{
			// [進化]用、属性タイプの文字列を配列に格納する
			string[] splitList = m_beginFilterEvolType.Split (',');
			foreach(string splitString in splitList)
			{
				m_nowFilterEvolTypeList.Add(int.Parse(splitString));		// 開いた時のフィルター
			}
		}
		// [覚醒]用属性タイプの文字列を配列に格納する
		if( m_beginFilterAttr == (-1).ToString() )
		{
			// For attributes "-1" means all three are selected, so the list is filled instead of
			// left empty; an empty attribute list would block OK.
			SetupAllAttrIndex();
		}
		else
		{
			// Parsed values go into the list created by the field initializer.
			string[] splitList = m_beginFilterAttr.Split (',');
			foreach(string splitString in splitList)
			{
				m_nowFilterAttrList.Add(int.Parse(splitString));			// 開いた時のフィルター
			}
		}

		// フラグのアイテム類があったら適用する（進化属性フィルターボタンなど）
		ApplyPlayerStatusFlag();

		// 表示しているカテゴリーの数に応じて、大きさを変更する（個数が変更になる場合があるので）
		RisizeAndRelocateDialog();

		// データを再設定して
		UpdateDialog();

		// 退化合成から装備フィルターや、ＳＰ合成から支援の場合ボタンをロックしてくる
		LockCategoryButton(lockType);
	}

	/// <summary>
	/// Must run before RisizeAndRelocateDialog, which lays out only active buttons. It may also
	/// move the current category to All, which UpdateDialog then draws.
	/// </summary>
	private void ApplyPlayerStatusFlag()
	{
		// ゲーム内のフラグ設定によって出したくないボタンは表示させない
		// 一旦すべてボタンを表示状態にする。
		int loopMax = m_categoryButtonList.Length;
		for( int i=0; i<loopMax; ++i )
		{
			GameObject button = m_categoryButtonList[i];
			// Null entries are skipped here and in the layout loop.
			if( button == null ) continue;
			button.SetActive(true);
		}

		// ボタンの各表示・非表示を設定する
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		bool isEnableStandard = playerStatus.IsEnableStandardMaterial();
		bool isEnableExAwake = playerStatus.isEnableExAwakeEvol;

		// 「標準」はフラグがたっていない場合は表示しない
		if( !isEnableStandard && m_nowCategoryID == (int)MaterialBoxDefine.Category.Standard )
		{
			// 現在「標準」の状態で一覧を読み込んだが、フラグが立っていない場合は、「すべて」を読み込ませる
			m_nowCategoryID = (int)MaterialBoxDefine.Category.All;
		}
		// Entry 6 follows the Standard flag and entry 7 the EX awake flag. These two lines have no
		// null check, so the array needs at least eight non-null entries there.
		m_categoryButtonList[6].SetActive(isEnableStandard);

		// EX覚醒支援フラグがたっていない場合は表示しない
		if( !isEnableExAwake && m_nowCategoryID == (int)MaterialBoxDefine.Category.ExAwakeSupporter )
		{
			// 現在「EX覚醒支援」の状態で一覧を読み込んだが、フラグが立っていない場合は、「すべて」を読み込ませる
			m_nowCategoryID = (int)MaterialBoxDefine.Category.All;
		}
		m_categoryButtonList[7].SetActive(isEnableExAwake);
	}

	/*
	 * 表示状態のカテゴリーの数によって大きさを変える
	 */
	private void RisizeAndRelocateDialog()
	{
		// 表示数を取得
		
		int loopMax = m_categoryButtonList.Length;
		// Places active buttons in rows of three. Five active buttons go to (-130,0), (0,0),
		// (130,0), (-130,-72) and (0,-72); inactive ones keep their positions and do not advance
		// the counter.
		int activeObjectCount = 0;
		int posX = 0;
		int posY = 0;
		for( int i=0; i<loopMax; ++i )
		{
			GameObject button = m_categoryButtonList[i];
			if( button == null || !button.activeSelf ) continue;

			if( activeObjectCount == 0 )
			{	// 最初

				// 最初はお椀の場所だし縦のサイズは変えない
				posX = -130;	// お椀の場所
				posY = 0;
			}
			else if( activeObjectCount % COLUMN_COUNT == 0f )
			{	// 段の最初

				// 段の最初の場所
				posX = -130;				// 段の最初の場所
				// A counter of 3, 6, … starts a new row one BUTTON_HIGHT lower at the left edge.
				posY -= BUTTON_HIGHT;
			}
			else
			{
				// 段の途中
				posX += BUTTON_WIDTH;
			}

			// 場所を移動する
			Vector3 localPos = new Vector3(posX, posY, -2f);
			// z stays at -2 for every button.
			button.transform.localPosition = localPos;

			++activeObjectCount;
		}

		// Growth uses float division, so it can be a fraction of a row: 8 active gives 7/3*72 =
		// 168, and 3 active still gives 48. The frame grows by that amount; header and category
		// move up by half and the footer moves down by half. All changes add to the current
		// values, so each call grows the frame again; Initialize is the only caller here.
		if( activeObjectCount > 0 )
		{
			// サイズを設定

			// 追加する縦分
			float thinDumyAddHeight = (((float)activeObjectCount - 1) / COLUMN_COUNT) * BUTTON_HIGHT;

			// ダイアログの背景を変更
			m_frame.height += thinDumyAddHeight;

			// それぞれの場所を変更
			Vector3 wk = m_headerRootObj.transform.localPosition;
			wk.y += (thinDumyAddHeight / 2f);
			m_headerRootObj.transform.localPosition = wk;

			wk = m_categoryRootObj.transform.localPosition;
			wk.y += (thinDumyAddHeight / 2f);
			m_categoryRootObj.transform.localPosition = wk;

			wk = m_footerRootObj.transform.localPosition;
			wk.y -= (thinDumyAddHeight / 2f);
			m_footerRootObj.transform.localPosition = wk;
		}
	}

	#region カテゴリー選択

	/// カテゴリーボタンの変更
	private void UpdateSpriteCategoryButton()
	{
		// Category IDs are mapped to sprite positions, which need not be equal.
		int selectCategoryButtonIndex = (int)MaterialBoxDefine.GetCategoryButtonIndex( (MaterialBoxDefine.Category)m_nowCategoryID );
		int spriteArySize = m_spriteCategoryButtonList.Length;
		for( int i = 0; i < spriteArySize; ++i )
		{
			if( i == selectCategoryButtonIndex )
			{
				SetButtonSprite( m_spriteCategoryButtonList[i], true );
			}
			else
			{
				SetButtonSprite( m_spriteCategoryButtonList[i], false );
			}
		}

		// 「進化」の場合は、属性タイプが選択されているかどうかで見せ方を変える
		if( m_nowCategoryID == (int)MaterialBoxDefine.Category.Evolve )
		{
			int fiterCount = m_nowFilterEvolTypeList.Count;
			// The evolve filter counts as set only for 1 up to GetEnableMaterialEvolCount types;
			// the same test decides in OnOkButtonPressed whether the filter is saved or becomes
			// "-1".
			if( fiterCount > 0 && fiterCount <= EL_Singleton<PlayersStatus>.GetInstance().GetEnableMaterialEvolCount() )
			{	// 選択が正常の場合は、フィルターが設定されている
				Utils.ReplaceSpriteByName( m_spriteCategoryButtonList[selectCategoryButtonIndex], "4_btn_card_ok" );
				m_spriteCategoryButtonList[selectCategoryButtonIndex].height = 56f;
			}
			else
			{	// ダイアログで改めて設定がなかった場合は、何も選択されていない
				// The loop above already gave this button the selected sprite; only its height
				// drops to the unselected 48.
				m_spriteCategoryButtonList[selectCategoryButtonIndex].height = 48f;
			}
		}
	}

	// ダイアログを更新する
	private void UpdateDialog()
	{
		// カテゴリーを変更したので、場合によっては「進化属性フィルター」の情報を用意する

		// カテゴリー
		UpdateSpriteCategoryButton();

		// カテゴリーが変更された場合は、属性フィルターの状態も変更するので、ここに移動
		{	// 属性フィルター
			// Redraws every group from the now fields. Each group also locks or unlocks itself for
			// Standard, so this must run after any category change.
			UpdateAttrButton();
		}

		// カテゴリーが変更された場合は、並び替えフィルターの状態も変更するので、ここに移動
		{	// 並び替え
			UpdateSortButton();
		}

		// 昇順/降順を変更
		UpdateSortOrderButton();
	}
	#endregion

	#region 並び替え
	/*
	 * 並び替え種類ボタンの更新
	 */
	private void UpdateSpriteSortButton()
	{
		// Under Standard no sort button is shown selected, whatever m_nowSortID holds.
		bool isStandardFilter = ( m_nowCategoryID == (int)MaterialBoxDefine.Category.Standard );
		int selectSortButtonIndex = m_nowSortID;
		int spriteArySize = m_spriteSortButtonList.Length;
		for(int i=0; i<spriteArySize; ++i )
		{
			if( !isStandardFilter && i == selectSortButtonIndex )
			{
				SetButtonSprite( m_spriteSortButtonList[i], true );
			}
			else
			{
				SetButtonSprite( m_spriteSortButtonList[i], false );
			}
		}
	}
	#endregion

	#region ボタンアクション
	// 終了アニメーション
	private void CloseAnimation()
	{
		//　閉じたらにっこりポップアニメーションの戻る.
		iTween.ScaleTo(m_rootObj, iTween.Hash(
		                                          "y", 0,
		                                          "islocal", true,
		                                          "time", 0.3f,
		                                          "oncompletetarget", gameObject,
		                                          "oncomplete", "OnCompleteCloseAnimation")
			);
	}

	// 終了アニメーションの完了通知
	private void OnCompleteCloseAnimation()
	{
		// Destroying this object also removes any filter dialog parented under it.
		Destroy (gameObject);
	}

	// 戻るボタンが押された
	private void OnBackButtonPressed(EX2D_Button button)
	{
		// Closes without saving and without invoking m_onCloseDialog.
		CloseAnimation ();
	}

	// 決定ボタンが押された
	private void OnOkButtonPressed(EX2D_Button button)
	{
		// The warning's close delegate does nothing, so the dialog stays open and nothing is
		// saved.
		if( m_nowFilterAttrList.Count <= 0 )
		{	// 属性が選択されていないので戻す
			Instantiate( Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_SOTR_ATTR_DIALOG_WARNING_TITLE"), GameString.GetString("CARD_SOTR_ATTR_DIALOG_WARNING_DESCRIPTION"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>{
				return;
			});
			return;	// ここで終了
		}
		// Types keep their selection order, so [3,1] becomes "3,1". The same types in a different
		// order than the opening string count as a change.
		string filterEvolTypeStr = (-1).ToString();		// 未選択の場合は進化合成ではない場合はNone扱いにする
		int fiterEvolCount = m_nowFilterEvolTypeList.Count;
		if( fiterEvolCount > 0 && fiterEvolCount <= EL_Singleton<PlayersStatus>.GetInstance().GetEnableMaterialEvolCount() )
		{	// 属性タイプのフィルターを格納しとく
			List<string> wkStrList = new List<string>();
			foreach(int mtEvolType in m_nowFilterEvolTypeList)
			{
				wkStrList.Add(mtEvolType.ToString());		// 格納しておく
			}

			// カンマ区切りで格納しておく
			filterEvolTypeStr = string.Join(",", wkStrList.ToArray() );
		}

		// 属性フィルター
		string filterAttrStr = (-1).ToString();		// Att 「各属性フィルター」なし
		// Exactly three selected collapses to "-1", as when opened with "-1", so keeping all three
		// is no change. [0,2] becomes "0,2".
		if ( m_nowFilterAttrList.Count == 3 )
        {	// 属性がすべて選択状態のときは、「チェック」する
			filterAttrStr = "-1";		// Att「各属性フィルター」あり

		}
        else if ( m_nowFilterAttrList.Count > 0 )
        {
            List<string> wkStrList = new List<string>();
            foreach ( int mtAttr in m_nowFilterAttrList )
            {
                wkStrList.Add( mtAttr.ToString() );        // 格納しておく
            }

			// カンマ区切りで格納しておく
            filterAttrStr = string.Join(",", wkStrList.ToArray() );
        }
		

		// 前回設定と違ったら変えた扱い
		// どれか一つ違ったら反応しなければならない
		bool isChangedSetting = false;
		// One difference is enough to write all five values and call SetMaterialFilterSettings.
		if ( m_nowCategoryID != m_beginCategoryID ||
		     filterEvolTypeStr != m_beginFilterEvolType ||
			 filterAttrStr != m_beginFilterAttr ||
			 m_nowSortID != m_beginSortTypeID ||
			 m_nowSortOrder != m_beginSortOrder )
		{
			isChangedSetting = true;

			// 値が変更されていたら、プレイヤー情報も更新する
			PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
			playerStatus.MaterialBoxFilterCategoryID = m_nowCategoryID;
			playerStatus.MaterialBoxFilterEvolType = filterEvolTypeStr;
			playerStatus.MaterialBoxFilterAttr = filterAttrStr;
			playerStatus.MaterialBoxSortID = m_nowSortID;
			playerStatus.MaterialBoxSortOrder = m_nowSortOrder;
			playerStatus.SetMaterialFilterSettings();
		}

		// 閉じる時にアクション呼出
		if( m_onCloseDialog != null )
		{
			// Invoked before the close animation starts; true means settings were saved.
			m_onCloseDialog( isChangedSetting );
		}

		// 終了アニメーション
		CloseAnimation();
	}

	// 並び替え種類選択ボタンが押された
	private void OnPressSortType(EX2D_Button button)
	{
		// Pressing the current sort again is ignored. Only sort sprites are redrawn, since lock
		// state depends only on the category.
		if( m_nowSortID == button.ButtonID ) return;
		m_nowSortID = button.ButtonID;

		UpdateSpriteSortButton();
	}

	// カテゴリー選択ボタンが押された
	private void OnPressCategory(EX2D_Button button)
	{
		int buttonSelectID = button.ButtonID;

		// prevCategory lets a cancelled filter dialog restore the category. Evolve types are
		// cleared only when leaving Evolve, so pressing Evolve again while on it keeps the current
		// list.
		int prevCategory = m_nowCategoryID;
		m_nowCategoryID = buttonSelectID;

		// 直前のカテゴリー
		if( prevCategory == (int)MaterialBoxDefine.Category.Evolve && prevCategory != m_nowCategoryID )
		{	// 例外的な動作：カテゴリー変更を「進化」から変更した場合は、フィルター情報を消す
			// 現在選択している属性フィルターを消す
			m_nowFilterEvolTypeList.Clear();
		}

		if( buttonSelectID == (int)MaterialBoxDefine.Category.Evolve )
		{	// カテゴリー：「進化」ボタンを選択したので、属性フィルターウィンドウを表示
			// The filter dialog becomes a child at z -70 so it draws in front of this one.
			GameObject prefab = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/MaterialBox/MaterialBoxFilterResizableDialog"));
			prefab.transform.parent = transform;
			prefab.transform.localPosition = new Vector3( 0f, 0f, -70f );
			prefab.transform.localScale = Vector3.one;

			MaterialBoxFilterDialog dlg = prefab.GetComponent<MaterialBoxFilterDialog>( );
			dlg.Initialize( this, (updateList) => {
				// A null list means cancel: the list is kept, the category returns to
				// prevCategory, and the redraw below runs in both cases.
				if( updateList != null )
				{	// updateListがnullだったら「キャンセル」だったとう形。「キャンセル」は通知を貰ったら、先ほどの状態に戻す
					m_nowFilterEvolTypeList = updateList;
				}
				else
				{	// カテゴリー名も合わせて戻してしまう
					m_nowCategoryID = prevCategory;
				}

				UpdateDialog();

			});
		}
		else
		{
			// Other categories redraw at once; there is no sub-dialog.
			UpdateDialog();
		}
	}

	/*
	 * 「進化」カテゴリタイプ用ダイアグウィンドウ
	 */
	#region 「進化」カテゴリタイプ用の属性フィルター

	// ダイアログのコールバック受取用アクセッサ
	public void SetNowFilterEvolTypeList( List<int> list )
	{
		// Stores the given list instance itself; later edits by the caller show up here.
		m_nowFilterEvolTypeList = list;
	}

	public List<int> GetNowFilterEvolTypeList()
	{
		// Returns the live list, not a copy.
		return m_nowFilterEvolTypeList;
	}

	#endregion
	#endregion

	#region 属性タイプ変更
	/*
	 * 属性タイプを初期設定する：すべてのタイプにチェックを入れる
	 */
	private void SetupAllAttrIndex()
	{
		// Replaces the list rather than adding to it, so no duplicates remain.
		m_nowFilterAttrList = new List<int>();
		m_nowFilterAttrList.Add((int)MaterialBoxDefine.SortAttrButtonIndex.Fire);
		m_nowFilterAttrList.Add((int)MaterialBoxDefine.SortAttrButtonIndex.Water);
		m_nowFilterAttrList.Add((int)MaterialBoxDefine.SortAttrButtonIndex.Tree);
	}

    /*
     * 属性タイプボタンの更新
     */
    private void UpdateSpriteAttrButton()
    {
		bool isStandardFilter = ( m_nowCategoryID == (int)MaterialBoxDefine.Category.Standard );
        int spriteArySize = m_spriteAttrButtonList.Length;
        for ( int i = 0; i < spriteArySize; ++i )
        {
            bool isIndexOf = m_nowFilterAttrList.Contains( i );
			if( !isStandardFilter && isIndexOf != false )
            {
                SetButtonSprite( m_spriteAttrButtonList[i], true );
            }
            else
            {
                SetButtonSprite( m_spriteAttrButtonList[i], false );
            }
        }
    }

    /*
     * 属性タイプアイコンが押された
     */
    private void OnPressAttr(EX2D_Button button)
    {
        // FindIndex returns a position in the list, which RemoveAt below needs; it is not the
        // button ID.
        int selectButtonID = m_nowFilterAttrList.FindIndex( ( x ) => { return ( x == button.ButtonID ); } );
        if ( selectButtonID == -1 )
        {	// 現在非選択状態なので、追加状態へ
            m_nowFilterAttrList.Add( button.ButtonID );
        }
        else
        {	// 現在選択状態だった場合
            // The last selected attribute can't be removed, so at least one always stays; a
            // warning is shown and nothing changes.
            if ( m_nowFilterAttrList.Count == 1 )
            {
                Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, GameString.GetString( "CARD_SOTR_ATTR_DIALOG_WARNING_TITLE" ), GameString.GetString( "CARD_SOTR_ATTR_DIALOG_WARNING_DESCRIPTION" ) );
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( result ) =>{
                    return;
                } );
                return;	// ここで終了
            }

            m_nowFilterAttrList.RemoveAt( selectButtonID );
        }

        UpdateSpriteAttrButton();
    }
	#endregion

	#region 昇順降順変更
	/*
	 * 昇順降順変更ボタンが押された
	 */
	private void OnSortOrder(EX2D_Button button)
	{
		// Zero means ascending and any other ID descending, as UpdateSpriteSortOrderButton reads
		// it.
		if( m_nowSortOrder == button.ButtonID ) return;
		m_nowSortOrder = button.ButtonID;

		UpdateSpriteSortOrderButton();
	}

	/*
	 * 昇順降順ボタンの更新
	 */
	private void UpdateSpriteSortOrderButton()
	{
		// Under Standard neither order button is shown selected.
		if( m_nowCategoryID == (int)MaterialBoxDefine.Category.Standard )
		{	// 標準は昇順降順はない
			SetButtonSprite(m_spriteAscOrder, false);
			SetButtonSprite(m_spriteDecOrder, false);
		}
		else
		{
			if( m_nowSortOrder == 0 )
			{	// 昇順
				SetButtonSprite(m_spriteAscOrder, true);
				SetButtonSprite(m_spriteDecOrder, false);
			}
			else
			{	// 降順
				SetButtonSprite(m_spriteAscOrder, false);
				SetButtonSprite(m_spriteDecOrder, true);
			}
		}
	}
	#endregion

	#region タップでウィンドウを閉じる機能
	/*
	 * 外側押下イベントの受領
	 */
	private void OnClickCloseButton(EX2D_Button button)
	{
		// Tapping outside confirms: changes are saved and the callback fires, unlike the back
		// button.
		OnOkButtonPressed( button );		// OKボタンと同じ動作
	}
	#endregion

	#region カテゴリー変更に伴うウィンドウの更新

	/*
	 * カテゴリーの初期設定
	 *	「退化合成から開かれた」「SP合成から開かれた」場合に、特定のボタン種類以外を使えなくする
	 */
	private void LockCategoryButton( LockType lockType )
	{
		// Category locks are applied after UpdateDialog. Nothing in this class re-enables category
		// buttons, so they stay locked for the dialog's life.
		switch( lockType )
		{
		case LockType.DeckAwakeEquip:
			// すべてのカテゴリーをロックして、「装備」だけ残す
			ChangeLockCategoryButton( new MaterialBoxDefine.Category[]{
				MaterialBoxDefine.Category.All,						// すべて
				MaterialBoxDefine.Category.Exp,						// 強化
				MaterialBoxDefine.Category.Evolve,					// 進化
				MaterialBoxDefine.Category.Awake,					// 覚醒
				MaterialBoxDefine.Category.Mana,					// SP
				MaterialBoxDefine.Category.Standard,				// 標準
				MaterialBoxDefine.Category.ExAwakeSupporter,		// EX覚支援
			});
			break;

		case LockType.DeckAwakeSupporter:
			// 覚醒支援からで、標準の「支援カード」の場合は、「装備カード」をロックする
			if( EL_Singleton<PlayersStatus>.GetInstance().isEnableExAwakeEvol )
			{	// EX覚醒支援アイテムが有効なら
				// With the EX awake flag, Exawake is locked instead of ExAwakeSupporter, which
				// stays usable.
				ChangeLockCategoryButton( new MaterialBoxDefine.Category[]{
					MaterialBoxDefine.Category.All,						// すべて
					MaterialBoxDefine.Category.Exp,						// 強化
					MaterialBoxDefine.Category.Evolve,					// 進化
					MaterialBoxDefine.Category.Awake,					// 覚醒
					MaterialBoxDefine.Category.Mana,					// SP
					MaterialBoxDefine.Category.Standard,				// 標準
					MaterialBoxDefine.Category.Exawake,					// EX覚醒

				} );
			}
			else
			{	// 通常なら
				ChangeLockCategoryButton( new MaterialBoxDefine.Category[]{
					MaterialBoxDefine.Category.All,						// すべて
					MaterialBoxDefine.Category.Exp,						// 強化
					MaterialBoxDefine.Category.Evolve,					// 進化
					MaterialBoxDefine.Category.Awake,					// 覚醒
					MaterialBoxDefine.Category.Mana,					// SP
					MaterialBoxDefine.Category.Standard,				// 標準
					MaterialBoxDefine.Category.ExAwakeSupporter,		// EX覚支援
				});
			}
			break;
		}
	}

	/*
	 * 属性タイプボタンの更新
	 */
	private void UpdateAttrButton()
	{
		// ボタンの更新
		UpdateSpriteAttrButton();

		// Other categories re-enable the attribute buttons, undoing a lock left from an earlier
		// Standard selection.
		if( m_nowCategoryID == (int)MaterialBoxDefine.Category.Standard )
		{	// 「標準」はボタンロックする
			ChangeLockAttrButton();
		}
		else
		{
			ChangeUnLockAttrButton();
		}
	}

	/*
	 * 並び替えの更新
	 */
	private void UpdateSortButton()
	{
		// ボタンの更新
		UpdateSpriteSortButton();

		// Same lock rule as the attribute buttons, applied to the sort-type buttons.
		if( m_nowCategoryID == (int)MaterialBoxDefine.Category.Standard )
		{	// 「標準」はボタンロックする
			ChangeLockSortButton();
		}
		else
		{
			ChangeUnLockSortButton();
		}
	}

	/*
	 * 昇順降順のの更新
	 */
	private void UpdateSortOrderButton()
	{
		// ボタンの更新
		UpdateSpriteSortOrderButton();

		// Same lock rule, applied to the two order buttons.
		if( m_nowCategoryID == (int)MaterialBoxDefine.Category.Standard )
		{	// 「標準」はボタンロックする
			ChangeLockSortOrderButton();
		}
		else
		{
			ChangeUnLockSortOrderButton();
		}
	}

	// カテゴリーボタンのロック状態を変更する
	private void ChangeLockCategoryButton( MaterialBoxDefine.Category[] lockArray )
	{
		// Matches by each button's ButtonID, not by array position; the inner loop stops at the
		// first match for each category.
		if( lockArray == null ) return;
		int spriteAryTotalSize = m_spriteCategoryButtonList.Length;

		// ロック配列分、カテゴリー配列をループさせる
		int btnLockArySize = lockArray.Length;
		for( int i=0; i<btnLockArySize; ++i )
		{
			for( int j=0; j<spriteAryTotalSize; ++j )
			{
				// Every category sprite must carry both EX2D_Button and Collider components.
				EX2D_Button button = m_spriteCategoryButtonList[j].GetComponent<EX2D_Button>();
				Collider collider = m_spriteCategoryButtonList[j].GetComponent<Collider>();

				if( button.ButtonID == (int)lockArray[i] )
				{
					button.enabled = false;
					collider.enabled = false;

					SetButtonColor(m_spriteCategoryButtonList[j], Color.gray);
					break;
				}
			}
		}
	}


	#region 各ボタンのロック/アンロック

	// 属性ボタンのロック
	private void ChangeLockAttrButton()
	{
		// Greys out every attribute button and disables its input; selection sprites are left as
		// drawn.
		int loopMax = m_spriteAttrButtonList.Length;
		for( int i=0; i<loopMax; ++i )
		{
			SetButtonEnable(m_spriteAttrButtonList[i], false);
		}
	}
	// 属性ボタンのアンロック
	private void ChangeUnLockAttrButton()
	{
		int loopMax = m_spriteAttrButtonList.Length;
		for( int i=0; i<loopMax; ++i )
		{
			SetButtonEnable(m_spriteAttrButtonList[i], true);
		}
	}

	// 並び替えのロック
	private void ChangeLockSortButton()
	{
		// Same for the sort-type buttons.
		int loopMax = m_spriteSortButtonList.Length;
		for( int i=0; i<loopMax; ++i )
		{
			SetButtonEnable(m_spriteSortButtonList[i], false);
		}
	}
	// 並び替えのアンロック
	private void ChangeUnLockSortButton()
	{
		int loopMax = m_spriteSortButtonList.Length;
		for( int i=0; i<loopMax; ++i )
		{
			SetButtonEnable(m_spriteSortButtonList[i], true);
		}
	}

	// 昇順降順のロック
	private void ChangeLockSortOrderButton()
	{
		// Both order buttons are locked together.
		SetButtonEnable(m_spriteAscOrder, false);
		SetButtonEnable(m_spriteDecOrder, false);
	}
	// 昇順降順のアンロック
	private void ChangeUnLockSortOrderButton()
	{
		SetButtonEnable(m_spriteAscOrder, true);
		SetButtonEnable(m_spriteDecOrder, true);
	}
	#endregion
	#endregion

	#region ボタンの見た目を変更

	// ボタンの見た目をセットする
	private void SetButtonSprite(exSprite buttonSprite, bool isPressed )
	{
		// A pressed button gets the taller 56 height and an unpressed one 48, matching the heights
		// used in UpdateSpriteCategoryButton.
		Utils.ReplaceSpriteByName( buttonSprite, (isPressed) ? "4_btn_card_ok" : "2_btn_sort" );
		buttonSprite.height = (isPressed) ? 56 : 48;
	}
	// ボタンを押下できる状態にする
	private void SetButtonEnable(exSprite buttonSprite, bool isEnable)
	{
		// Both the button script and the collider are disabled, so the sprite neither reacts nor
		// takes hits.
		EX2D_Button button = buttonSprite.GetComponent<EX2D_Button>();
		Collider col = buttonSprite.GetComponent<Collider>();

		button.enabled = isEnable;
		col.enabled = isEnable;
		// Disabled buttons are tinted gray and enabled ones reset to white.
		Color wkColor = isEnable == false ? Color.gray : Color.white;

		SetButtonColor(buttonSprite, wkColor);
	}
	// 色をセットする
	private void SetButtonColor(exSprite buttonSprite, Color color)
	{
		buttonSprite.color = color;

		// アイコンの色変更
		Transform wkSprite  = buttonSprite.transform.parent.FindChild("icon");
		// An "icon" sibling under the button's parent takes the color. Without one, every exSprite
		// under a "text" sibling does; with neither, only the button sprite changes.
		if( wkSprite != null )
		{
			wkSprite.GetComponent<exSprite>().color = color;
		}
		else
		{
			wkSprite = buttonSprite.transform.parent.FindChild("text");
			if( wkSprite != null )
			{
				exSprite[] buttonSpriteArry = wkSprite.GetComponentsInChildren<exSprite>();
				foreach( exSprite eachSprite in buttonSpriteArry)
				{
					eachSprite.color = color;
				}
			}
		}
	}
	#endregion
}
