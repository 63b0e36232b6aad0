/*
 * Singleton that holds at most one current DialogBase and opens, closes and reports on it. It also
 * builds network and generic error dialogs, a page-selection dialog, a checkbox confirmation popup
 * and cancel buttons, and it tracks extension windows. Every SetDialogInfo overload follows the
 * same order: PrepareDialog instantiates the prefab if no dialog is held, the new component is
 * expected to register itself through Attach during Awake, then the info is set, Open is called
 * and OnOpenDialogEvent is raised. A dialog that finishes closing calls OnDialogClosed, which
 * raises OnCloseDialogEvent. Most enums and nested classes are aliases whose values resolve to
 * TYPE_OK/TYPE_YESNO or RESULT_NO/RESULT_YES.
 */
using UnityEngine;

/// <summary>
/// ダイアログ類を管理するマネージャです。
/// </summary>
public class DialogManager : EL_Singleton<DialogManager>
{
	/// <summary>ダイアログの種類1: OKのダイアログ</summary>
	public const int TYPE_OK			= 1;
	/// <summary>ダイアログの種類2: Yes/Noのダイアログ</summary>
	public const int TYPE_YESNO		= 2;
	/// <summary>ダイアログの種類3: 通信エラーなどを表示するダイアログ</summary>
	public const int TYPE_NETWORK		= 3;
	/// <summary>ダイアログの種類4: </summary>
	public const int TYPE_QUEST		= 4;
	/// <summary>ダイアログの種類5: </summary>
	public const int TYPE_BATTLE		= 5;

	/// <summary>
	/// Many members share one value, so casting any of them to int gives TYPE_OK (1) or TYPE_YESNO
	/// (2); only EXAWAKE_DELETE_YESNO (6) and RETRY_ON_RETIRE (7) differ. Because the aliases share
	/// values, converting back to DIALOG_TYPE or calling ToString cannot tell which alias was used.
	/// </summary>
	public enum DIALOG_TYPE
	{
		/// <summary>OKのダイアログ</summary>
		OK						= TYPE_OK,
		/// <summary>YESのみのダイアログ</summary>
		YES_ONLY				= TYPE_OK,
		/// <summary>OK(閉じる)のダイアログ</summary>
		OK_CLOSE				= TYPE_OK,
		/// <summary>ボタン1つのダイアログ</summary>
		ONE_BUTTON				= TYPE_OK,
		/// <summary>ボタン1つ/2つのダイアログ</summary>
		BUTTON_1				= TYPE_OK,
		BUTTON_2				= TYPE_YESNO,
		/// <summary>Yes/Noのダイアログ</summary>
		YESNO					= TYPE_YESNO,
		/// <summary>Yes/Noのダイアログ</summary>
		YES_NO					= TYPE_YESNO,
		/// <summary>OK/キャンセルのダイアログ</summary>
		OK_CANCEL				= TYPE_YESNO,
		/// <summary>決定/キャンセルのダイアログ</summary>
		DECISION				= TYPE_YESNO,
		/// <summary>リトライ(YES)/閉じる(NO)のダイアログ</summary>
		RETRY					= TYPE_YESNO,
		/// <summary>エクサウェイクを削除しますか？ ダイアログ</summary>
		EXAWAKE_DELETE_YESNO	= 6,
		/// <summary>撤退/リトライダイアログ</summary>
		RETRY_ON_RETIRE			= 7,
	}

	/// <summary>ダイアログのボタン構成</summary>
	public enum FORM
	{
		/// <summary>
		/// Button count expressed as a dialog type: one button is TYPE_OK, two buttons is
		/// TYPE_YESNO.
		/// </summary>
		ONE_BUTTON	= TYPE_OK,
		TWO_BUTTON	= TYPE_YESNO,
	}

	/// <summary>ポップアップの種類</summary>
	public enum POPUP_KIND
	{
		/// <summary>閉じるのみ</summary>
		ONLY_CLOSE		= TYPE_OK,
		/// <summary>閉じる/リトライ</summary>
		CLOSE_AND_RETRY	= TYPE_YESNO,
	}

	/// <summary>エラーダイアログの種類</summary>
	public enum ERROR_TYPE
	{
		/// <summary>OKで閉じるだけ</summary>
		EASY			= TYPE_OK,
		/// <summary>リトライのみ</summary>
		RETRY			= TYPE_OK,
		/// <summary>リトライ/キャンセル</summary>
		RETRY_CANCEL	= TYPE_YESNO,
	}

	/// <summary>通信エラーの種類(ダイアログの種類に対応)</summary>
	public enum NETWORK_ERROR_TYPE
	{
		/// <summary>結果の通信. リトライのみ</summary>
		QUEST_RESULT	= TYPE_OK,
		/// <summary>バトル中の通信. リトライのみ</summary>
		BATTLE			= TYPE_OK,
		/// <summary>その他の画像. リトライ(YES)/致命的エラー(NO)</summary>
		OTHER_IMAGES	= TYPE_YESNO,
		/// <summary>リトライ(YES)/タイトルへ(NO)</summary>
		RETRY_OR_TITLE	= TYPE_YESNO,
	}

