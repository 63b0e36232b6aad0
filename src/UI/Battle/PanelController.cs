/*
 * Presents the battle quiz panels: it moves a chosen panel to the centre, sends the others off
 * screen and brings them back on a rewind. In multiple-quiz mode it also links edge-adjacent
 * panels into stick groups, shown with looping effects. The QuizManager given to Initialize
 * supplies the panel objects and quiz data, and this class calls back into it at fixed points. A
 * multiple-quiz turn runs TurnStartProgress, then GenreEntryProgress to rebuild the groups,
 * GenreSelectProgress to play their effects, DecideGenreProgress on a tap and InitProgress
 * afterwards. These steps share the group list, two effect lists keyed by panel index and the
 * selected-index slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour so it can run the stick coroutines and receive iTween completion callbacks.
/// Those callbacks are named by strings and sent to this GameObject, so renaming handlers such as
/// RewindQuizPanelMove_BackToDefaultPos or OnCompleteRewindQuizPanelMove breaks them without any
/// compile error.
/// </summary>
public class PanelController : MonoBehaviour
{
	/////////////////////////////////////////////
	//
	// メンバ定数
	//

	// 属性時UIPエフェクト登場（属性により分岐、穴埋め：水、穴埋め：炎、穴埋め：風、パネル：自分側）
	private const string UIP_SPE_IN_FIRE = "In_Fire";
	/// <summary>
	/// The In, Loop and Act names are child object names inside the stick effect prefab, and
	/// CreateQuickStickPanelEffectParts clones the child whose name matches. The FWT variants are
	/// picked when the attribute has all of bits 1, 2 and 4 set. The others are picked after
	/// GetPanelDisplayPrimaryAttr reduces the attribute to a single bit.
	/// </summary>
	private const string UIP_SPE_IN_WATER = "In_Water";
	private const string UIP_SPE_IN_THUNDER = "In_Thunder";
	private const string UIP_SPE_IN_FWT = "In_FWT";

	// 属性時UIPエフェクトループ（属性により分岐、穴埋め：水、穴埋め：炎、穴埋め：風、パネル：自分側）
	private const string UIP_SPE_LOOP_FIRE = "Loop_Fire";
	/// <summary>
	/// Attribute loop parts created from these names stay in m_quickEffInfoLoopAttrList until
	/// DestroyPanelEffect removes them by stick group.
	/// </summary>
	private const string UIP_SPE_LOOP_WATER = "Loop_Water";
	private const string UIP_SPE_LOOP_THUNDER = "Loop_Thunder";
	private const string UIP_SPE_LOOP_FWT = "Loop_FWT";

	// 属性時UIPエフェクト稼働（属性により分岐、穴埋め：水、穴埋め：炎、穴埋め：風、4個共通）
	private const string UIP_SPE_ACT_FIRE = "Act_Fire";
	/// <summary>
	/// SetupPanelEffectAct looks for children named 1 to 4 in an Act part and shows only the one
	/// matching the panel's place in the flash order.
	/// </summary>
	private const string UIP_SPE_ACT_WATER = "Act_Water";
	private const string UIP_SPE_ACT_THUNDER = "Act_Thunder";
	private const string UIP_SPE_ACT_FWT = "Act_FWT";

	// 炎UIPエフェクトループ、グループ1
	private const string UIP_SPE_LOOP_FLAME1P = "Loop_Flame1P";
	// 炎UIPエフェクトループ、グループ2
	private const string UIP_SPE_LOOP_FLAME2P = "Loop_Flame2P";
	// 炎UIPエフェクト退場、グループ1
	private const string UIP_SPE_OUT_FLAME1P = "Out_Flame1P";
	// 炎UIPエフェクト退場、グループ2
	private const string UIP_SPE_OUT_FLAME2P = "Out_Flame2P";

	// 方向（上側リンク）
	private const string UIP_SPE_LINK_TOP = "Link_Top";
	// 方向（左側リンク）
	private const string UIP_SPE_LINK_LEFT = "Link_Left";
	// 方向（右側リンク）
	private const string UIP_SPE_LINK_RIGHT = "Link_Right";
	// 方向（下側リンク）
	private const string UIP_SPE_LINK_BOTTOM = "Link_Bottom";

	// 方向（NONE）
	private const int PANEL_DIRECTION_BIT_NONE = 0;
	// 方向（上から見てTに配置）
	private const int PANEL_DIRECTION_BIT_TOP = 1;
	// 方向（上から見てLに配置）
	private const int PANEL_DIRECTION_BIT_LEFT = 2;
	// 方向（上から見てRに配置）
	private const int PANEL_DIRECTION_BIT_RIGHT = 4;
	// 方向（上から見てBに配置）
	private const int PANEL_DIRECTION_BIT_BOTTOM = 8;

	// スティックパネル群を演出するためのインターバル
	private const float PANEL_STICK_ACT_INTERVAL = 0.6f;
	// スティック後の選択アクションを演出するためのインターバル
	private const float PANEL_SELECT_ACT_INTERVAL = 0.2f;
	// スティック時、ブーストが含まれているときの演出を遅延させるまでの時間
	private const float PANEL_STICK_PANELBOOST_DELAY = 0.5f;

	// 穴埋め用パネルの左上
	private const int PANEL_LEFT_TOP = 0;
	// 穴埋め用パネルの右上
	private const int PANEL_RIGHT_TOP = 1;
	// 穴埋め用パネルの左下
	private const int PANEL_LEFT_BOTTOM = 2;
	// 穴埋め用パネルの右下
	private const int PANEL_RIGHT_BOTTOM = 3;

	// テストシュミレート用の退場時xポスション
	private const float PANEL_EXIT_POS_X = 1000f;

	// 最大スティック数
	private readonly int STICK_MAX = 2;

	/////////////////////////////////////////////
	//
	// メンバ変数
	//

	// クイズマネージャー
	private QuizManager m_Manager = null;

	// マルチプルクイズ可否
	private bool m_IsMultipleQuiz = false;

	// マルチプルクイズ時のスティック情報
	private List<MultipleQuizStickInfo> m_quickStickInfoList = null;

	// スティック一発目のパネルグループ
	private int m_selectStickGroup = -1;

	// スティックパネルエフェクトオリジナル
	private GameObject m_quickPanelEffectOriginal = null;
	// 制限最大数
	private int m_quickLimit = 2;

	// パネルエフェクトの属性ループ情報
	private List<EffectInfo> m_quickEffInfoLoopAttrList = new List<EffectInfo>();
	// パネルエフェクトの炎ループ情報
	private List<EffectInfo> m_quickEffInfoLoopFlameList = new List<EffectInfo>();
	// 選択中のパネルインデックスリスト
	private int[] m_selectPanelIndexList = new int[4];

	// パネルスティックの可否リスト
	private List<List<int>> m_quickPanelStickIndex = new List<List<int>>();

	// キャラ取得シミュレート用サンプルパネル
	private GenrePanel m_genrePanelSample = null;
	/// <summary>
	/// Cached child sprites of the sample panel, found once in Initialize. SetupGenrePanelSample
	/// writes to these, so Initialize must have run in non-single-raid mode before the first
	/// next-question preview.
	/// </summary>
	private exSprite m_genrePanelSampleSphere = null;
	private exSprite m_genrePanelSampleCircle = null;
	private exSprite m_genrePanelSampleAddSphere = null;
	private exSprite m_genrePanelSampleAddCircle = null;
	private exSprite m_genrePanelSampleQuizType = null;
	/// <summary>
	/// Root of the sample's genre text. Its alpha is tweened to 1 and later to 0, so the text hands
	/// over to the special panel icons.
	/// </summary>
	private GameObject m_genrePanelSampleTextRoot = null;

	// 連続クイズ時数字
	private SingleRaidTotalQuizNumText m_totalQuizNumText = null;

	// 台詞オブジェクト
	private GameObject[] m_genrePanelObj = null;

	// 次問題のパネルアイコン関連オブジェクトリスト
	private List<GameObject> m_panelEffectObjList = new List<GameObject>();

	// 台詞スティック演出終了、台詞スティック失敗したとき遷移待ち。スティック演出終了状態かそうでない場合の２つの状態のみ
	private bool m_IsGenreSelectProgressEnd = true;

	// スティックアクション開始済み判定
	private bool m_actQuizStickTrigger = false;

	// 台詞巻き戻し後のパネル戻し終了コールバック
	private Action m_onCompleteRewindQuizPanelMove = null;

	// 選択中のパネルインデックスリストを返す
	public int[] GetSelectPanelIndexList()
	{
		// Returns the array itself, so the caller sees later writes, and any write by the caller
		// changes what InitProgress and SetupNextQuestionInfo read. A slot value of -1 means
		// empty.
		return this.m_selectPanelIndexList;
	}

	/// <summary>
	/// マルチプルクイズ時のスティック情報
	/// </summary>
	public class MultipleQuizStickInfo
	{
		/// <summary>
		/// 新規接続か
		/// </summary>
		public bool isNew = false;
		/// <summary>
		/// 属性情報
		/// </summary>
		public int attr = 0;
		/// <summary>
		/// 接続リスト
		/// </summary>
		public List<int> panelIndexList = null;
	}

	/// <summary>
	/// パネルエフェクト情報
	/// </summary>
	private class EffectInfo
	{
		/// <summary>
		/// オブジェクト
		/// </summary>
		public GameObject obj;
		/// <summary>
		/// パネルインデックス
		/// </summary>
		public int panelIndex;

	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="manager">クイズマネージャー</param>
	public void Initialize(QuizManager manager)
	{
		// クイズマネージャーキャッシュ
		m_Manager = manager;
		// The manager's panel objects are treated as a 2x2 grid indexed by the PANEL_ constants: 0
		// left-top, 1 right-top, 2 left-bottom, 3 right-bottom. Most methods index this array
		// directly, so Initialize must run first.
		m_genrePanelObj = m_Manager.GetPanelObject();

		// シングルレイドはここで 何もしない
		if (EL_Singleton<GameManager>.I.IsSingleRaid())
		{
			// Single raid stops here, so the effect template, sample panel and quiz number text
			// stay null, and CreateQuickStickPanelEffectParts returns null for every name. The
			// adjacency table also stays an empty list, so GetStickPanelDirectionBit returns 0 and
			// EnableStick rejects every pair.
			return;
		}

		// マルチプルクイズスティックのエフェクトオリジナルをロード
		m_quickPanelEffectOriginal = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/UIP_StickPanelEffect"));
		// The loaded effect prefab is kept hidden and serves only as a template; every stick
		// effect part is a clone of one of its named children.
		m_quickPanelEffectOriginal.SetActive(false);

		// マルチプルクイズスティックの可否リスト生成
		m_quickPanelStickIndex = new List<List<int>>()
		{
			new List<int>{ PANEL_RIGHT_TOP, PANEL_LEFT_BOTTOM },
			new List<int>{ PANEL_LEFT_TOP, PANEL_RIGHT_BOTTOM },
			new List<int>{ PANEL_LEFT_TOP, PANEL_RIGHT_BOTTOM },
			new List<int>{ PANEL_RIGHT_TOP, PANEL_LEFT_BOTTOM },
		};

		// The sample panel is created only once. If Initialize runs again, the existing sample is
		// re-parented and reset by the lines below instead of being duplicated.
		if (m_genrePanelSample == null)
		{
			// 次問題表示用のサンプルパネル
			m_genrePanelSample = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/SingleRaid/GenrePanelSample"))).GetComponent<GenrePanel>();
		}

		// Position and scale are local to the manager's quiz number UI object, so the sample moves
		// with that object.
		m_genrePanelSample.transform.parent = m_Manager.GetTargetQuizUINumber().transform;
		m_genrePanelSample.transform.localPosition = new Vector3(245f, -25f, 0f);
		m_genrePanelSample.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
		// Hidden until SetupNextQuestionInfo has a quiz to preview.
		m_genrePanelSample.gameObject.SetActive(false);

		// サンプルパネルは台詞から属性パネルに戻るアニメーションを行うため
		// 有効無効切り替えのみを行って各ファイル名をロードし続けないようにします
		m_genrePanelSampleSphere = m_genrePanelSample.gameObject.FindChildWithAll("GenreSphere", true).GetComponent<exSprite>();
		// GetComponent is called on each lookup result directly, so the sample prefab must contain
		// every one of these named children.
		m_genrePanelSampleCircle = m_genrePanelSample.gameObject.FindChildWithAll("GenreCircle", true).GetComponent<exSprite>();
		m_genrePanelSampleAddSphere = m_genrePanelSample.gameObject.FindChildWithAll("GenreSphere_Add", true).GetComponent<exSprite>();
		m_genrePanelSampleAddCircle = m_genrePanelSample.gameObject.FindChildWithAll("GenreCircle_Add", true).GetComponent<exSprite>();
		m_genrePanelSampleQuizType = m_genrePanelSample.gameObject.FindChildWithAll("QuizType", true).GetComponent<exSprite>();
		m_genrePanelSampleTextRoot = m_genrePanelSample.gameObject.FindChildWithAll(GenrePanel.GENRE_TEXT_ROOT, true);

		// 連続クイズ時数字
		m_totalQuizNumText = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/SingleRaid/SingleRaidTotalQuizNum"))).GetComponent<SingleRaidTotalQuizNumText>();
		// Parented under the same UI object as the sample. It is left active here and hidden later
		// by ClearNextQuestionInfo or DisableMultipleUIParts.
		m_totalQuizNumText.transform.parent = m_Manager.GetTargetQuizUINumber().transform;
		m_totalQuizNumText.transform.localPosition = new Vector3(0f, -69f, 0f);
		m_totalQuizNumText.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
	}

	/// <summary>
	/// マルチプルクイズ初期化
	/// </summary>
	/// <param name="quizLimit">スティック制限最大数</param>
	public void InitializeMultipleQuiz(int quizLimit)
	{
		// This flag enables every multiple-quiz branch in this class. It stays set until
		// FinishMultipleQuiz or DestoryMultipleParts clears it.
		m_IsMultipleQuiz = true;
		// Caps how many panels one group may hold: EnableStick and EntryStickInfoList refuse a
		// group whose list already has this many. For example, with 2 a group holding panels 0 and
		// 1 accepts no third panel.
		m_quickLimit = quizLimit;

		if (m_quickStickInfoList == null)
		{
			m_quickStickInfoList = new List<MultipleQuizStickInfo>();
		}
		// The list object is reused and emptied rather than replaced. The loop below then adds
		// STICK_MAX fresh groups with attr -1, which EntryStickInfoList reads as a free group.
		m_quickStickInfoList.Clear();

		// 空のスティックグループを生成
		for (int i = 0; i < STICK_MAX; i++)
		{
			// ClearStickInfoList later returns a group to this same free state (attr -1, empty
			// list), but it leaves isNew untouched.
			MultipleQuizStickInfo info = new MultipleQuizStickInfo();
			info.isNew = true;
			info.attr = -1;
			info.panelIndexList = new List<int>();
			m_quickStickInfoList.Add(info);
		}

		// 「穴埋め確認」の為の台詞インデックスリスト初期化
		InitSelectPanelIndexList();
	}

	/// <summary>
	/// ターン開始汎用処理
	/// </summary>
	public void TurnStartProgress()
	{
		// Outside multiple mode only the manager's pre-entry setup runs, since there is no stick
		// state to clean up.
		if (!m_IsMultipleQuiz)
		{
			m_Manager.SetupPreGenreEntry(false);
			return;
		}

		// 前方スティックパネルがあれば前方のスティックパネルを消滅演出する
		if (m_selectStickGroup != -1)
		{
			// The group the tapped panel belonged to last turn is removed without the exit
			// animation. DestroyPanelEffect must run before ClearStickInfoList, because it finds
			// effects through GetStickGroup, which needs the group's panel list still filled.
			DestroyPanelEffect(m_selectStickGroup, false);
			// m_selectStickGroup itself stays set here. GetMultipleQuizStickInfoList keeps
			// skipping that group until DecideGenreProgress, FinishMultipleQuiz or
			// DestoryMultipleParts changes the value.
			ClearStickInfoList(m_selectStickGroup);
		}

		// それ以外はブーストパネルのアクション情報を初期化
		m_Manager.SetupPreGenreEntry(false);

		// ターン開始に関するパネルエフェクトの方向を更新する
		UpdatePanelEffectDirection();
	}

	/// <summary>
	/// 台詞巻き戻し時のターン開始汎用処理
	/// </summary>
	public void RewindQuizTurnStartProgress()
	{
		if (!m_IsMultipleQuiz)
		{
			// The rewind path mirrors TurnStartProgress, but it asks the manager for the rewind
			// setup and passes the mode flag.
			m_Manager.SetupRewindQuizGenreEntry(m_IsMultipleQuiz);
			return;
		}

		// 前方スティックパネルがあれば前方のスティックパネルを消滅演出する
		if (m_selectStickGroup != -1)
		{
			// The same order rule applies as in the normal turn start: effects are found by group
			// before the group's panel list is cleared.
			DestroyPanelEffect(m_selectStickGroup, false);
			ClearStickInfoList(m_selectStickGroup);
		}

		// それ以外はブーストパネルのアクション情報を初期化
		m_Manager.SetupRewindQuizGenreEntry(m_IsMultipleQuiz);

		// ターン開始に関するパネルエフェクトの方向を更新する
		UpdatePanelEffectDirection();
	}

	/// <summary>
	/// パネル投入開始の汎用処理
	/// </summary>
	public void GenreEntryProgress()
	{
		if (!m_IsMultipleQuiz)
		{
			return;
		}

		// 行動開始スティックアクションは初期化
		m_actQuizStickTrigger = false;

		// スティックパネルの可否リストの更新
		bool isAllNew = false;
		// With isAllNew false, each panel's new flag comes from the manager's quizInfoList entry.
		// So only panels the manager marks as new flag their group for replay in
		// ActMultipleQuizStick. Panels already in a group are skipped by EntryStickInfoList.
		UpdateStickInfoList(isAllNew);
	}

	/// <summary>
	/// 台詞スティック演出の汎用処理
	/// </summary>
	public void GenreSelectProgress()
	{
		if (!m_IsMultipleQuiz)
		{
			// Single mode has no stick effect, so the selection step is reported finished
			// immediately.
			m_IsGenreSelectProgressEnd = true;
		}
		else
		{
			// 台詞ボタンが全て有効になるまでは処理しない
			foreach (GameObject panelObj in m_genrePanelObj)
			{
				// Returns without starting anything while any panel button is disabled. Nothing
				// here retries, so the effect starts on the first call that finds every button
				// enabled.
				if (!panelObj.GetComponent<EX2D_Button>().ButtonEnable)
				{
					return;
				}
			}

			// すでにスティックパネルアクション済みなら処理しない
			if (m_actQuizStickTrigger)
			{
				// StartCoroutine runs ActMultipleQuizStick up to its first yield at once, and the
				// coroutine sets the trigger before that point. A repeat call therefore returns
				// here. GenreEntryProgress, StartMultipleQuiz and
				// SetupStickPanelFromChangeQuizAttr reset the trigger.
				return;
			}

			// 台詞選択アクション後にスティック演出をスタート
			StartCoroutine(ActMultipleQuizStick());
		}
	}
	
	/// <summary>
	/// マルチプルクイズ時のスティック情報を再構築
	/// </summary>
	public void RefreshMultipleQuizStickInfo()
	{
		if (!m_IsMultipleQuiz)
		{
			return;
		}

		if (this.m_quickStickInfoList != null)
		{
			// New情報を無効化
			for (int i = 0; i < this.m_quickStickInfoList.Count; i++)
			{
				// Clearing isNew on every group means the next ActMultipleQuizStick replays only
				// the groups that EntryStickInfoList or FromResume mark as new again.
				var info = this.m_quickStickInfoList[i];
				// 次問題に行くからNewは無効化
				info.isNew = false;
			}
		}

		// 「穴埋め確認」の為の台詞インデックスリスト初期化
		InitSelectPanelIndexList();
	}

	/***
	 * 台詞のパネル決定処理
	 */
	public void DecideGenreProgress(int index)
	{
		// Single mode moves the panel to the centre with OnGenreMoved as the tween's completion
		// message, sends the others away and plays the sweep on it. Multiple mode stores the
		// tapped index in slot 0 and remembers its group (or -1) for the next turn start and for
		// resume. It then runs the selection coroutine.
		if (!m_IsMultipleQuiz)
		{
			// 台詞のMOVE完了
			SelectedPanelMove(index, "OnGenreMoved");
			// 非アクティブなパネルの処理（選択した後にパネルが消えていく）
			ExitNotActivePanel(index);
			// スフィア表示
			PlaySphereFlash(index);
		}
		else
		{
			// タップした台詞のインデックスを格納
			m_selectPanelIndexList[0] = index;

			// 選択した台詞のインデックスからスティックのリストインデックス（グループ）を取得して保持しておく
			m_selectStickGroup = GetStickGroup(index);

			// 属性スティックのアクションを開始
			StartCoroutine(ActQuickPanelSelect(index));
		}
	}

	/***
	 * 属性スティックを開始
	 */
	private IEnumerator ActQuickPanelSelect(int basePanelIndex)
	{
		// サウンドマネージャ取得
		SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();

		// 台詞移動
		bool selectSingle = (GetMultipleQuizStickInfo(basePanelIndex) == null);
		// selectSingle is true when the tapped panel is in no stick group. Only then does the
		// panel move with the OnGenreMoved callback. A grouped panel stays in place, and the flow
		// continues through OnGenreMoved2 at the end of this coroutine instead.
		if (selectSingle)
		{
			SelectedPanelMove(basePanelIndex, "OnGenreMoved");
		}

		// 非アクティブ台詞は退避
		ExitNotActivePanel(basePanelIndex);

		// スティック情報にある台詞選択優先リストを取得する
		List<int> selectPriorityPanelIndexList = m_Manager.GetMultipleQuizSelectPriorityIndexList(basePanelIndex, false);
		// The manager decides the order in which panels flash. basePanelObj takes the first entry
		// and stays null if the list is empty, which skips the line effect below.
		GameObject basePanelObj = null;
		// Pitch rises with each step: 1.0 for the first panel, 1.06 for the second, then 1.12
		// times the previous value. So the third panel plays at about 1.187 and the fourth at
		// about 1.330.
		float pitch = 1.0f; // 基準の高さ
		for (int iCnt = 0; iCnt < selectPriorityPanelIndexList.Count; ++iCnt )
		{
			// 選択優先順位で台詞アクションする
			int index = selectPriorityPanelIndexList[iCnt];

			// キャラ選択アクションを演出する
			PlaySphereFlash(index);

			// 選択アクションでSEを鳴らす
			// 音程取得
			if(iCnt==1){
				pitch *= 1.06f;
			}else if(iCnt > 1){
				pitch *= 1.12f;
			}

			// 属性選択画面が遷移する
			soundMgr.PlaySE(SoundManager.SE.Evolution, 7);

			// 属性選択SEを鳴らす
			soundMgr.PlayPitch(SoundManager.SE.CardDetailSSBig, pitch);

			// 台詞パネルから属性選択アクションパーツが登場
			GenrePanel genrePanel = this.m_genrePanelObj[index].GetComponent<GenrePanel>();
			// The Act part is chosen by the current quiz's attribute, not by the panel's own.
			// SetupPanelEffectAct is given iCnt, so each panel shows its own place in the order.
			if (genrePanel != null)
			{
				// 台詞パネル特効演出が再生中なら終了させる
				genrePanel.RequestStopSpecialPanelEffect();

				// 台詞パネルに属性選択アクション登場用のアニメーションパーツを生成
				string fileName = GetQuickPanelEffectActName(m_Manager.currentQuiz.attr);
				SetupPanelEffectAct(CreateQuickStickPanelEffectParts(fileName, genrePanel.transform), iCnt);
			}

			// 一発目の台詞オブジェクトは退避しておく
			if (iCnt == 0)
			{
				basePanelObj = this.m_genrePanelObj[index];
			}

			// Flashes are 0.2 s apart, so with three panels the loop takes 0.6 s before the
			// grouped branch below starts.
			yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		}

		// マルチプルクイズ（複数選択）の場合に属性を動かす
		if (!selectSingle)
		{
			// マルチプルスティック演出後は、属性側に点線エフェクトを出す
			if (basePanelObj != null)
			{
				DeckManager dm = EL_Singleton<DeckManager>.GetInstance();
				// The line is drawn for the current quiz attribute and starts 60 units left of the
				// first flashed panel's world position.
				dm.SetGenreLine(m_Manager.GetCurrentQuizAttr(), basePanelObj.transform.position + new Vector3(-60f, 0f, 0f));
			}

			// 台詞選択クエストを発行
			QuestManager questMan = EL_Singleton<QuestManager>.GetInstance();
			if (questMan != null)
			{
				// The quest event is sent only for grouped selections; a single selection never
				// reaches this branch.
				questMan.NotifyObserver(new EventData(EventData.Pattern.SelectGenrePanelMoved, m_Manager.GetMultipleQuizCurrentQuizData()));
			}

			//属性が移動状態のときに属性がブーストする
			yield return new WaitForSeconds(0.5f);
			// Called after a fixed 0.5 s wait rather than from a tween callback, because grouped
			// panels were never moved, so no OnGenreMoved message arrives for them.
			m_Manager.OnGenreMoved2();
		}
	}

	// 通常モード時に正解のアニメーション&パネルの位置を戻す作業
	public void InitProgress()
	{
		// NextQuestion is requested first in both modes. The remaining steps only shrink the used
		// panels and prepare the next-question preview.
		m_Manager.NextQuestion(1.5f);

		if (!m_IsMultipleQuiz)
		{
			// 通常クイズは位置を戻さず、問題再生成時に再初期化する
			return;
		}
		else
		{
			// マルチプルクイズ（複数選択）の場合に台詞パネル位置を戻す
			// ResultScaleで指定位置を呼ぶが一瞬だけ0になってから戻ってくる
			// こうすることで、問題文再生成時の戻り位置をリザルトスケール無しの
			// 状態で決定するので一瞬だけ0になるのを防ぐ
			for (int i = 0; i < this.m_selectPanelIndexList.Length; i++)
			{
				// Only x and y scale are zeroed and z is kept. Slots holding -1, or any index
				// outside the panel array, are skipped, so unused slots do nothing.
				int index = this.m_selectPanelIndexList[i];

				if (index >= 0 && index < m_genrePanelObj.Length)
				{
					GameObject genrePanelObj = this.m_genrePanelObj[index];
					Vector3 genreScale = genrePanelObj.transform.localScale;
					genrePanelObj.transform.localScale = new Vector3(0f, 0f, genreScale.z);
				}
			}
		}
		// The preview is shown only when the manager holds more than one quiz; otherwise any
		// earlier preview is cleared. The wait time returned by SetupNextQuestionInfo is not used
		// here.
		if (m_Manager.GetMultipleQuizAllQuizData().Count > 1)
		{
			//複数問題の場合には次の問題の属性を表示する

			//連続クイズ時数字
			SetupNextQuestionInfo();
			m_Manager.SetMultipleQuizTime();
		}
		else
		{
			ClearNextQuestionInfo();
		}
	}

	/// <summary>
	/// 台詞スティック演出終了の可否情報を返します
	/// </summary>
	/// <returns>true:終了 false:未終了</returns>
	public bool IsGenreSelectProgressEnd()
	{
		// Set to true by single-mode GenreSelectProgress and by OnSticked at the end of the stick
		// coroutine.
		return m_IsGenreSelectProgressEnd;
	}

	/// <summary>
	/// 「穴埋め確認」の為の台詞インデックスリスト初期化
	/// </summary>
	private void InitSelectPanelIndexList()
	{
		if (m_selectPanelIndexList == null)
		{
			return;
		}

		for (int i = 0; i < m_selectPanelIndexList.Length; i++)
		{
			// Every slot becomes -1, the value that InitProgress and SetupNextQuestionInfo skip as
			// empty.
			m_selectPanelIndexList[i] = -1;
		}
	}

	/// <summary>
	/// 画面下部選択中アイコンを表示するためのIndex格納
	/// </summary>
	public void SetSelectPanelIndexListData(int ListIdx, int idx)
	{
		// An index at or past the array length is ignored. Slot 0 is also written by
		// DecideGenreProgress, so writing slot 0 here replaces the tapped index.
		if (m_selectPanelIndexList == null || m_selectPanelIndexList.Length <= ListIdx)
		{
			return;
		}
			
		m_selectPanelIndexList[ListIdx] = idx;
	}


	/// <summary>
	/// スティックパネルエフェクトの削除
	/// </summary>
	/// <param name="targetGroupNo">削除対象パネルグループ</param>
	/// <param name="isPlayOut">削除時に退場アニメーションを演出するかの可否</param>
	private void DestroyPanelEffect(int targetGroupNo, bool isPlayOut)
	{
		//==============================================================
		// 属性ループエフェクトの削除
		if (m_quickEffInfoLoopAttrList != null)
		{
			// Iterates backward so removing the current entry does not shift entries still to be
			// visited. Each effect is judged by the group its panel is in now, via GetStickGroup.
			// Effects on panels that are in no group report -1 and stay in place for any
			// non-negative group number.
			for (int loopCnt = m_quickEffInfoLoopAttrList.Count - 1; loopCnt >= 0; --loopCnt)
			{
				EffectInfo eff_info = m_quickEffInfoLoopAttrList[loopCnt];

				// 使用中のスティックパネルかどうか
				int stickGroup = GetStickGroup(eff_info.panelIndex);
				if (targetGroupNo == stickGroup)
				{
					// エフェクトリソースを削除
					Destroy(eff_info.obj);
					// The stored reference is cleared before the entry leaves the list; Unity
					// carries out Destroy at the end of the frame.
					eff_info.obj = null;

					// 削除したエフェクトをリストから取り除く
					m_quickEffInfoLoopAttrList.Remove(eff_info);
				}
			}
		}

		//==============================================================
		// 炎ループエフェクトの削除
		if (m_quickEffInfoLoopFlameList != null)
		{
			// Same backward removal for the flame loops; only these can trigger the exit
			// animation.
			for (int loopCnt = m_quickEffInfoLoopFlameList.Count - 1; loopCnt >= 0; --loopCnt)
			{
				EffectInfo eff_info = m_quickEffInfoLoopFlameList[loopCnt];

				// 使用中のスティックパネルかどうか
				int stickGroup = GetStickGroup(eff_info.panelIndex);
				if (targetGroupNo == stickGroup)
				{
					// エフェクトリソースを削除
					Destroy(eff_info.obj);
					eff_info.obj = null;

					// 削除したエフェクトをリストから取り除く
					m_quickEffInfoLoopFlameList.Remove(eff_info);

					// 可否情報から炎パーツを退場アニメーションさせる場合
					if (isPlayOut == true)
					{
						// 発火アニメーションパーツを生成
						string fileName = GetQuickPanelEffectOutName(stickGroup);
						// The exit part is named by group: 0 gives Out_Flame1P, 1 gives
						// Out_Flame2P, and any other group gives an empty name, which skips
						// creation. The sound plays once per removed flame effect, so a two-panel
						// group plays it twice.
						GameObject panelObj = GetPanelObject(eff_info.panelIndex);
						if ((panelObj != null) && (!string.IsNullOrEmpty(fileName)))
						{
							CreateQuickStickPanelEffectParts(fileName, panelObj.transform);
						}

						// 発火の音を再生する
						SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
						soundMgr.PlaySE(SoundManager.SE.ActionSkill);
					}
				}
			}
		}
	}

	/// <summary>
	/// スティックの情報リストから情報を削除
	/// </summary>
	private void ClearStickInfoList(int groupIndex)
	{
		// Resetting attr to -1 and emptying the list puts the group back into the free state that
		// step 2 of EntryStickInfoList fills. isNew keeps its value.
		if (m_quickStickInfoList == null)
		{
			return;
		}

		// 指定範囲外の処理は無効
		if (groupIndex < 0 || groupIndex >= m_quickStickInfoList.Count)
		{
			return;
		}

		// 編集後情報を削除
		m_quickStickInfoList[groupIndex].attr = -1;
		if (m_quickStickInfoList[groupIndex].panelIndexList != null)
		{
			m_quickStickInfoList[groupIndex].panelIndexList.Clear();
		}
	}

	/// <summary>
	/// クイズの全台詞からパネルインデックスに対応するスティックのリストインデックスを取得する。
	/// ※エフェクトの加算時とは別の意味で使って稼働することに注意する
	/// </summary>
	/// <param name="panelIndex">詳細を取得しようとしている台詞のインデックス</param>
	private int GetStickGroup(int panelIndex)
	{
		// Returns the position of the first group whose list contains the panel, or -1 if none
		// does. Panel numbers and group numbers are separate ranges; for example, panel 3 in the
		// second group returns 1.
		if (m_quickStickInfoList == null)
		{
			return -1;
		}

		for (int i = 0; i < m_quickStickInfoList.Count; i++)
		{
			MultipleQuizStickInfo info = m_quickStickInfoList[i];

			// すでにあるパネルインデックスに登録されているかどうか
			if (info.panelIndexList != null)
			{
				for (int index = 0; index < info.panelIndexList.Count; index++)
				{
					if (info.panelIndexList[index] == panelIndex)
					{
						return i;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// パネルエフェクトの退場アニメーション名をグループから取得します
	/// </summary>
	/// <param name="group">スティックグループ</param>
	private string GetQuickPanelEffectOutName(int group)
	{
		string fileName = string.Empty;

		switch (group)
		{
			case PANEL_LEFT_TOP:
				{
					fileName = UIP_SPE_OUT_FLAME1P;
					break;
				}
			case PANEL_RIGHT_TOP:
				{
					fileName = UIP_SPE_OUT_FLAME2P;
					break;
				}
		}

		// Only groups 0 and 1 have exit names, which matches STICK_MAX of 2. Any other value
		// returns an empty string, which DestroyPanelEffect skips.
		return fileName;
	}

	/// <summary>
	/// 貼り付け（登場・アクションアニメーション演出）用のクイズパネルを取得します。
	/// ※未選択台詞は範囲外
	/// </summary>
	/// <param name="panelIndex">取得する台詞のインデックス。</param>
	private GameObject GetPanelObject(int panelIndex)
	{
		// Returns null when the panel array is missing or the index is at or above its length.
		if (m_genrePanelObj != null && (panelIndex < m_genrePanelObj.Length))
		{
			return m_genrePanelObj[panelIndex];
		}

		return null;
	}

	/// <summary>
	/// 貼り付け（登場・アクションアニメーション演出）用のクイズパネルの部品を生成して取得します。
	/// </summary>
	/// <param name="name">生成する部品の名前。</param>
	/// <param name="parent">生成する親オブジェクト。</param>
	public GameObject CreateQuickStickPanelEffectParts(string name, Transform parent)
	{
		// Returns null when the template was never loaded (single raid) or has been released by
		// DestoryMultipleParts. It also returns null when no child has the requested name, so
		// every caller has to accept null.
		if (m_quickPanelEffectOriginal == null)
		{
			return null;
		}

		GameObject rtnObj = null;
		// The named child of the hidden template is cloned, so several panels can each hold their
		// own copy of the same part.
		GameObject temp = m_quickPanelEffectOriginal.FindChildWithAll(name, true);
		if (temp != null)
		{
			rtnObj = GameObject.Instantiate(temp) as GameObject;
			rtnObj.AddComponent<AEVListenerBase>();
			// Each clone gets its own listener and audio components before it is activated.
			rtnObj.AddComponent<VoteResultEffAudioCtrl>();
			rtnObj.transform.parent = parent;
			rtnObj.transform.localPosition = Vector3.zero;
			// Reset to the parent's origin at unit scale so the part lines up with the panel it is
			// attached to.
			rtnObj.transform.localScale = Vector3.one;

			EventNotify notify = rtnObj.GetComponent<EventNotify>();
			if (notify != null)
			{
				// The clone registers itself with its EventNotify, when it has one, before
				// SetActive(true) switches it on.
				notify.AttachNotifyObject(rtnObj, false);
			}

			rtnObj.SetActive(true);
		}
		return rtnObj;
	}


	/// <summary>
	/// ターン開始に関するパネルエフェクトの方向を更新する
	/// </summary>
	private void UpdatePanelEffectDirection()
	{
		if (m_quickEffInfoLoopFlameList == null)
		{
			return;
		}

		// Recomputes link bits for every flame loop from the current groups.
		// SetupPanelEffectDirection only hides link parts, so a part hidden earlier is not shown
		// again here.
		for (int i = 0; i < m_quickEffInfoLoopFlameList.Count; i++)
		{
			EffectInfo info = m_quickEffInfoLoopFlameList[i];
			if (info != null)
			{
				int directionBit = this.GetStickPanelDirection(info.panelIndex);
				SetupPanelEffectDirection(info.obj, directionBit);
			}
		}
	}

	/// <summary>
	/// 既存スティックパネルに対するリンクしているパネル方向ビットを取得
	/// </summary>
	/// <param name="panelIndex">既存スティックパネルインデックス</param>
	private int GetStickPanelDirection(int panelIndex)
	{
		// 戻り値のビットが 0 の場合は後処理で方向パーツが全て非表示になる
		int directionBit = PANEL_DIRECTION_BIT_NONE;

		// 中央ブースト台詞エフェクト制御のためのスティック情報を取得する
		MultipleQuizStickInfo info = GetMultipleQuizStickInfo(panelIndex);
		// A panel in no group gets 0, which hides all four link parts.
		if (info == null)
		{
			return directionBit;
		}

		// スティック中の相手方のリストを取得する
		List<int> sendPanelIndexList = new List<int>();
		for (int i = 0; i < info.panelIndexList.Count; i++)
		{
			if (panelIndex != info.panelIndexList[i])
			{
				sendPanelIndexList.Add(info.panelIndexList[i]);
			}
		}

		// 相手方の台詞の向きによって方向ビットを決定する
		for (int i = 0; i < sendPanelIndexList.Count; i++)
		{
			// The bits of every other group member are OR-ed together. For example, panel 0
			// grouped with 1 and 2 (limit 3 or more) gets RIGHT 4 | BOTTOM 8 = 12; grouped only
			// with 1, it gets 4.
			directionBit |= this.GetPanelDirectionBit(panelIndex, sendPanelIndexList[i]);
		}

		return directionBit;
	}

	/// <summary>
	/// クイズに指定した台詞のスティック情報を取得
	/// </summary>
	/// <param name="panelIndex">対象となる台詞インデックス</param>
	public MultipleQuizStickInfo GetMultipleQuizStickInfo(int panelIndex)
	{
		if (m_quickStickInfoList == null)
		{
			return null;
		}

		// Returns the first group object that lists the panel, or null. This is the stored object
		// itself, so changes made by a caller affect the group here.
		for (int i = 0; i < m_quickStickInfoList.Count; i++)
		{
			MultipleQuizStickInfo info = m_quickStickInfoList[i];

			// すでにあるパネルインデックスに登録されているかどうか
			if (info.panelIndexList != null)
			{
				for (int index = 0; index < info.panelIndexList.Count; index++)
				{
					if (info.panelIndexList[index] == panelIndex)
					{
						return info;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 対象の台詞が中央ブースト台詞から見た方向（上下左右）を判定
	/// </summary>
	/// <param name="basePanelIndex">中央ブースト台詞インデックス</param>
	/// <param name="targetPanelIndex">対象の台詞インデックス</param>
	private int GetPanelDirectionBit(int basePanelIndex, int targetPanelIndex)
	{
		int directionBit = PANEL_DIRECTION_BIT_NONE;

		// Maps a pair on the 2x2 grid to one direction bit, as seen from the base panel. Diagonals
		// and unlisted pairs give 0. For example, base 2 with target 0 gives TOP 1, and base 3
		// with target 2 gives LEFT 2.
		switch (basePanelIndex)
		{
			case PANEL_LEFT_TOP:
					switch (targetPanelIndex)
					{
						case PANEL_RIGHT_TOP: // target が上から見てR方向に配置
							directionBit |= PANEL_DIRECTION_BIT_RIGHT;
							break;
						case PANEL_LEFT_BOTTOM: // target が上から見てB方向に配置
							directionBit |= PANEL_DIRECTION_BIT_BOTTOM;
							break;
					}
	                break;
			case PANEL_RIGHT_TOP:
					switch (targetPanelIndex)
					{
						case PANEL_LEFT_TOP: // target が上から見てL方向に配置
							directionBit |= PANEL_DIRECTION_BIT_LEFT;
							break;
						case PANEL_RIGHT_BOTTOM: // target が上から見てB方向に配置
							directionBit |= PANEL_DIRECTION_BIT_BOTTOM;
							break;
					}
	                break;
			case PANEL_LEFT_BOTTOM:
					switch (targetPanelIndex)
					{
						case PANEL_LEFT_TOP: // target が上から見てT方向に配置
							directionBit |= PANEL_DIRECTION_BIT_TOP;
							break;
						case PANEL_RIGHT_BOTTOM: // target が上から見てR方向に配置
							directionBit |= PANEL_DIRECTION_BIT_RIGHT;
							break;
					}
	                break;
			case PANEL_RIGHT_BOTTOM:
					switch (targetPanelIndex)
					{
						case PANEL_RIGHT_TOP: // target が上から見てT方向に配置
							directionBit |= PANEL_DIRECTION_BIT_TOP;
							break;
						case PANEL_LEFT_BOTTOM: // target が上から見てL方向に配置
							directionBit |= PANEL_DIRECTION_BIT_LEFT;
							break;
					}
	                break;
		}
		return directionBit;
	}

	/// <summary>
	/// スティック炎エフェクトの方向を制御する
	/// </summary>
	/// <param name="directionBit">リンクしているパネルの向きビット</param>
	private void SetupPanelEffectDirection(GameObject obj, int directionBit)
	{
		// A set bit leaves its link part as it is, and a clear bit hides it; nothing is ever
		// re-enabled. With bits 4 only, the top, left and bottom links are hidden and the right
		// link keeps whatever state it already had.
		if (obj == null)
		{
			return;
		}

		// 方向（上側リンク）
		if ((directionBit & PANEL_DIRECTION_BIT_TOP) == 0)
		{
			GameObject temp = obj.FindChildWithAll(UIP_SPE_LINK_TOP, true);
			if (temp != null)
			{
				temp.SetActive(false);
			}
		}

		// 方向（左側リンク）
		if ((directionBit & PANEL_DIRECTION_BIT_LEFT) == 0)
		{
			GameObject temp = obj.FindChildWithAll(UIP_SPE_LINK_LEFT, true);
			if (temp != null)
			{
				temp.SetActive(false);
			}
		}

		// 方向（右側リンク）
		if ((directionBit & PANEL_DIRECTION_BIT_RIGHT) == 0)
		{
			GameObject temp = obj.FindChildWithAll(UIP_SPE_LINK_RIGHT, true);
			if (temp != null)
			{
				temp.SetActive(false);
			}
		}
		
		// 方向（下側リンク）
		if ((directionBit & PANEL_DIRECTION_BIT_BOTTOM) == 0)
		{
			GameObject temp = obj.FindChildWithAll(UIP_SPE_LINK_BOTTOM, true);
			if (temp != null)
			{
				temp.SetActive(false);
			}
		}
	}

	/// <summary>
	/// スティックパネルの可否情報リストを更新する
	/// </summary>
	/// <param name="isAllNew">全て新規接続として扱うかの可否</param>
	private void UpdateStickInfoList(bool isAllNew)
	{
		// 各台詞（クイズの状態を持たせる対象）の為のイベントが設定済みの念押し判定
		if (m_genrePanelObj == null)
		{
			// Both the panel array and the manager's quiz info list must exist, because
			// quizInfoList is indexed by the same panel index below.
			return;
		}

		// クイズ情報の念押し判定
		if (m_Manager.quizInfoList == null)
		{
			return;
		}

		// 台詞の総当り 4x4 チェック
		for (int baseIndex = 0; baseIndex < m_genrePanelObj.Length; baseIndex++)
		{
			// Every ordered pair is tried, so each adjacent pair is tested in both orders. The
			// outer loop runs in index order, so lower-numbered panels claim groups first.
			for (int targetIndex = 0; targetIndex < m_genrePanelObj.Length; targetIndex++)
			{
				// 自身との関係は無効
				if (baseIndex == targetIndex)
				{
					continue;
				}

				// 台詞同士がスティック可能な関係かどうか
				if (this.EnableStick(baseIndex, targetIndex))
				{
					// スティックパネルグループへエントリー
					EntryStickInfoList(baseIndex, m_Manager.GetQuizAttrByIdx(baseIndex), (isAllNew || m_Manager.quizInfoList[baseIndex].isNew));
					// Base and target are each entered with their own attribute; the new flag is
					// isAllNew or the manager's per-panel flag. Example with limit 2: panels 0 and
					// 1 both have attr 2. Panel 0 takes free group 0 and sets its attr to 2. Panel
					// 1 then joins group 0, because the attr matches and the group holds fewer
					// than 2 panels.
					EntryStickInfoList(targetIndex, m_Manager.GetQuizAttrByIdx(targetIndex), (isAllNew || m_Manager.quizInfoList[targetIndex].isNew));
				}
			}
		}
	}

	/// <summary>
	/// 台詞同士がスティック可能な関係かどうか
	/// </summary>
	/// <param name="basePanelIndex">判定する台詞</param>
	/// <param name="targetPanelIndex">判定する相手方台詞</param>
	private bool EnableStick(int basePanelIndex, int targetPanelIndex)
	{
		// 方向ビットがなしの場合はスティック不可能（穴が埋められない）
		if (this.GetStickPanelDirectionBit(basePanelIndex, targetPanelIndex) == PANEL_DIRECTION_BIT_NONE)
		{
			// Pairs that are not edge-adjacent in the table, such as diagonal 0 and 3, stop here.
			// After the manager's target check, a pair passes when both panels are ungrouped, when
			// they share one group object, or when exactly one is grouped and that group holds
			// fewer than m_quickLimit panels. Panels in two different groups never stick.
			return false;
		}

		// マルチプルクイズのターゲット台詞インデックスリスト以外は除外
		if (!m_Manager.IsMultipleQuizTarget(basePanelIndex, targetPanelIndex))
		{
			// 対象クイズではないので
			return false;
		}

		// 台詞に紐づくスティック情報取得
		MultipleQuizStickInfo info = GetMultipleQuizStickInfo(basePanelIndex);
		// 相手方台詞に紐づくスティック情報取得
		MultipleQuizStickInfo targetInfo = GetMultipleQuizStickInfo(targetPanelIndex);

		//--------------------------------------
		// 判定１
		//--------------------------------------
		// 台詞と相手方が共に未エントリーであれば
		if (info == null && targetInfo == null)
		{
			// スティック可能な関係であるので
			return true;
		}
		
		// 判定２
		//--------------------------------------
		// スティック情報が同じ場合は、リンク済み
		if (info == targetInfo)
		{
			// 既存スティック状態なので可能
			return true;
		}

		// 判定３
		//--------------------------------------
		// 台詞がリンク済みで相手方が未エントリーの場合
		if (info != null && targetInfo == null)
		{
			// リンク済み限度数に達しているかの是非
			return (info.panelIndexList.Count >= m_quickLimit ? false : true);
		}

		// 判定４
		//--------------------------------------
		// 台詞が未エントリーで相手方がリンク済みの場合も片方だけ判定する
		if (targetInfo != null && info == null)
		{
			// リンク済み限度数に達しているかの是非
			return (targetInfo.panelIndexList.Count >= m_quickLimit ? false : true);
		}

		//　判定５
		//--------------------------------------
		// 互いに別グループへリンク済みの場合は処理しない
		return false;
	}

	/// <summary>
	/// The adjacency table is built in Initialize: 0 pairs with 1 or 2, 1 with 0 or 3, 2 with 0 or
	/// 3, and 3 with 1 or 2. A listed pair returns GetPanelDirectionBit. Anything else returns 0,
	/// including when the table is empty, as in single raid, or the base index is at or past its
	/// end.
	/// </summary>
	private int GetStickPanelDirectionBit(int basePanelIndex, int targetPanelIndex)
	{
		int directionBit = PANEL_DIRECTION_BIT_NONE;

		if (m_quickPanelStickIndex != null
			&& basePanelIndex < m_quickPanelStickIndex.Count
			&& m_quickPanelStickIndex[basePanelIndex] != null)
		{
			// リンクする台詞が対象台詞のかスティックの関係性を持つことが出来る可否リストに登録されているか
			for (int stickCnt = 0; stickCnt < m_quickPanelStickIndex[basePanelIndex].Count; ++stickCnt)
			{
				// 対象台詞とリンクによる関係性を持っているならば
				if (targetPanelIndex == m_quickPanelStickIndex[basePanelIndex][stickCnt])
				{
					// リンクしている台詞の向きビットを制御して返す
					directionBit = GetPanelDirectionBit(basePanelIndex, targetPanelIndex);
					break;
				}
			}
		}

		return directionBit;
	}

	/// <summary>
	/// スティックの情報リストにエントリー
	/// </summary>
	/// <param name="panelIndex">対象パネルインデックス</param>
	/// <param name="attr">属性値</param>
	private void EntryStickInfoList(int panelIndex, int attr, bool isNew)
	{
		if (this.m_quickStickInfoList == null)
		{
			return;
		}

		// 重複チェック（スティックパネルであるなら処理しない）
		if (this.CheckOverlapStickInfoList(panelIndex))
		{
			return;
		}

		// 1: 既存属性グループに空きがあるか判定
		bool isRegist1 = false;
		// Step 1 joins the first non-full group with the same attribute. Step 2 below takes the
		// first free group (attr -1) and gives it this attribute. If both fail, the panel stays
		// ungrouped; for example, a panel with a third attribute while both groups already hold
		// other attributes.
		for (int i = 0; i < this.m_quickStickInfoList.Count; i++)
		{
			// 上限
			if (this.m_quickStickInfoList[i].panelIndexList.Count >= m_quickLimit)
			{
				//上限を超えているので処理しない
				continue;
			}

			// A matching attribute joins the group. isNew is only raised here and in step 2, never
			// lowered, so one new panel marks the whole group for replay.
			if (this.m_quickStickInfoList[i].attr == attr)
			{
				// パネルのIDをEntryする
				this.m_quickStickInfoList[i].panelIndexList.Add(panelIndex);
				// 新規から始まっていく際にエントリー
				if (isNew)
				{
					// 完全新規接続
					this.m_quickStickInfoList[i].isNew = true;
				}

				isRegist1 = true;

				break;
			}
		}

		if (!isRegist1)
		{
			// 2: 空のスティックグループを首位から取得してエントリー
			for (int i = 0; i < this.m_quickStickInfoList.Count; i++)
			{
				// A free group takes on the panel's attribute, so later panels with that attribute
				// can join it through step 1.
				if (this.m_quickStickInfoList[i].attr == -1)
				{
					this.m_quickStickInfoList[i].attr = attr;
					// パネルのIDをEntryする
					this.m_quickStickInfoList[i].panelIndexList.Add(panelIndex);
					// 新規から始まっていく際にエントリー
					if (isNew)
					{
						// 完全新規接続
						this.m_quickStickInfoList[i].isNew = true;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// スティックパネル情報の重複チェック
	/// </summary>
	/// <param name="panelIndex">チェックするパネルインデックス</param>
	private bool CheckOverlapStickInfoList(int panelIndex)
	{
		bool isRegist = false;
		// True when the panel already appears in any group's list.
		if (this.GetMultipleQuizStickInfo(panelIndex) != null)
		{
			isRegist = true;
		}
		return isRegist;
	}

	/// <summary>
	/// マルチプルクイズ（複数選択）のスティック演出
	/// </summary>
	private IEnumerator ActMultipleQuizStick()
	{
		// If the effect has already been played, or there are no groups, the selection step is
		// marked finished at once without any effect.
		if (this.m_actQuizStickTrigger)
		{
			this.OnSticked();
			yield break;
		}

		if (this.m_quickStickInfoList == null || this.m_quickStickInfoList.Count == 0)
		{
			this.OnSticked();
			yield break;
		}

		// Set before the first yield, so GenreSelectProgress sees it as soon as StartCoroutine
		// returns.
		this.m_actQuizStickTrigger = true;

		SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();

		// ブーストアクション判定
		bool panelBoostDelayTrigger = false;

		// Groups not flagged as new are skipped and keep their existing effects. Each new group
		// waits 0.6 s after its effects, so two new groups take at least 1.2 s, plus 0.5 s once if
		// the manager reports a boost panel.
		for (int iCnt = 0; iCnt < m_quickStickInfoList.Count; ++iCnt)
		{
			// 実際にスティック（繋がっている台詞）が存在する場合とスティックしている際にエフェクトを表示する
			MultipleQuizStickInfo info = m_quickStickInfoList[iCnt];

			// 新規接続内容の場合
			if (info.isNew)
			{
				// 接続したパネルがあるか判定
				if (info.panelIndexList.Count > 0)
				{
					// 利用したパネルがブーストパネルを含む場合、
					// ドキドキ感を与えるためスティック演出前にインターバルを入れる
					if (!panelBoostDelayTrigger)
					{
						// The boost delay is applied at most once per run, before the first new
						// group that has panels.
						if (m_Manager.HasPanelBoost())
						{
							panelBoostDelayTrigger = true;
							yield return new WaitForSeconds(PANEL_STICK_PANELBOOST_DELAY);
						}
					}

					// スティック演出の音を再生する
					soundMgr.PlaySE(SoundManager.SE.Gacha10Len_Thunder);

					// アクション時のキャラ釣り上げSE
					soundMgr.PlayDelayedSE(PANEL_SELECT_ACT_INTERVAL, SoundManager.SE.Gacha10Len_Thunder);

					// アクション時の属性側点線音
					soundMgr.PlayDelayedSE(PANEL_SELECT_ACT_INTERVAL, SoundManager.SE.Composition, 4);
				}

				// エフェクト削除
				DestroyPanelEffect(iCnt, true);
			
				// IdListの要素数分ループする
				for (int Cnt = 0; Cnt < info.panelIndexList.Count; ++Cnt)
				{
					// 可否情報にあるパネルインデックスを取得する
					int panelIndex = info.panelIndexList[Cnt];

					// エフェクト登場用のゲームオブジェクトを貼り付ける
					GameObject parentObj = GetPanelObject(panelIndex);
					// Before this loop, effects already on the group's panels are removed with the
					// exit animation, so a rebuilt group does not stack a second set of loops.
					// Panels outside the panel array get nothing.
					if (parentObj != null)
					{
						// groupNo is the group's position in the list: group 0 picks Loop_Flame1P
						// and group 1 picks Loop_Flame2P.
						int groupNo = iCnt;

						// パネルエフェクトの登場アニメーションをアタッチして再生する
						string inName = GetQuickPanelEffectInName(info.attr);
						// The In part is created but not tracked; only the two loop parts are
						// stored, so that DestroyPanelEffect can find and remove them later.
						CreateQuickStickPanelEffectParts(inName, parentObj.transform);

						// パネルエフェクトの属性パネルに対するループアニメーションをアタッチしてリストにエントリーして再生する
						string attrLoopName = GetQuickPanelEffectAttrLoopName(info.attr);
						GameObject loopObj = CreateQuickStickPanelEffectParts(attrLoopName, parentObj.transform);
						// If no loop part was created, nothing is tracked for this panel.
						if (loopObj != null)
						{
							EffectInfo eff_info = new EffectInfo();
							eff_info.panelIndex = panelIndex;
							eff_info.obj = loopObj;
							m_quickEffInfoLoopAttrList.Add(eff_info);
						}

						// パネルエフェクトの炎グループによるループアニメーションをアタッチしてリストにエントリーして再生する
						string flameLoopName = GetQuickPanelEffectFlameLoopName(groupNo);
						loopObj = CreateQuickStickPanelEffectParts(flameLoopName, parentObj.transform);
						if (loopObj != null)
						{
							EffectInfo eff_info = new EffectInfo();
							eff_info.panelIndex = panelIndex;
							eff_info.obj = loopObj;
							m_quickEffInfoLoopFlameList.Add(eff_info);

							// パネルエフェクトの台詞方向を反映する
							int direction = this.GetStickPanelDirection(panelIndex);
							SetupPanelEffectDirection(loopObj, direction);
						}
					}
				}
				yield return new WaitForSeconds(PANEL_STICK_ACT_INTERVAL);
			}
		}
		// Reached after all groups have been checked, whether or not any of them was new.
		this.OnSticked();
	}

	/// <summary>
	/// 台詞スティック演出の終了
	/// </summary>
	private void OnSticked()
	{
		// 台詞パネル選択可否情報を有効化
		m_IsGenreSelectProgressEnd = true;

		// 属性インジケータのスティックアクション指示を出す
		// ※Progressで指示する
	}
	
	/// <summary>
	/// パネルエフェクトの登場アニメーションファイル名を属性から取得します
	/// </summary>
	/// <param name="attr">属性</param>
	private string GetQuickPanelEffectInName(int attr)
	{
		// A value whose low three bits are all set (7) takes precedence: attr 7 or 15 both give
		// In_FWT. Otherwise attr 5 (1|4) reduces to 1 and gives In_Fire, and attr 6 reduces to 2
		// and gives In_Water. A value with none of these bits returns an empty string.
		string fileName = string.Empty;

		// 3属性： FWT3COMBO　（7だけ）
		if ((attr & 0x7) == 0x7)
		{
			fileName = UIP_SPE_IN_FWT;
		}
		else
		{
			// 属性情報を１打点属性に置換
			attr = GetPanelDisplayPrimaryAttr(attr);

			switch (attr)
			{
				case 1: // 炎
					{
						fileName = UIP_SPE_IN_FIRE;
						break;
					}
				case 2: // 水
					{
						fileName = UIP_SPE_IN_WATER;
						break;
					}
				case 4: // 雷
					{
						fileName = UIP_SPE_IN_THUNDER;
						break;
					}
			}
		}

		return fileName;
	}

	/// <summary>
	/// パネルエフェクトの属性パネル　ループアニメーションファイル名を属性から取得します
	/// </summary>
	/// <param name="attr">属性</param>
	private string GetQuickPanelEffectAttrLoopName(int attr)
	{
		// Same selection rule as GetQuickPanelEffectInName, producing the Loop names.
		string fileName = string.Empty;

		// 3属性： FWT3COMBO　（7だけ）
		if ((attr & 0x7) == 0x7)
		{
			fileName = UIP_SPE_LOOP_FWT;
		}
		else
		{
			// 属性情報を１打点属性に置換
			attr = GetPanelDisplayPrimaryAttr(attr);

			switch (attr)
			{
				case 1: // 炎
					{
						fileName = UIP_SPE_LOOP_FIRE;
						break;
					}
				case 2: // 水
					{
						fileName = UIP_SPE_LOOP_WATER;
						break;
					}
				case 4: // 雷
					{
						fileName = UIP_SPE_LOOP_THUNDER;
						break;
					}
			}
		}
		return fileName;
	}

	/// <summary>
	/// パネルエフェクトのアクション稼働アニメーションファイル名を属性から取得します
	/// </summary>
	/// <param name="attr">属性</param>
	private string GetQuickPanelEffectActName(int attr)
	{
		// Same selection rule again, producing the Act names. ActQuickPanelSelect passes the
		// current quiz's attribute here.
		string fileName = string.Empty;

		// 3属性： FWT3COMBO　（7だけ）
		if ((attr & 0x7) == 0x7)
		{
			fileName = UIP_SPE_ACT_FWT;
		}
		else
		{
			// 属性情報を１打点属性に置換
			attr = GetPanelDisplayPrimaryAttr(attr);

			switch (attr)
			{
				case 1: // 炎
					{
						fileName = UIP_SPE_ACT_FIRE;
						break;
					}
				case 2: // 水
					{
						fileName = UIP_SPE_ACT_WATER;
						break;
					}
				case 4: // 雷
					{
						fileName = UIP_SPE_ACT_THUNDER;
						break;
					}
			}
		}
		return fileName;
	}

	/// <summary>
	/// スティックアクション対象台詞パネルの決定のみ行う
	///
	/// </summary>
	/// <param name="actObj">設定対象</param>
	/// <param name="actIndex">スティックアクション対象の台詞パネルのインデックス</param>
	private void SetupPanelEffectAct(GameObject actObj, int actIndex)
	{
		// アクションパーツを属性に基づく表示を行う
		for (int cnt = 0; cnt < 4; cnt++)
		{
			// Only the child named actIndex+1 stays visible. With actIndex 0, child 1 is shown and
			// children 2, 3 and 4 are hidden. An actIndex of 4 or more hides all four.
			GameObject temp = actObj.FindChildWithAll((cnt + 1).ToString(), true);
			if (temp != null)
			{
				if (cnt == actIndex)
				{
					// 稼働中アクションを有効化
					temp.SetActive(true);
				}
				else
				{
					// 稼働していないアクション材は無効化
					temp.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// エフェクト用属性取得
	/// </summary>
	/// <param name="attr">属性</param>
	private int GetPanelDisplayPrimaryAttr(int attr)
	{
		// 属性情報を１打点属性に置換
		// 水属性を優先
		if ((attr & 2) > 0)
		{
			// Reduces a bit set to a single bit with priority water 2, then fire 1, then thunder
			// 4: 3 gives 2, 5 gives 1, and 4 stays 4. A value with none of these bits comes back
			// unchanged.
			attr = (attr & 2);
		}
		// 次に炎属性
		else if ((attr & 1) > 0)
		{
			attr = (attr & 1);
		}
		// 次に雷属性
		else if ((attr & 4) > 0)
		{
			attr = (attr & 4);
		}
		return attr;
	}

	/// <summary>
	/// パネルエフェクトの台詞に対するループアニメーションファイル名をグループから取得します
	/// </summary>
	/// <param name="group">スティックグループ</param>
	private string GetQuickPanelEffectFlameLoopName(int group)
	{
		string fileName = string.Empty;

		// Groups 0 and 1 get the two flame loop names; the PANEL_ constants serve here as group
		// numbers.
		switch (group)
		{
			case PANEL_LEFT_TOP:
				{
					fileName = UIP_SPE_LOOP_FLAME1P;
					break;
				}
			case PANEL_RIGHT_TOP:
				{
					fileName = UIP_SPE_LOOP_FLAME2P;
					break;
				}
		}

		return fileName;
	}

	/// <summary>
	/// 選択時の台詞移動（ゲームが開始したら連続クイズ枠）
	/// </summary>
	/// <param name="index">選択されたパネルのID</param>
	private void SelectedPanelMove(int index, string callbackName)
	{
		// 台詞の全パネルをMOVE
		iTween.Stop(m_genrePanelObj[index].gameObject);
		// Stops any running tween first so an exit or rewind tween does not fight this one. Then
		// moves to the parent's local origin over 0.3 s and sends callbackName to this GameObject,
		// with the panel object as its parameter.
		iTween.MoveTo(m_genrePanelObj[index].gameObject, iTween.Hash("islocal", true,
																	"position", Vector3.zero,
																	"time", 0.3f,
																	"oncomplete", callbackName,
																	"oncompletetarget", this.gameObject,
																	"oncompleteparams", m_genrePanelObj[index].gameObject,
																	"easetype", iTween.EaseType.easeInOutQuart,
																	"absoluteapply", true,
																	"absolutecomplete", true));

		GenrePanel genrePanel = m_genrePanelObj[index].GetComponent<GenrePanel>();
		if (genrePanel != null)
		{
			// 台詞パネル特効演出が再生中なら終了させる
			genrePanel.RequestStopSpecialPanelEffect();
		}
	}

	/// <summary>
	/// 台詞戻し
	/// </summary>
	/// <param name="index">戻し対象のパネルのインデックス</param>
	public void RequestRewindQuizPanelMove(int index, Action onComplete)
	{
		// 台詞戻し後終了時のコールバックを格納
		this.m_onCompleteRewindQuizPanelMove = onComplete;

		// 選択中台詞を戻し
		RewindQuizPanelMove(index);

		// 台詞非アクティブ状態から戻し
		ReturnNotRewindPanel(index);
	}

	/// <summary>
	/// 選択中の台詞戻し
	/// </summary>
	/// <param name="index"></param>
	private void RewindQuizPanelMove(int index)
	{
		// Rewind: the panel snaps to its local origin at zero scale, grows to full scale over 0.5
		// s, and then RewindQuizPanelMove_BackToDefaultPos moves it home. ReturnNotRewindPanel
		// delays the other panels by the same 0.5 s and moves them for 0.3 s, so all of them
		// arrive together.
		GameObject genrePanel = m_genrePanelObj[index];

		// 台詞の戻し演出を実施
		iTween.Stop(genrePanel);

		// 位置をリセットしておかないと「GenreScaleで位置調整ValueTo」と競合して
		// 位置が初期位置に戻らない場合がある
		genrePanel.transform.localPosition = Vector3.zero;
		genrePanel.transform.localScale = Vector3.zero;
		// The completion parameter is the index, not the object, because the next step looks up
		// the home position by index.
		iTween.ScaleTo(genrePanel, iTween.Hash("islocal", true,
											   "scale", Vector3.one,
											   "time", 0.5f,
											   "oncomplete", "RewindQuizPanelMove_BackToDefaultPos",
											   "oncompletetarget", this.gameObject,
											   "oncompleteparams", index,
											   "easetype", iTween.EaseType.easeInOutQuart,
											   "absoluteapply", true,
											   "absolutecomplete", true));

		// 台詞アクションにエフェクトをアタッチしている場合があるので停止させておく
		GenrePanel panelController = genrePanel.GetComponent<GenrePanel>();
		if (panelController != null)
		{
			// 台詞パネル特効演出が再生中なら終了させる
			panelController.RequestStopSpecialPanelEffect();
		}
	}

	/// <summary>
	/// 基準の台詞移動完了→ 基準の台詞初期位置に戻す
	/// </summary>
	private void RewindQuizPanelMove_BackToDefaultPos(int targetIndex)
	{
		// vecAmendment is zero, so the target is exactly GENRE_END_POS_ARRAY[targetIndex] in world
		// space. OnCompleteRewindQuizPanelMove runs only when this tween ends, so the stored
		// callback waits for the selected panel alone.
		Vector3 vecAmendment = Vector3.zero;

		// 台詞の基本位置へ戻し
		iTween.MoveTo(m_genrePanelObj[targetIndex].gameObject, iTween.Hash("islocal", false,
																		   "position", QuizManager.GENRE_END_POS_ARRAY[targetIndex] + vecAmendment,
																		   "time", 0.3f,
																		   "oncomplete", "OnCompleteRewindQuizPanelMove",
																		   "oncompletetarget", this.gameObject,
																		   "easetype", iTween.EaseType.easeInOutQuart,
																		   "absoluteapply", true,
																		   "absolutecomplete", true));
	}

	/// <summary>
	/// 台詞戻し後終了
	/// </summary>
	private void OnCompleteRewindQuizPanelMove()
	{
		// The callback is cleared after it runs, so a second completion does nothing until
		// RequestRewindQuizPanelMove stores a new one.
		if (this.m_onCompleteRewindQuizPanelMove != null)
		{
			// 台詞戻し終了のコールバックを呼び出す
			this.m_onCompleteRewindQuizPanelMove();

			// コールバックの多重発生防止で初期化
			this.m_onCompleteRewindQuizPanelMove = null;
		}
	}

	/// <summary>
	/// パネルの非アクティブ回収処理
	/// </summary>
	/// <param name="activeIndex"></param>
	private void ExitNotActivePanel(int activeIndex)
	{
		// 押されたパネル以外を画面外へ移動させる
		float target_x = 0f;
		// Every button is disabled, including the chosen panel's. GenreSelectProgress then returns
		// early until every button is enabled again.
		for (int i = 0; i < m_genrePanelObj.Length; i++)
		{
			// 台詞の最後のボタンバウンド状態を止める為にボタンを無効化
			m_genrePanelObj[i].GetComponent<EX2D_Button>().ButtonEnable = false;

			// アクションしたパネルは以下の移動を行わない
			if (i == activeIndex)
			{
				// The chosen panel keeps its own tween from SelectedPanelMove. Panels in its stick
				// group also stay, because IsSameStickGroup is true for them.
				continue;
			}

			// 台詞同士がスティックしていない場合移動を実施
			if (!IsSameStickGroup(i, activeIndex))
			{
				// 台詞の位置によって退場方向を決定
				if (m_genrePanelObj[i].transform.localPosition.x < 0f)
				{
					// Panels left of the parent's centre (local x below 0) head to x -1000; all
					// others head to x 1000.
					target_x = -1000;
				}
				else
				{
					target_x = PANEL_EXIT_POS_X;
				}

				// 台詞の演出を指定座標へ向かわせる
				iTween.Stop(m_genrePanelObj[i].gameObject);
				// Only x is tweened; y and z keep their current values.
				iTween.MoveTo(m_genrePanelObj[i].gameObject, iTween.Hash("x", target_x,
																		 "time", 0.3f,
																		 "easetype", iTween.EaseType.easeInOutQuart,
																		 "absoluteapply", true));
			}
		}

		// Animatorをアクティブ化して台詞表示
		m_Manager.PlayMagicAnimation();
	}

	/// <summary>
	/// 台詞戻しで残りの台詞アニメーション開始（基準クイズ以外を戻す）
	/// </summary>
	/// <param name="activeIndex"></param>
	private void ReturnNotRewindPanel(int activeIndex)
	{
		// Every other panel is first snapped to the off-screen x on its side. So a panel that
		// never left, such as a group partner, also slides in from the edge after the delay.
		Vector3 vecAmendment = Vector3.zero;
		for (int i = 0; i < m_genrePanelObj.Length; i++)
		{
			// 台詞の最後のボタンバウンド状態を止める為にボタンを無効化
			m_genrePanelObj[i].GetComponent<EX2D_Button>().ButtonEnable = false;

			// アクションしたパネルは以下の移動を行わない
			if (i == activeIndex)
			{
				// 巻き戻しにアクションに含んでいるので、何もしない
				continue;
			}

			GenrePanel panel = m_genrePanelObj[i].GetComponent<GenrePanel>();
			if (panel != null)
			{
				// 台詞同士がスティックしている場合は、その他台詞の見た目を通常に戻す
				panel.RefreshSupportPanel();
			}

			// 台詞の演出を指定座標へ向かわせる
			iTween.Stop(m_genrePanelObj[i].gameObject);

			// 台詞が退場した位置を保つ為に位置調整
			float target_x = 0f;
			if (m_genrePanelObj[i].transform.localPosition.x < 0f)
			{
				target_x = -1000;
			}
			else
			{
				target_x = PANEL_EXIT_POS_X;
			}

			// 初期位置へ移動開始
			Vector3 revisedPosition = m_genrePanelObj[i].transform.position;
			revisedPosition.x = target_x;
			m_genrePanelObj[i].transform.position = revisedPosition;
			// Home is GENRE_END_POS_ARRAY[i]. The 0.5 s delay matches the chosen panel's scale-up
			// in RewindQuizPanelMove.
			iTween.MoveTo(m_genrePanelObj[i].gameObject, iTween.Hash("position", QuizManager.GENRE_END_POS_ARRAY[i]+vecAmendment,
																		"isLocal", false,
																		"delay", 0.5f,
																		"time", 0.3f,
																		"easetype", iTween.EaseType.easeInOutQuart,
																		"absoluteapply", true));
		}
	}

	/// <summary>
	/// 対象の台詞と相手方台詞がスティック状態かどうかを判定する
	/// </summary>
	/// <param name="basePanelIndex">判定対象の元台詞</param>
	/// <param name="targetPanelIndex">判定対象の相手方台詞</param>
	/// <returns></returns>
	private bool IsSameStickGroup(int basePanelIndex, int targetPanelIndex)
	{
		bool isSameStickGroup = false;

		// False when the base panel is in no group, so on a single selection every other panel
		// exits.
		MultipleQuizStickInfo info = this.GetMultipleQuizStickInfo(basePanelIndex);
		if(info != null)
		{
			if (info.panelIndexList.Contains(targetPanelIndex))
			{
				isSameStickGroup = true;
			}
		}

		return isSameStickGroup;
	}

	/// <summary>
	/// 台詞が選択された際に中央から波のように広がっていくエフェクト再生
	/// </summary>
	/// <param name="index">選択された台詞のインデックス</param>
	public void PlaySphereFlash(int index)
	{
		// エフェクト再生
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
		// A new sweep object is created on every call. It is parented to the panel at a fixed
		// offset, so it follows the panel and is destroyed along with it.
		obj.transform.parent = m_genrePanelObj[index].gameObject.transform;
		obj.transform.localPosition = new Vector3(-52.75f, 0, -10);
	}

	/// <summary>
	/// 連続クイズ時の次問題の属性を表示する
	/// </summary>
	public float SetupNextQuestionInfo()
	{
		// Returns 1.0, or 1.5 when preview icons exist in m_panelEffectObjList, as a wait time for
		// the caller.
		float animationWaitTime = 1.0f;

		// 各属性スロット開始演出
		m_Manager.RunNumOpenAnimation();

		// 問題番号を取得
		m_totalQuizNumText.gameObject.SetActive(true);
		m_totalQuizNumText.SetupTotalQuizNum(m_Manager.GetCurrentQuizNum());

		// 次に解くクイズを取得する
		QuizData data = m_Manager.GetMultipleQuizCurrentQuizData();
		int questionIndex = m_Manager.GetMultipleQuizCurrentQuizNum();

		// 現在の選択設問に移り、そのインデックスが格納されていなかったら何もしない
		int stockQuestionIndex = -1;
		// The slot for the current multiple-quiz number picks the panel to preview. For example,
		// question 1 reads slot 1, which is filled by SetSelectPanelIndexListData. An unset slot
		// passes -1 to GetQuizInfoByIdx.
		if( m_selectPanelIndexList != null && questionIndex < m_selectPanelIndexList.Length )
		{
			stockQuestionIndex = m_selectPanelIndexList[questionIndex];

			QuizManager.QuizInfo quizinfo = m_Manager.GetQuizInfoByIdx(stockQuestionIndex);
			if( quizinfo != null)
			{
				// サンプルパネルの設定を行う
				SetupGenrePanelSample(quizinfo.data.genre, quizinfo.data.attr, (Quiz.Type)quizinfo.data.type, quizinfo.data.subGenre);
				// The text fade takes no time (time 0). Its purpose is to trigger
				// OnCompleteStartGenrePanelSampleColor, which then fades the text out and the
				// icons in.
				m_genrePanelSample.gameObject.SetActive(true);

				// サンプルパネルの台詞からパネルへのアニメーション
				iTween.ColorTo(m_genrePanelSampleTextRoot, iTween.Hash(
						"a", 1.0f,
						"time", 0.0f,
						"easetype", iTween.EaseType.easeInQuad,
						"oncomplete", "OnCompleteStartGenrePanelSampleColor",
						"oncompletetarget", this.gameObject,
						"includechildren", true,
						"absoluteapply", true));

				// 残りの選択状況 取得
				if(data!=null)
				{
					List<int> spPanelTypes = data.spPanelTypes;
					bool newQuiz = m_Manager.IsNewQuizPanelType((Quiz.Type)data.type);
					// isMulti needs both more than one special panel type and a new-type quiz. It
					// changes the icon layout and is also passed to the icon factory.
					bool isMulti = (spPanelTypes.Count > 1) && newQuiz;

					// 残りのクイズならば表示する
					for( int iCnt = 0; iCnt < spPanelTypes.Count; ++iCnt )
					{
						MultipleQuizUI mulQuiUI =  m_Manager.GetMultipleQuizUI();
						GameObject panelIconAndParam = mulQuiUI.CreatePanelIconAndParam((SPPANELTYPE)spPanelTypes[iCnt], m_Manager.GetPanelValue(data, spPanelTypes[iCnt]), isMulti);
						if( panelIconAndParam != null )
						{
							// 各オブジェクトの位置の調整を行う
							panelIconAndParam.transform.parent = this.m_genrePanelSample.transform;

							//属性パネル系アイコンを一枠目のサンプル用パネルとかぶらないように配置設定
							float addDistance = 23f;
							// Icons are stacked downward 46 units apart, starting from a top of
							// 23*(count-1). With two types and isMulti, y is 23+13=36 for the
							// first icon and 23-46+26=3 for the second. With one type on a
							// new-type quiz, y is 15; otherwise it is 0.
							float totalDistance = addDistance * (spPanelTypes.Count - 1);
							float nextQuizOffset = 0.0f;
							if(isMulti)
							{
								nextQuizOffset = 13.0f * (iCnt + 1);
							}
							else if(newQuiz)
							{
								nextQuizOffset = 15.0f;
							}
							panelIconAndParam.transform.localPosition = new Vector3(30f, totalDistance - (iCnt * addDistance * 2) + nextQuizOffset, -10.0f);
							// Icons start fully transparent. OnCompleteGenrePanelSampleColor fades
							// them in once the text has faded out.
							panelIconAndParam.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

							// アイコン等も台詞と同じように表示させる
							iTween.ColorTo(panelIconAndParam, iTween.Hash(
									"a", 0.0f,
									"time", 0.0f,
									"easetype", iTween.EaseType.easeInQuad,
									"includechildren", true,
									"absoluteapply", true));
							
							// Tracked so that ClearNextQuestionInfo can destroy them and the
							// colour completion handlers can tell whether any icons exist.
							this.m_panelEffectObjList.Add(panelIconAndParam);
						}
					}
				}
			}
		}
		
		// ファンファーレアニメーションの後に表示する
		if( m_panelEffectObjList.Count > 0 )
		{
			// アニメーション終了時間を取得
			animationWaitTime = 1.5f;
		}

		return animationWaitTime;
	}

	/// <summary>
	/// サンプルパネルのジャンル、属性、タイプを設定する
	/// </summary>
	/// <param name="_genre"></param>
	/// <param name="attr"></param>
	/// <param name="_type"></param>
	private void SetupGenrePanelSample(QuizData.Genre _genre, int attr, Quiz.Type _type, QuizData.SubGenre _subGenre = QuizData.SubGenre.None)
	{
		// newPanel chooses the background sprite and decides whether the quiz type icon is shown.
		bool newPanel = m_Manager.IsNewQuizPanelType(_type);

		// ジャンル情報
		if(Enum.IsDefined(typeof(QuizData.Genre), _genre))
		{
			// Values outside the Genre enum take the extra-genre text path instead.
			m_genrePanelSample.SetDefaultGenreTextSprite((int)_genre, false, newPanel, (int)_subGenre);
		}
		else
		{
			m_genrePanelSample.SetExGenreTextSprite((int)_genre, false, newPanel);
		}

		// 台詞の背景
		exSprite sprite = m_genrePanelSample.GetComponent<exSprite>();

		// 属性のスフィア
		Utils.ReplaceSpriteByName(m_genrePanelSampleSphere, m_Manager.GetAttrSphereName(attr));
		Utils.ReplaceSpriteByName(m_genrePanelSampleCircle, m_Manager.GetAttrCircleName(attr));
		// Dark or light attributes get the additional sphere and circle; all other attributes hide
		// them.
		if (m_Manager.IsDarkOrLight(attr))
		{
			m_genrePanelSampleAddSphere.gameObject.SetActive(true);
			Utils.ReplaceSpriteByName(m_genrePanelSampleAddSphere, m_Manager.GetAttrSphereAdditionalName(attr));
			m_genrePanelSampleAddCircle.gameObject.SetActive(true);
			Utils.ReplaceSpriteByName(m_genrePanelSampleAddCircle, m_Manager.GetAttrCircleAdditionalName(attr));
		}
		else
		{
			// 光と闇以外は非表示
			m_genrePanelSampleAddSphere.gameObject.SetActive(false);
			m_genrePanelSampleAddCircle.gameObject.SetActive(false);
		}

		// タイプ
		if (newPanel == false)
		{
			Utils.ReplaceSpriteByName(sprite, "genre_bg0");
			m_genrePanelSampleQuizType.gameObject.SetActive(false);
		}
		else
		{
			Utils.ReplaceSpriteByName(sprite, "genre_bg1");
			m_genrePanelSampleQuizType.gameObject.SetActive(true);
			// The type icon name is read from QUIZ_TYPE_FILENAME using the type's numeric value.
			Utils.ReplaceSpriteByName(m_genrePanelSampleQuizType, QuizManager.QUIZ_TYPE_FILENAME[(int)_type]);
		}
	}

	private void OnCompleteStartGenrePanelSampleColor()
	{
		// Runs when the instant text fade-in ends; without icons the text simply stays visible.
		// With icons, the text fades out over 0.2 s after a 0.4 s delay, and then each icon fades
		// in over 0.2 s.
		if (m_panelEffectObjList.Count > 0)
		{
			// 次問題のパネルに関するスプライトがアニメーションしながら消えていくように
			iTween.ColorTo(m_genrePanelSampleTextRoot, iTween.Hash(
					"a", 0.0f,
					"time", PANEL_SELECT_ACT_INTERVAL,
					"delay", 0.4f,
					"oncomplete", "OnCompleteGenrePanelSampleColor",
					"oncompletetarget", this.gameObject,
					"easetype", iTween.EaseType.easeInQuad,
					"includechildren", true,
					"absoluteapply", true));
		}
	}

	private void OnCompleteGenrePanelSampleColor()
	{
		for (int iCnt = 0; iCnt < m_panelEffectObjList.Count; ++iCnt)
		{
			// 次問題のパネルに関するスプライトが消えるタイミングで表示されるように
			iTween.ColorTo(m_panelEffectObjList[iCnt], iTween.Hash(
					"a", 1.0f,
					"time", PANEL_SELECT_ACT_INTERVAL,
					"easetype", iTween.EaseType.easeInQuad,
					"includechildren", true,
					"absoluteapply", true));
		}
	}

	//クイズのパネルアイコンとクイズパラメータを生成する
	public GameObject CreatePanelIconAndParam(SPPANELTYPE type, int value)
	{
		// Builds an empty parent that holds one special panel root showing value.
		// CreatePanelEffect has already written 0, so the old number objects are cleared before
		// the real value is set.
		GameObject result = new GameObject();
		Transform t = result.transform;

		// 特殊パネル生成
		QuizSPPanelRoot spRoot = CreatePanelEffect(t, type);		
		Transform tSpRoot = spRoot.transform;
		tSpRoot.parent = result.transform;
		Utils.InitTransform(tSpRoot);
		
		// パラメータ再設定
		if (spRoot != null)
		{
			spRoot.ClearNumberObject();
			spRoot.SetParamText(type, value, false);
			spRoot.AdjustObjectPosBySingleRaid(type);
		}
        
		return result;
	}

	private QuizSPPanelRoot CreatePanelEffect(Transform parent, SPPANELTYPE type)
	{
		// パネルエフェクト取得
		GameObject root = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SpecialPanel/QuizSPPanelRoot"));
		root.transform.parent = parent;
		root.transform.localPosition = Vector3.zero;
		root.transform.localScale = Vector3.one;
		
		// パネルスクリプト取得
		QuizSPPanelRoot sp_panel = root.GetComponent<QuizSPPanelRoot>();
		
		// アイコン生成
		string path = string.Format("Prefabs/SpecialPanel/SpPanelIcon_{0}", type.ToString());
		// The icon prefab path ends in the enum member's name, so each SPPANELTYPE value needs a
		// matching prefab under Prefabs/SpecialPanel.
		GameObject icon = (GameObject)GameObject.Instantiate(Resources.Load(path));
		exSprite exspt = icon.GetComponent<exSprite>();
		Transform icon_tf = icon.transform;
		icon_tf.parent = root.transform;
		icon_tf.localPosition = Vector3.zero;
		icon_tf.localScale = Vector3.one;
		// The icon sprite is drawn at 0.8 scale inside the root.
		exspt.scale = new Vector2(0.8f, 0.8f);
		
		// アイコン取得完了
		if (sp_panel != null)
		{
			sp_panel.SetSPPanelIcon(icon);
			
			// アイコン初回設定
			sp_panel.SetParamText(type, 0, false);
			
			// 役割配置
			sp_panel.AdjustObjectPosBySingleRaid(type);
		}
		
		return sp_panel;
	}
	
	/// <summary>
	/// 連続クイズ時の次の問題の属性表示クリア
	/// </summary>
	public void ClearNextQuestionInfo()
	{
		// 属性表示は通常クイズの場合は行わない
		if (!m_IsMultipleQuiz)
		{
			// Outside multiple mode nothing is cleared, including the sample panel and the number
			// text.
			return;
		}

		// 次問題の属性関連のパネルを削除する
		for (int iCnt = 0; iCnt < m_panelEffectObjList.Count; ++iCnt)
		{
			GameObject panelEffectObj = m_panelEffectObjList[iCnt];

			// iTweenのアニメーションを停止する
			iTween.Stop(panelEffectObj);

			// 不要な親子階層を外しておく
			panelEffectObj.SetActive(false);
			// Detached before Destroy, because Unity destroys objects at the end of the frame.
			// Detaching removes the icon from the sample panel immediately.
			panelEffectObj.transform.parent = null;

			// アイコン関連を初期化
			Destroy(panelEffectObj);
		}

		// パネル要素をクリアする
		m_panelEffectObjList.Clear();

		// サンプルパネル側のアニメーションを停止しておく
		iTween.Stop(m_genrePanelSampleTextRoot);

		// 1個目のパネル属性表示、連続クイズ時数字
		m_genrePanelSample.gameObject.SetActive(false);
		m_totalQuizNumText.gameObject.SetActive(false);

		// 連続クイズ時数字、連続表示などは閉じる
		m_Manager.RunNumCloseAnimation();
	}

	public void ClearCurrentStickInfoAndEffect()
	{
		// Clears groups 0 and 1, the two STICK_MAX groups, without an exit animation. Effects go
		// first, because DestroyPanelEffect locates them through the groups' panel lists, which
		// ClearStickInfoList empties.
		DestroyPanelEffect(PANEL_LEFT_TOP, false);
		DestroyPanelEffect(PANEL_RIGHT_TOP, false);

		// 編集後情報を削除
		ClearStickInfoList(PANEL_LEFT_TOP);
		ClearStickInfoList(PANEL_RIGHT_TOP);
	}
	
	/// <summary>
	/// 連続クイズ時の次の問題の属性表示用部品を無効化
	/// これを使うと穴埋めは取れなくなるので注意してください
	/// </summary>
	public void DisableMultipleUIParts()
	{
		if (m_genrePanelSample != null)
		{
			m_genrePanelSample.gameObject.SetActive(false);
		}

		if (m_totalQuizNumText != null)
		{
			m_totalQuizNumText.gameObject.SetActive(false);
		}
	}

	////////////////////////////////////////////////////////////////////////
	//
	// 外部公開向けAPI
	//

	/// <summary>
	/// マルチプルクイズモード終了時の処理
	/// </summary>
	public void FinishMultipleQuiz()
	{
		// 連続クイズフラグを無効化
		this.m_IsMultipleQuiz = false;

		// スティックパネル初期化
		this.m_selectStickGroup = -1;

		// Runs after the flag is cleared: the parts are hidden and both groups are emptied
		// regardless of mode.
		DisableMultipleUIParts();
		ClearCurrentStickInfoAndEffect();
	}
	
	/// <summary>
	/// 敵スキルによってクイズ属性が変更された際の設定
	/// </summary>
	public void EnemySkillPanelChangeForStickPanel()
	{
		// 連続クイズ以外では実施しない
		if (!m_IsMultipleQuiz)
		{
			return;
		}

		// スティックパネルを消滅
		ClearCurrentStickInfoAndEffect();
	}
	
	/// <summary>
	/// 属性変更によるスティック情報再セットアップ
	/// </summary>
	public void SetupStickPanelFromChangeQuizAttr()
	{
		// 連続クイズ以外では実施しない
		if (!m_IsMultipleQuiz)
		{
			return;
		}

		// 行動開始スティックアクションは初期化
		m_actQuizStickTrigger = false;

		// スティックパネルを再度準備
		ClearCurrentStickInfoAndEffect();
		// Rebuilds the groups with every panel treated as new and replays the stick effect, once
		// the old groups and effects are gone.
		this.StartMultipleQuiz(false, true);
	}

	/// <summary>
	/// マルチプルクイズ開始（台詞選択後に開始する）
	/// </summary>
	/// <param name="isResume">リジューム状態</param>
	public void StartMultipleQuiz(bool isResume = false, bool isPlayStickEffect = true)
	{
		// 行動開始スティックアクションは初期化
		m_actQuizStickTrigger = false;

		// On resume the groups are left untouched; FromResume is the call that fills them.
		if (!isResume)
		{
			// スティックパネルの可否リストの更新
			UpdateStickInfoList(true);
			
			if (isPlayStickEffect)
			{
				// スティックパネルのアクション開始
				StartCoroutine(ActMultipleQuizStick());
			}
		}
	}

	/// <summary>
	/// 連続クイズ用の部品を削除する
	/// </summary>
	public void DestoryMultipleParts()
	{
		// Destroys the multiple-quiz objects outright. Afterwards CreateQuickStickPanelEffectParts
		// returns null, and the sample and number text stay gone until Initialize creates them
		// again. The groups and effect lists are not touched.
		m_IsMultipleQuiz = false;
		m_selectStickGroup = -1;

		// 特に連続クイズのみのパラメータ
		if (m_genrePanelSample != null)
		{
			Destroy(m_genrePanelSample.gameObject);
			m_genrePanelSample = null;
		}

		if (m_quickPanelEffectOriginal != null)
		{
			Destroy(m_quickPanelEffectOriginal.gameObject);
			m_quickPanelEffectOriginal = null;
		}

		if (m_totalQuizNumText != null)
		{
			Destroy(m_totalQuizNumText.gameObject);
			m_totalQuizNumText = null;
		}
	}

	/// <summary>
	/// 連続クイズでない場合、次の問題の属性表示用部品を無効化
	/// </summary>
	public void IsMultipleQuizPartsActive()
	{
		if (!m_IsMultipleQuiz)
		{
			DisableMultipleUIParts();
		}
	}

	#region リジューム情報

	public List<MultipleQuizStickInfo> GetMultipleQuizStickInfoList()
	{
		// Builds a new list but shares the group objects themselves, so edits to the returned
		// entries change this component's groups. The group chosen this turn is left out; with
		// group 1 selected, only group 0 is returned.
		List<MultipleQuizStickInfo> list = new List<MultipleQuizStickInfo>();
		if (this.m_quickStickInfoList != null && this.m_quickStickInfoList.Count > 0)
		{
			if (this.m_selectStickGroup == -1)
			{
				// スティック未選択はそのまま
				list.AddRange(this.m_quickStickInfoList);
			}
			else
			{
				for (int i = 0; i < this.m_quickStickInfoList.Count; i++)
				{
					// 選択済みのスティックグループは除外
					if (i != this.m_selectStickGroup)
					{
						list.Add(this.m_quickStickInfoList[i]);
					}
				}
			}
		}

		return list;
	}

	/// <summary>
	/// スティック情報データを指定して初期化
	/// </summary>
	/// <param name="list">スティック情報リスト</param>
	public void FromResume(List<MultipleQuizStickInfo> list)
	{
		// 連続クイズ以外では実施しない
		if (!m_IsMultipleQuiz)
		{
			return;
		}

		// スティックパネルを再度準備
		if (list != null && list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				// Entries are placed by position and marked as new, so the next
				// ActMultipleQuizStick replays their effects, and the stored groups are the
				// caller's own objects. A one-entry list replaces group 0 and leaves group 1 as it
				// was.
				list[i].isNew = true;
				this.m_quickStickInfoList[i] = list[i];
			}
		}
		else
		{
			// Without saved data, the groups are rebuilt from the current panels with every panel
			// treated as new.
			UpdateStickInfoList(true);
		}
	}

	#endregion
}