	/// <summary>通信エラーを出した通信(ダイアログの種類に対応)</summary>
	public enum NetworkErrCallFunc
	{
		/// <summary>エリア一覧. リトライ(YES)/致命的エラー(NO)</summary>
		AREA_LIST	= TYPE_YESNO,
	}

	/// <summary>ダイアログの種類(OKのみ/OKとキャンセル)</summary>
	public enum DialogType
	{
		/// <summary>
		/// Both the one-button and the two-button aliases collapse onto the two TYPE_* values; only
		/// the int reaches DialogInfo.Type.
		/// </summary>
		SIMPLE				= TYPE_OK,
		OK					= TYPE_OK,
		CANCEL_OK			= TYPE_YESNO,
		OKCancel_LowServer	= TYPE_YESNO,
	}

	/// <summary>ダイアログの種類(OKのみ)</summary>
	public enum T_DlgType
	{
		OK	= TYPE_OK,
	}

	/// <summary>ダイアログの種類(OKのみ)</summary>
	public enum ModeOption
	{
		OK	= TYPE_OK,
	}

	/// <summary>通信エラーの種類. どれもリトライ(YES)/中止(NO)</summary>
	public enum NetworkErrorType
	{
		TIMEOUT					= TYPE_YESNO,
		RETRY_OR_QUIT			= TYPE_YESNO,
		RECEIVE_ERROR			= TYPE_YESNO,
		INVOLVE_NETWORK_ERROR	= TYPE_YESNO,
		RECONNECT_INITIAL		= TYPE_YESNO,
		RETRY_TITLE				= TYPE_YESNO,
	}

	/// <summary>通信エラーのダイアログを閉じた時の結果</summary>
	public enum NetworkErrorResult
	{
		/// <summary>
		/// Built from RESULT_NO and RESULT_YES, so a close result of 1 compares equal to
		/// (int)RETRY.
		/// </summary>
		QUIT	= RESULT_NO,
		RETRY	= RESULT_YES,
	}

	/// <summary>通信エラー(メンテナンスなど). リトライ(YES)/致命的エラー(NO)</summary>
	public enum NetworkDialogType
	{
		MAINTENANCE	= TYPE_YESNO,
	}

	/// <summary>タイムアウトのダイアログ(ボタン2つ)</summary>
	public enum TimeoutDialogType
	{
		BUTTON2_DIALOG	= TYPE_YESNO,
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public enum ErrorConnectType
	{
		RETRY	= TYPE_YESNO,
	}

	/// <summary>通信エラー(HTTP). リトライ(YES)/致命的エラー(NO)</summary>
	public enum DialogNumber
	{
		JAVA_HTTP	= TYPE_YESNO,
	}

	//--- 別の名前のダイアログの種類と結果 (値は TYPE_* と RESULT_*) ---

	/// <summary>ボタンの数</summary>
	public enum ButtonType
	{
		/// <summary>
		/// ONE/kOK and TWO/kOKCancel are equal pairs.
		/// </summary>
		ONE			= TYPE_OK,
		TWO			= TYPE_YESNO,
		kOK			= TYPE_OK,
		kOKCancel	= TYPE_YESNO,
	}

	/// <summary>ダイアログの種類</summary>
	public static class TYPE
	{
		public const int OK = TYPE_OK;
		public const int YES_NO = TYPE_YESNO;
		public const int YES_NO1 = TYPE_YESNO;
		public const int RETRYABLE = TYPE_YESNO;
		/// <summary>
		/// The only constant in these nested classes taken from DIALOG_TYPE instead of TYPE_OK or
		/// TYPE_YESNO, giving 7.
		/// </summary>
		public const int RETIRE_RETRY = (int)DIALOG_TYPE.RETRY_ON_RETIRE;
		public const int SYMBOL_SINGLE = TYPE_OK;
	}

	/// <summary>ダイアログの種類</summary>
	public static class Type
	{
		public const int OK = TYPE_OK;
		public const int CLOSE = TYPE_OK;
		public const int CLOSE_RETRY = TYPE_YESNO;
		public const int ALERT_CONFIRM = TYPE_YESNO;
	}

	/// <summary>ボタンの数</summary>
	public static class buttonKind
	{
		public const int ONE = TYPE_OK;
		public const int TWO = TYPE_YESNO;
	}

	/// <summary>ボタンの並び</summary>
	public static class ButtonLayout
	{
		public const int CLOSE = TYPE_OK;
		public const int RETRY_CLOSE = TYPE_YESNO;
	}

	/// <summary>ボタンの数(共闘のダイアログにも渡す)</summary>
	public static class MODE
	{
		public const int ONE_BUTTON = TYPE_OK;
		public const int TWO_BUTTON = TYPE_YESNO;
	}

	/// <summary>ダイアログの種類</summary>
	public static class TAP_TYPE
	{
		public const int OK = TYPE_OK;
	}

	/// <summary>ダイアログの種類</summary>
	public static class BUTTON_TYPE
	{
		public const int OK = TYPE_OK;
		public const int YES_NO = TYPE_YESNO;
	}

	/// <summary>ダイアログの種類</summary>
	public static class GetDialogType
	{
		public const int OK = TYPE_OK;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class ErrorDialogType
	{
		public const int RETRY = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/閉じる(NO)</summary>
	public static class NetErrDialogType
	{
		public const int RETRY_CLOSE = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/終了(NO)</summary>
	public static class DialogMode
	{
		public const int RETRY_OR_FINISH = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class NetMode
	{
		public const int RETRY = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class NetworErrorDialogType
	{
		public const int RETRY = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class NETWORK_ERR_TYPE
	{
		public const int RETRY = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class NetworkErrorDialogType
	{
		public const int Connect = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class NetworkErrorTypeWithRetry
	{
		public const int ASSET_DOWNLOAD_ERROR = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/タイトルへ(NO)</summary>
	public static class ConnectionErrorDialogType
	{
		public const int Retry_Title = TYPE_YESNO;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class NetworkErrorConnectionType
	{
		public const int COMMON_API = TYPE_YESNO;
	}

	/// <summary>タイムアウト. 閉じるのみ</summary>
	public static class NetworkErrorDialogTimeoutType
	{
		public const int DIALOG_ONLY_CANCEL = TYPE_OK;
	}

	/// <summary>通信エラー. リトライ(YES)/中止(NO)</summary>
	public static class ErrorKind
	{
		public const int Conncet = TYPE_YESNO;
	}

	/// <summary>閉じたボタン</summary>
	public static class RESPONSE
	{
		/// <summary>
		/// OK and YES are both RESULT_YES (1), so an OK button and a YES button report the same
		/// result.
		/// </summary>
		public const int OK = RESULT_YES;
		public const int YES = RESULT_YES;
		public const int NO = RESULT_NO;
	}

	/// <summary>閉じたボタン</summary>
	public static class CHOISE_BOTTON
	{
		public const int YES = RESULT_YES;
		public const int NO = RESULT_NO;
	}

	/// <summary>閉じたボタン</summary>
	public static class RESULT_TYPE
	{
		public const int YES = RESULT_YES;
		public const int NO = RESULT_NO;
	}

	/// <summary>閉じたボタン</summary>
	public static class DialogButtonIndex
	{
		public const int OK = RESULT_YES;
		public const int CANCEL = RESULT_NO;
	}

	/// <summary>通信エラーのダイアログを閉じたボタン</summary>
	public static class NetworkErrorDialogResult
	{
		public const int RETRY = RESULT_YES;
		public const int CANCEL = RESULT_NO;
	}

	/// <summary>
	/// Class-level aliases. DIALOG_RESPONSE_YESNO, DIALOG_SMALL and DIALOG_SMALL_2BUTTON hold
	/// dialog types (TYPE_*), not results, even though they sit among the result constants.
	/// </summary>
	public const int RESULT_OK = RESULT_YES;
	public const int RESULT_CANCEL = RESULT_NO;
	public const int RESULT_BUTTON_CANCEL = RESULT_NO;
	public const int CANCEL = RESULT_NO;
	public const int PUSH_BUTTON_YES = RESULT_YES;
	public const int PUSH_BUTTON_NO = RESULT_NO;
	public const int PUSH_BUTTON_RETRY = RESULT_YES;
	public const int NETWORK_ERROR_RETRY = RESULT_YES;
	public const int DIALOG_RESPONSE_YES = RESULT_YES;
	public const int DIALOG_RESPONSE_YESNO = TYPE_YESNO;
	public const int DIALOG_SMALL = TYPE_OK;
	public const int DIALOG_SMALL_2BUTTON = TYPE_YESNO;

	/// <summary>エラーのダイアログの種類(共闘のダイアログにも渡す)</summary>
	public static class ErrorCodeType
	{
		/// <summary>ボタン1つ</summary>
		public const int ONE_SELECT_DIALOG	= TYPE_OK;
		/// <summary>リトライ(YES)/中止(NO)</summary>
		public const int RETRY				= TYPE_YESNO;
	}

	/// <summary>リトライ(YES)で閉じた</summary>
	public const int RETRY			= RESULT_YES;

	/// <summary>ダイアログの種類</summary>
	public enum DialogKind
	{
		Yes_No	= TYPE_YESNO,
	}

	/// <summary>ダイアログを閉じた時の結果</summary>
	public enum ResultDetail
	{
		NO	= RESULT_NO,
		YES	= RESULT_YES,
	}

	/// <summary>ダイアログを閉じた時のボタン</summary>
	public enum DialogState
	{
		BUTTON_NO	= RESULT_NO,
		BUTTON_YES	= RESULT_YES,
	}

	/// <summary>YES(1)で閉じた</summary>
	public const int RETURN_YES		= RESULT_YES;
	/// <summary>NO(0)で閉じた</summary>
	public const int RETURN_NO		= RESULT_NO;
	/// <summary>YES(1)が選ばれた</summary>
	public const int SELECT_RESULT_YES	= RESULT_YES;
	/// <summary>NO(0)が選ばれた</summary>
	public const int SELECT_RESULT_NO	= RESULT_NO;

    /// <summary>
    /// ダイアログの表示入力を表すタイプ.
    /// </summary>
	public delegate void OnOpenDialogDelegate();

    /// <summary>
    /// ダイアログが無くなった時のハンドルです.
    /// </summary>
    public delegate void OnCloseDialogDelegate();

    /// <summary>ダイアログが無くなった時のハンドル.</summary>
    public event OnCloseDialogDelegate OnCloseDialogEvent;

	/// <summary>ダイアログを表示するハンドラ.</summary>
	public event OnOpenDialogDelegate OnOpenDialogEvent;
	/// <summary>NO(0)の状態でダイアログを閉じる</summary>
	public const int RESULT_NO		= 0;
	/// <summary>YES(1)の状態でダイアログを閉じる</summary>
	public const int RESULT_YES		= 1;
	/// <summary>エスケープキーなどで閉じる</summary>
	public const int RESULT_ESCAPE	= 2;
	
	/// <summary>保持しているダイアログクラス(同時に表示できるのは１つまで)</summary>
	private DialogBase 		dialog = null;
	
	/// <summary>
	/// Prefab path used by PrepareDialog; the two error-dialog helpers load the same path written
	/// out as a literal.
	/// </summary>
	private static readonly string DIALOG_PREFAB_PATH = "Prefabs/System/Dialog";
	/// <summary>
	/// Prefab path that CreateCancelButton loads.
	/// </summary>
	private static readonly string CANCEL_BUTTON_PREFAB_PATH = "Prefabs/Common/ButtonCancel";

	/// <summary>
	/// ダイアログに付随した 子ウィンドウを消しに行くために使う配列.
	/// まだ生成されているかどうかは知らない.
	/// </summary>
	private	System.Collections.Generic.List<GameObject> m_ExtensionDialogs =
		new System.Collections.Generic.List<GameObject>();

	/// <summary>
	/// Overrides the singleton's Initialize with no work; the extension list already exists through
	/// its field initializer.
	/// </summary>
	protected override void Initialize()
	{
	}
	
	/// <summary>
	/// ダイアログの実態をアタッチする.
	/// 実態は消して良い.
	/// </summary>
	/// <param name="_dialog">Dialog.</param>
	public void Attach(DialogBase _dialog)
	{
		// 前後しているかもしれないので、一応チェックを入れておく.
		if(dialog != null)
			dialog.Close(0);
		
		// Only the latest dialog is kept. The one it replaces is closed with 0 (RESULT_NO), so
		// that dialog's handler, if any, receives 0 after its shrink animation.
		dialog = _dialog;
	}
	
	/// <summary>
	/// ダイアログクラスにdialogInfoをセットして開く.
	/// </summary>
	public void SetDialogInfo(DialogInfo dialogInfo) {
		// If the instance created here does not register itself, dialog stays null and Open is
		// skipped, yet OnOpenDialogEvent below is still raised.
		PrepareDialog();
		if(dialog != null)
		{
			dialog.SetDialogInfo(dialogInfo);
			dialog.Open();
		}

		// ダイアログ開いたよ
		if(OnOpenDialogEvent != null)
			OnOpenDialogEvent();

	}
   /// <summary>
   /// ダイアログクラスにデータをセットして開く.
   /// </summary>
    /// <param name="_type">DialogInfo.Typeに入れる値。TYPE_HOGEと入力する</param>
    /// <param name="_header">Dialogで表示されるタイトル</param>
    /// <param name="_text">Dialogで表示するメッセージ内容</param>
	public void SetDialogInfo(int _type, string _header, string _text) {
		// Forwards with isScaleMode false.
		SetDialogInfo(_type, _header, _text, false);
    }
	/// <summary>
	/// The enum overloads below only cast to int. Since aliases share values, DIALOG_TYPE.YESNO and
	/// DialogKind.Yes_No both reach the dialog as 2.
	/// </summary>
	public void SetDialogInfo(DIALOG_TYPE _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text, false);
	}
	public void SetDialogInfo(DialogType _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text);
	}
	public void SetDialogInfo(T_DlgType _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text);
	}
	public void SetDialogInfo(ModeOption _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text);
	}
	public void SetDialogInfo(DialogKind _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text, false);
	}
	public void SetDialogInfo(FORM _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text, false);
	}
	/// <summary>
	/// DialogData.STYLE and DialogParam.LAYOUT values are passed through unchanged as ints.
	/// </summary>
	public void SetDialogInfo(DialogData.STYLE _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text, false);
	}
	public void SetDialogInfo(DialogParam.LAYOUT _type, string _header, string _text) {
		SetDialogInfo((int)_type, _header, _text, false);
	}
	/// <summary>
	/// Forwards to the precious-card overload with the cast type.
	/// </summary>
	public void SetDialogInfo(DIALOG_TYPE _type, string _header, string _text, CardCellBase[] _preciousCells) {
		SetDialogInfo((int)_type, _header, _text, _preciousCells);
	}
    /// <summary>
    /// Basic text dialog, the target of the int and enum overloads above.
    /// </summary>
    public void SetDialogInfo(int _type, string _header, string _text, bool isScaleMode) {
        PrepareDialog();
        if (dialog != null) {
            dialog.SetDialogInfo(new DialogInfo(_type, _header, _text, isScaleMode));
            dialog.Open();
        }

        // ダイアログ開いたよ
        if (OnOpenDialogEvent != null)
            OnOpenDialogEvent();

    }

	/// <summary>
	/// 敵情報にフォーカスしたDialogを表示したいときに使います.
	/// </summary>
	/// <param name="_type">ダイアログの種類.</param>
	/// <param name="_text">ダイアログ内で表示する情報.</param>
	/// <param name="enemy">敵情報.</param>
    public void SetDialogInfo(int _type, string _text, Enemy enemy, DeckManager.DeckAnalyzeState _analyzeState) {
		// The enemy must not be null, because DialogInfo reads its name for the header.
		PrepareDialog();
		if(dialog != null) {
			dialog.SetDialogInfo(new DialogInfo(_type, _text, enemy, _analyzeState));
			dialog.Open();
		}

		// ダイアログ開いたよ
		if(OnOpenDialogEvent != null)
			OnOpenDialogEvent();
	}
	
	/// <summary>
	/// ダイアログクラスにデータをセットして開く (主にバトルスキル情報ダイアログで使用)
	/// </summary>
    /// <param name="_type">タイプ.</param>
    /// <param name="_header">ヘッダ.</param>
    /// <param name="_text">Text.</param>
    /// <param name="card">使用スキル効果情報.</param>
    public void SetDialogInfo(int _type, string _header, string _text, Card card, bool canAnalyze) {
        // BATTLE_SKILL layout with a card; canAnalyze is stored in DialogInfo.canAnalyze.
        PrepareDialog();
        if (dialog != null) {
            dialog.SetDialogInfo(new DialogInfo(_type, _header, _text, card, canAnalyze));
            dialog.Open();
        }

		// ダイアログ開いたよ
		if(OnOpenDialogEvent != null)
			OnOpenDialogEvent();

	}

    /// <summary>
    /// BATTLE_SKILL layout without a card, driven by the two flags.
    /// </summary>
    public void SetDialogInfo(int _type, string _header, string _text, bool isAdSS, bool setSKillIcon) {
        PrepareDialog();
        if (dialog != null) {
            dialog.SetDialogInfo(new DialogInfo(_type, _header, _text, isAdSS, setSKillIcon));
            dialog.Open();
        }

        if (OnOpenDialogEvent != null)
            OnOpenDialogEvent();
    }
	
	public void SetDialogInfo(int _type, string _header, string _text, bool isAdSS, bool setSKillIcon,
								Card card, bool canAnalyze) {
		// BATTLE_SKILL layout with both the flags and a card.
		PrepareDialog();
		if(dialog != null) {
			dialog.SetDialogInfo(new DialogInfo(_type, _header, _text, isAdSS, setSKillIcon, card, canAnalyze));
			dialog.Open();
		}

		if(OnOpenDialogEvent != null)
			OnOpenDialogEvent();
	}

    /// <summary>
    /// Two-column MULTI_COL layout.
    /// </summary>
    public void SetDialogInfo(int _type, string _header, string _textUpper, string _textBottom, int skillState) {
        PrepareDialog();
        if (dialog != null) {
            dialog.SetDialogInfo(new DialogInfo(_type, _header, _textUpper, _textBottom, skillState));
            dialog.Open();
        }

        // ダイアログ開いたよ
        if (OnOpenDialogEvent != null)
            OnOpenDialogEvent();
    }

    public void SetDialogInfo(int _type, string _header, string _textUpper, string _textBottom, int skillState
                                    , Card card, bool canAnalyze) {
        // Two-column layout with a card and the analyze flag.
        PrepareDialog();
        if (dialog != null) {
            dialog.SetDialogInfo(new DialogInfo(_type, _header, _textUpper, _textBottom, skillState, card, canAnalyze));
            dialog.Open();
        }

        if (OnOpenDialogEvent != null)
            OnOpenDialogEvent();
    }

    /// <summary>
    /// ダイアログクラスにデータをセットして開く (主にデイリーボーナスダイアログで使用)
    /// </summary>
    /// <param name="_type">タイプ.</param>
    /// <param name="_header">ヘッダ.</param>
    /// <param name="_text">Text.</param>
    /// <param name="_itemValue">アイテム値.</param>
    /// <param name="_itemName">アイテム名.</param>
    public void SetDialogInfo(int _type, string _header, string _text, int _itemValue, string _itemName) {
        // The item value comes before the item name, as in the matching DialogInfo constructor.
        PrepareDialog();
        if (dialog != null) {
            dialog.SetDialogInfo(new DialogInfo(_type, _header, _text, _itemValue, _itemName));
            dialog.Open();
        }
        
        if(OnOpenDialogEvent != null)
            OnOpenDialogEvent();
    }
    
    /// <summary>
    /// PRECIOUS_CARD layout; the enum overload above also lands here.
    /// </summary>
    public void SetDialogInfo(int _type, string _header, string _text, CardCellBase[] _preciousCells) {
        PrepareDialog();
        if (dialog != null) {
            dialog.SetDialogInfo(new DialogInfo(_type, _header, _text, _preciousCells));
            dialog.Open();
        }
        
        if(OnOpenDialogEvent != null)
            OnOpenDialogEvent();
    }

	/// <summary>
	/// 表示するダイアログが無ければ生成する (生成したダイアログはAwakeでAttachされる).
	/// </summary>
	private void PrepareDialog()
	{
		// The instance is not stored here: Instantiate triggers Awake, and its Attach call is what
		// sets dialog. The GetComponent result is discarded.
		if(dialog == null)
		{
			((GameObject)GameObject.Instantiate(UnityEngine.Resources.Load(DIALOG_PREFAB_PATH))).GetComponent<Dialog>();
		}
	}

	public DialogBase GetDialog()
	{
		// Returns null when no dialog is open.
		return dialog;
	}

	public void SetOnCloseCompleteDelegate(System.Action<int> handle)
	{
		// With no dialog, the handler runs at once with 0 (RESULT_NO) so a caller waiting on it
		// still proceeds. Otherwise it replaces any handler already set on the dialog.
		if(dialog != null)	dialog.SetOnCloseCompleteDelegate(handle);
		else if(handle != null)	
		{
			handle(0);
		}
	}

	/// <summary>
	/// ダイアログの解放.
	/// </summary>
	public void CloseAllDialogImmediately(int _result)
	{
		// Closes only the single held dialog, with no animation; extension windows are left alone.
		if(dialog == null)
			return;

		dialog.CloseImmediately(_result);
	}

	public void SetAutoDestroy(bool _isAutoDestroy = true)
	{
		
	}

	public void Destroy(){
	}

	/// <summary>
	/// ダイアログを消す。これで関係するTextureが解放される。
	/// </summary>
	public void DestroyAll(){
		if(dialog == null)
			return;
		// The handler is removed first, so this close reports no result to the caller. Close(0)
		// still animates and then completes through OnCloseComplete.
		dialog.SetOnCloseCompleteDelegate(null);
		dialog.Close(0);
	}

	/// <summary>
	/// ネットワークエラー時に表示するダイアログを設定.
	/// サブエラーコードは必要な場合のみ指定
	/// </summary>
	public Dialog InvokeNetworkErrorDialog(DIALOG_TYPE type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		// Every typed overload casts to int and forwards to the int version below.
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(DialogData.STYLE type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	/// <summary>
	/// AbstractDialog.ButtonType and NetworkErrorDialog.Type are cast the same way as this class's
	/// own enums.
	/// </summary>
	public Dialog InvokeNetworkErrorDialog(AbstractDialog.ButtonType type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(FORM type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(POPUP_KIND type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(ERROR_TYPE type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(NETWORK_ERROR_TYPE type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(DialogType type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(NetworkErrorType type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(NetworkErrorDialog.Type type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(NetworkDialogType type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(TimeoutDialogType type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(ErrorConnectType type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(DialogNumber type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(NetworkErrCallFunc type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {
		return InvokeNetworkErrorDialog((int)type, errorCode, onCompleteHandle, subErrorCode);
	}

	public Dialog InvokeNetworkErrorDialog(int type, int errorCode, System.Action<int> onCompleteHandle, int subErrorCode = 0) {

        // Instantiating here makes this object the current dialog through Attach in Awake, closing
        // any dialog already open. PrepareDialog inside SetDialogInfo then finds it and does not
        // create a second one.
        GameObject objDialog = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
        Dialog diaLog = objDialog.GetComponent<Dialog>();


		// The type is used twice: as DialogInfo.Type, and to pick the YESNO or OK wording of the
		// message.
		SetDialogInfo(type,
			GameString.GetString("NETWORK_ERROR_H"),
			GetNetworkErrorMessage(type, errorCode, subErrorCode));

		SetAutoDestroy(true);
		// The handler only fires when the close completes, so registering it after Open still
		// catches the result.
		SetOnCloseCompleteDelegate(onCompleteHandle);
        // Returns the component found on the instantiated object, or null if the prefab lacks a
        // Dialog.
        return diaLog;
	}

    public string GetNetworkErrorMessage(int type, int errorCode, int subErrorCode = 0) {
        // Three reserved error codes map straight to fixed message keys with no code line; the
        // first and third still choose their wording by whether type is TYPE_YESNO.
        if (errorCode == -100000)
        {
            // タイムアウト通信エラー
            return GameString.GetString(type == TYPE_YESNO ?
                "NETWORK_ERROR_TIMEOUT_YESNO" :
                "NETWORK_ERROR_TIMEOUT_OK");
        }
        if (errorCode == -1121)
        {
            // キャッシュエラー対応
            return GameString.GetString("SYS_CACHE_WARNING");
        }
		if (errorCode == -50002)
		{
            string urlConst = type == TYPE_YESNO ? "NETWORK_ERROR_CONNECTION_YESNO" : "NETWORK_ERROR_CONNECTION_OK";

			// ネットワーク処理ができなかった
			return GameString.GetString(urlConst);
		}
		
        // The sub code is appended as text, not added: errorCode 500 with subErrorCode 3 gives
        // "5003", and subErrorCode 0 gives just "500".
        string errorMessage = errorCode.ToString();
        if (subErrorCode != 0) {
            errorMessage += subErrorCode.ToString();
        }

        string message = GameString.GetString(type == TYPE_YESNO ?
            "NETWORK_ERROR_YESNO" :
            "NETWORK_ERROR_OK"
            );
        // The code line follows a newline, e.g. type 2 gives the NETWORK_ERROR_YESNO text, then
        // the SYS_ERROR_CODE format filled with "5003".
        message += "\n" + string.Format(GameString.GetString("SYS_ERROR_CODE"), errorMessage);

        return message;
    }

	/// <summary>
	/// 汎用エラーダイアログ表示
	/// </summary>
	public void InvokeCommonErrorDialog(int type, int errorCode, System.Action<int> onCompleteHandle) {

        // As in InvokeNetworkErrorDialog, this instance becomes the current dialog through Attach
        // before SetDialogInfo runs.
        GameObject objDialog = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));

		// The body is the YESNO or OK error text, a newline, and the code formatted into
		// SYS_ERROR_CODE.
		SetDialogInfo(type,
			GameString.GetString("SYS_ERROR_H"),
			GameString.GetString(type == TYPE_YESNO ? "SYS_ERROR_YESNO" : "SYS_ERROR_OK") +
			"\n" + 
			string.Format(GameString.GetString("SYS_ERROR_CODE"), errorCode));

		SetAutoDestroy(true);
		SetOnCloseCompleteDelegate(onCompleteHandle);
	}

	/// <summary>
	/// ページ切り替えダイアログを表示する. 
	///
	/// ダイアログ発行場所での取りこぼしを防ぐため、引数は制限なしに受け取るようにしました.
	/// なので、OnCloseに特化したものとなっています.
	///
	/// 引数に関しては、どうしても受け取りたが場所で受け取れない場合があるので、
	/// 冗長に取るようにしました.
	///
	/// 入力が細部に分かれていて脱漏している可能性があるため、あまり使用しないようにしてください。
	/// 代替案としては、PageChangeDialog.csを使用したダイアログコントローラを作成することでしょう。
	/// またもしくは、PageChangeDialogの支配下に新たなページ数のSelector数値を選択するダイアログ
	/// を用意することです。
	/// </summary>
	public void InvokePageChangeDialog( int currentPage,  int minPage, int maxPage, PageChangeDialog.OnClose OnClose,
		Transform parent = null, float localPosZ = -430.0f )
	{
		PageChangeDialog pageChangeDialog = ( (GameObject)Instantiate( Resources.Load( "Prefabs/System/PageChangeDialog" ) ) ).GetComponent<PageChangeDialog>();
		// Parented to the given transform or, when none is given, to this manager.
		pageChangeDialog.transform.parent = parent == null ? transform : parent;
		// Placed at local z localPosZ (default -430) with unit scale.
		pageChangeDialog.transform.localPosition = new Vector3( 0.0f, 0.0f, localPosZ );
		pageChangeDialog.transform.localScale = Vector3.one;

		PageChangeDialog.InitData data = new PageChangeDialog.InitData();

		data.curPage = currentPage;
		// figureMax is the digit count of maxPage, e.g. 120 gives 3 and 9 gives 1.
		data.figureMax = maxPage.ToString().Length;
		data.pageMax = maxPage;
		data.pageMin = minPage;
		data.isAutoClose = true;
		// The OnClose callback is handed straight to the page dialog, which owns it from here on.
		pageChangeDialog.Initialize( data, OnClose );
	}

    /// <summary>
    /// ダイアログが閉じたタイミングで通知されるメソッド
    /// </summary>
    public void OnDialogClosed() {
        // Raised for every dialog that finishes closing through DialogBase.OnCloseComplete.
        if (OnCloseDialogEvent != null) OnCloseDialogEvent();
    }
	
	/// <summary>
	/// ウィンドウオープン時などに表示するする拡張ウィンドウを消します.
	///
	/// WARNING:ダイアログウィンドウは生成される場所が多いので、
	/// チェックをするようにしてください.
	/// ダイアログウィンドウ自体が上位のコントローラーなら問題なく作動するかもしれません.
	/// </summary>
	public void DestroyExtensionDialog()
	{
		if(m_ExtensionDialogs == null ||
			m_ExtensionDialogs.Count <= 0)
			return ;

		// Removing at i and stepping i back keeps the index on the next element. Entries that are
		// already null are skipped and stay in the list, while live ones are removed and
		// destroyed.
		for(int i = 0;i < m_ExtensionDialogs.Count;i ++)
		{
			if(m_ExtensionDialogs[i] != null)
			{
				GameObject removeObject = m_ExtensionDialogs[i];
				m_ExtensionDialogs.RemoveAt(i);
				i--;
				Destroy(removeObject);
			}
		}
	}

	public void AddExtensionDialog(GameObject extensionDialog)
	{
		// Duplicates are ignored, so each window is listed once.
		if(!m_ExtensionDialogs.Contains(extensionDialog))
		{
			m_ExtensionDialogs.Add(extensionDialog);
		}
	}

	public void RemoveExtensionDialog( GameObject extensionDialog )
	{
		// Removes the window from tracking without destroying it.
		if ( m_ExtensionDialogs.Contains( extensionDialog ) )
		{
			m_ExtensionDialogs.Remove( extensionDialog );
		}
	}

	public void OpenQuizEasyModeDisabledDialog(System.Action onClickYes)
	{
		// The popup comes straight from its own prefab, not through PrepareDialog. If loading
		// fails or there is no CheckBoxDialog, nothing opens and onClickYes is never called.
		GameObject popup = Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog/QuizEasyModeDisabledDialog")) as GameObject;
		if (popup != null)
		{
			CheckBoxDialog dialogCheckBox = popup.GetComponent<CheckBoxDialog>();
			if (dialogCheckBox != null)
			{
				dialogCheckBox.Open((int buttonResult, int isNeverAgain) =>
				{
					// When the second callback value is 2, the PlayersStatus flag is set no matter
					// which button closed the popup.
					if (isNeverAgain == 2)
					{
						//アプリ起動中は表示しない
						EL_Singleton<PlayersStatus>.I.IsEasyQuizModeDisabledDialogNeverAgain = true;
					}
					// onClickYes runs only for RESULT_YES (1); any other result only applies the
					// flag check above.
					if (buttonResult == DialogManager.RESULT_YES)
					{
						if (onClickYes != null)
						{
							onClickYes();
						}
					}
				}
				);
			}
		}
	}

	public static EX2D_Button CreateCancelButton( Vector3 position, GameObject callBackClass, string methodToInvoke, bool isLocalPosition = true )
	{
		// Returns null at each failure point: a missing prefab, a failed Instantiate, or a prefab
		// without EX2D_Button, in which case the instance is destroyed first.
		GameObject obj = Resources.Load<GameObject>( CANCEL_BUTTON_PREFAB_PATH );
		if ( obj == null )	return null;
		
		GameObject button	= (GameObject)GameObject.Instantiate( obj );
		if ( button == null )	return null;
		
		EX2D_Button exButton	= button.GetComponent<EX2D_Button>();
		if ( exButton == null )
		{
			Utils.SafeDestroy(ref button);
			return null; 
		}
		// Parented under the GUI root; position is taken as local unless isLocalPosition is false.
		exButton.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		if ( isLocalPosition ) exButton.transform.localPosition = position; 
		else	exButton.transform.position = position;
		// The button stores the target object and the method name as given.
		exButton.CallBackClass	= callBackClass;
		exButton.MethodToInvoke	= methodToInvoke;
		
		return exButton;
	}
}
