/*
 * Drives the on-screen UI for a cooperative two-player quiz battle: it places the shared emotion
 * and stamp controller, slides the party list, feeds the gauge shader and the genre-select timer,
 * shows skill-name banners and answer effects, and runs a two-step retire confirmation. Init must
 * run before InitializeStampUI, SetEmotionMode and EnableEmoWindow, because those use m_coop2PEmo
 * directly. The other emotion helpers return early while it is still null. m_isShowRetire is
 * shared by the retire dialog callbacks and DestroyRetireDialog. It keeps the dialog chain from
 * starting twice.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Coop2PUI : MonoBehaviour 
{
	// 表現を出すメンバー番号
	public static class ShoutType
	{
		public const int Default = 0;
	}

	public class PartyInfo
	{
		public string name;         // 名前
	}

	[SerializeField]
	private GameObject m_partyRoot;
	[SerializeField]
	public Transform[] roomShoutRoot;
	[SerializeField]
	public Transform[] roomStampRoot;

	[SerializeField]
	private GameObject m_coop2PGauge;

	public static readonly Vector3 ENEMY_UI_POSITION = new Vector3( 180.0f, 292.0f, 590.0f );

	[SerializeField]
	private SysFontText m_connectionWarningText;
	[SerializeField]
	private exSpriteFont	m_mainWarningText;

	[SerializeField]
	private Coop2PShoutCtrl		m_shoutCtrl;

	[SerializeField]
	private RaidGenreSelectTimerCtrl m_genreSelectTimer;

	[SerializeField]
	private GameObject m_singleCorrectObj;
	/// <summary>
	/// Not serialized. It is created and destroyed only by OnShowCorrect and holds at most one
	/// effect instance at a time.
	/// </summary>
	private GameObject m_fastCorrectObj;

	[SerializeField]
	private GameObject	m_waitMember;

	private Coop2PEmoCtrl		m_coop2PEmo;
	private RaidSkillName		m_coop2PSkillName;
	private Action<int>			shoutDelegate;
	private Action<int, int>	stampShoutDelegate;

	/// <summary>
	/// SetActiveEnemyUI toggles every entry in this list. With an empty list it does nothing.
	/// </summary>
	private List<RaidEnemyPartsUI>	m_partsUIList = new List<RaidEnemyPartsUI>();

	/// <summary>
	/// Set when the retire button opens a dialog. It is cleared when the user answers No at either
	/// step or when DestroyRetireDialog runs.
	/// </summary>
	private bool m_isShowRetire;

	// ダイアログ判定
	public bool IsShowRetireDialog
	{
		get{ return m_isShowRetire; }
	}
	// ダイアログ判定をリセット
	public void ResetRetireFlag()
	{
		m_isShowRetire = false;
	}

	/// <summary>
	/// ふき出しのルート取得
	/// </summary> 
	public Transform GetShoutRoot()
	{
		return m_shoutCtrl.transform;
	}

	public void Awake()
	{
		// タイマーは初期状態では非表示
		m_genreSelectTimer.gameObject.SetActive(false);
	}

	/// <summary>
	/// 感情表現コントローラ取得.
	/// </summary>
	public Coop2PEmoCtrl GetCoop2PComCtrl()
	{
		return m_coop2PEmo;
	}

	/// <summary>
	/// ゲージの更新
	/// </summary>
	public void SetRaidGauge(float time)
	{
		// Negative times clamp to zero, so -0.2 gives a _Progress of 0. _Vflip is written as -1 on
		// every update.
		m_coop2PGauge.renderer.material.SetFloat("_Progress", Mathf.Max( 0, time ) );
		m_coop2PGauge.renderer.material.SetFloat("_Vflip", -1 );
	}

	/// <summary>
	/// リスト移動
	/// </summary>
	public void MovePartyList( bool isAppear )
	{
		// Finishes any running tween on the party root first, so the new move starts from the
		// previous target and the two tweens do not fight.
		iTween.Complete( m_partyRoot );

		Vector3 pos;

		// Appearing slides the list to local x 23 and hiding slides it to local x 600. y stays 84,
		// and both moves take 0.5 seconds.
		if( isAppear )
		{
			pos = new Vector3( 23.0f, 84.0f, 0.0f );
		}
		else
		{
			pos = new Vector3( 600.0f, 84.0f, 0.0f );
		}

		iTween.MoveTo( m_partyRoot, 	iTween.Hash( "position", pos , "islocal", true, "time", 0.5f ) );

	}

	// 警告文表示
	public void ShowWaitMember( bool isShow )
	{
		// Toggles m_mainWarningText, not m_waitMember, which SetActiveWaittingMember handles. It
		// skips the call when the state already matches.
		if (m_mainWarningText.gameObject.activeSelf != isShow)
		{
			m_mainWarningText.gameObject.SetActive( isShow );
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(Action<int> _emoAction, Action<int, int> shoutControllerCallback )
	{
		// 共通感情表現
		m_coop2PEmo = ((GameObject)Instantiate( Resources.Load( "Prefabs/Coop2P/Coop2PEmoCtrl" ) ) ).GetComponent<Coop2PEmoCtrl>();
		// Parents the instance to this UI, then resets its scale and position so it sits relative
		// to this object.
		m_coop2PEmo.transform.parent = transform;
		m_coop2PEmo.transform.localScale = Vector3.one;
		m_coop2PEmo.transform.localPosition = Vector3.zero;
		// 親への登録
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_3_2)
		{
			m_coop2PEmo.transform.localPosition = new Vector3(0, -3, -240);
		}
		else if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
		{
			m_coop2PEmo.transform.localPosition = new Vector3(0, -27, -240);
		}
		else
		{
			m_coop2PEmo.transform.localPosition = new Vector3(0, 0, -240);
		}
		// 感情表現のコールバック登録
		shoutDelegate = _emoAction;
		m_coop2PEmo.Init(_emoAction, Coop2PShoutData.Type.ROOM_SHOUT_TOP, 190f);
		stampShoutDelegate = shoutControllerCallback;
		SetActiveEmo(false);
	}

	/// <summary>
	/// スタンプ初期化
	/// </summary>
	public void InitializeStampUI(RaidShoutNewLocalData newShoutData)
	{
		// Relies on Init having created m_coop2PEmo and stored stampShoutDelegate.
		m_coop2PEmo.InitializeStampController(stampShoutDelegate, newShoutData);
	}

	/// <summary>
	/// アイテムフレームの表示非表示.
	/// </summary>
	public void SetActiveEnemyUI( bool isEnable )
	{
		foreach( RaidEnemyPartsUI enemyPartsUI in m_partsUIList )
		{
			enemyPartsUI.gameObject.SetActive( isEnable );
		}
	}

	/// <summary>
	/// スキル名の表示.
	/// </summary>
	/// <param name="_skillName">Skill name.</param>
	/// <param name="_time">Time.</param>
	public void OpenMemberSkill( string _skillName, float _time = 0f )
	{
		// A null or empty name returns early and leaves the current banner as it was.
		if (string.IsNullOrEmpty(_skillName))
		{
			return;
		}

		// The banner is created once, on the first call, and placed on the Dialog layer. Later
		// calls reuse it, only changing the text and reactivating it.
		if (null == m_coop2PSkillName)
		{
			m_coop2PSkillName = ((GameObject)Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/RaidSkillName" ) ) ).GetComponent<RaidSkillName>();
			m_coop2PSkillName.transform.parent = transform;
			m_coop2PSkillName.transform.localPosition = new Vector3( 0f, 258.0f, -250.0f );
			m_coop2PSkillName.SetText( _skillName );
			Utils.SetLayerChildren(m_coop2PSkillName.gameObject, "Dialog");
		}
		else
		{
			m_coop2PSkillName.SetText( _skillName );
			m_coop2PSkillName.gameObject.SetActive(true);
		}

		// A positive time schedules an automatic close. The default of 0 keeps the banner until
		// CloseMemberSkill is called.
		if (0f < _time)
		{
			StartCoroutine("OnOpenMemberSkill", _time);
		}
	}

	/// <summary>
	/// スキル表示の終了.
	/// </summary>
	public void CloseMemberSkill()
	{
		if (null != m_coop2PSkillName)
		{
			m_coop2PSkillName.gameObject.SetActive(false);
		}
	}

	private IEnumerator OnOpenMemberSkill(float _time)
	{
		yield return new WaitForSeconds(_time);
		CloseMemberSkill();
	}

	/// <summary>
	/// 表現をスロットで設定.
	/// </summary>
	/// <param name="no">No.</param>
	/// <param name="index">Index.</param>
	public void SetShout( int no, int index )
	{
		// Slot-based shouts attach to the shout controller's own transform with a 70-unit offset
		// along x.
		m_shoutCtrl.Add( no, index, GetShoutRoot(), Vector3.right * 70f );
	}

	/// <summary>
	/// 表現をロケーター指定で設定.
	/// </summary>
	/// <param name="no">No.</param>
	/// <param name="index">Index.</param>
	/// <param name="locator">Locator.</param>
	public void SetShout( int no, int index, Transform locator )
	{
		m_shoutCtrl.Add( no, index, locator, Vector3.right * 70f);
	}

	/// <summary>
	/// 感情表現を設定.
	/// </summary>
	/// <param name="no">No.</param>
	/// <param name="shoutID">Shout I.</param>
	/// <param name="shoutType">Shout type.</param>
	/// <param name="locator">Locator.</param>
	public void SetNewShout(int no, int shoutID, int shoutType, Transform locator)
	{
		// Unlike SetShout, this passes no offset. shoutType is not forwarded.
		m_shoutCtrl.AddShoutNewObj(no, shoutID, locator, Vector3.zero, 0.64f);
	}

	/// <summary>
	/// ジャンル選択用タイマーの更新.
	/// </summary>
	/// <param name="time">Time.</param>
	public void UpdateGenreSelectTimer(float time)
	{
		// Shows the timer on its first update, so callers need no separate activate call.
		if( false == m_genreSelectTimer.gameObject.activeSelf )
		{
			m_genreSelectTimer.gameObject.SetActive( true );
		}
		
		m_genreSelectTimer.UpdateTimer(time);
	}

	/// <summary>
	/// ジャンル選択用タイマーのアクティブ設定 ※同じアクティブ設定の時は処理しません.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c>.</param>
	public void SetActiveGenreSelectTimer(bool isActive)
	{
		if (m_genreSelectTimer.gameObject.activeSelf != isActive) {
			m_genreSelectTimer.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// ゲームを諦める
	/// </summary>
	private void OnRaidRetirePressed(EX2D_Button button)
	{
		// The first dialog asks whether to retire. Yes opens a second confirmation, and Yes there
		// calls RetireRaidBattle with the flag left set. No at either step clears the flag so the
		// button works again.
		if (m_isShowRetire)
		{
			return;
		}
		
		m_isShowRetire = true;

		// サブミッション
		UnityEngine.Object List_Obj = null;

		// ダイアログ
		QuestData currentQuestData = GameManager.GetInstance().GetCurrentQuestData();
		// When the current quest has a raid submission, the first dialog uses the submission-info
		// prefab. The second confirmation always uses the plain dialog.
		if (currentQuestData != null && currentQuestData.isExistRaidSubmission)
		{
			List_Obj = Instantiate (Resources.Load ("Prefabs/Battle/RaidBattle/RaidDialogWithSubmissionInfo"));
		}
		else
		{
			List_Obj = Instantiate (Resources.Load ("Prefabs/System/Dialog"));
		}
		DialogManager.GetInstance ().SetDialogInfo (DialogManager.TYPE_YESNO, GameString.GetString("RETIRE_MENU_HEAD"), GameString.GetString("RETIRE_MENU_STR1"));
		DialogManager.GetInstance ().SetAutoDestroy (true);
		DialogManager.GetInstance ().SetOnCloseCompleteDelegate ((int result) =>
		{
			if (result == DialogManager.RESULT_YES)
			{
				List_Obj = Instantiate (Resources.Load ("Prefabs/System/Dialog"));
				DialogManager.GetInstance ().SetDialogInfo (DialogManager.TYPE_YESNO, GameString.GetString("RETIRE_MENU_HEAD"), GameString.GetString("coop2P_RETIRE_MENU_STR"));
				DialogManager.GetInstance ().SetAutoDestroy (true);
				DialogManager.GetInstance ().SetOnCloseCompleteDelegate ((int result2) => 
				{
					if (result2 == DialogManager.RESULT_YES)
					{
						QuizManager.GetInstance().RetireRaidBattle();
					}
					else
					{
						ResetRetireFlag();
					}
				});
			}
			else
			{
				ResetRetireFlag();
			}
		});
	}

	/// <summary>
	/// リタイアダイアログ破棄
	/// </summary>
	public void DestroyRetireDialog()
	{
		// Destroys all dialogs only when a retire dialog is flagged and a DialogManager exists.
		// The flag is cleared either way.
		if (m_isShowRetire && DialogManager.GetInstance())
		{
			DialogManager.GetInstance().DestroyAll();
		}
		ResetRetireFlag();
	}

	/// <summary>
	/// 感情表現ウインドウのアクティブ設定 ※同じアクティブ設定の時は処理しません.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c>.</param>
	public void SetActiveEmo(bool isActive)
	{
		// Does nothing if called before Init.
		if (null == m_coop2PEmo)
		{
			return;
		}

		m_coop2PEmo.gameObject.SetActive(isActive);
	}

	/// <summary>
	/// 感情表現の強制クローズ.
	/// </summary>
	public void ForceCloseEmo()
	{
		if (null == m_coop2PEmo)
		{
			return;
		}

		m_coop2PEmo.ForceClose();
	}

	/// <summary>
	/// 演出：全員回答(FAST専用演出じゃないです)
	/// </summary>
	public void ShowAllCorrect()
	{
		// Starts the coroutine by its string name.
		StartCoroutine("OnAllCorrect");
	}

	/// <summary>
	/// 演出：レイド中間での高速化
	/// </summary>
	public void ShowFastCorrect()
	{

		StartCoroutine("OnShowCorrect");
	}

	private IEnumerator OnShowCorrect()
	{
		// Destroys any effect still playing, so repeated calls leave only the newest one.
		if( m_fastCorrectObj != null )
		{
			GameObject.Destroy( m_fastCorrectObj );
			m_fastCorrectObj = null;
		}

		m_fastCorrectObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_txt_fast_answer"));
		m_fastCorrectObj.transform.parent = transform;
		m_fastCorrectObj.transform.localPosition = Vector3.zero;
		m_fastCorrectObj.transform.localScale = Vector3.one;

		// アニメーションがはける時継続
		Animation anim = m_fastCorrectObj.GetComponentInChildren<Animation>();
		// Polls once per frame until the effect's animation stops, then destroys the effect and
		// clears the field.
		while( anim.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}

		GameObject.Destroy( m_fastCorrectObj  );
		m_fastCorrectObj = null;
	}

	public void SetActiveWaittingMember( bool enabled )
	{
		if( m_waitMember == null )
		{
			return;
		}

		// Skips SetActive when the state already matches.
		if( m_waitMember.activeSelf == enabled )
		{
			return;
		}

		m_waitMember.SetActive( enabled );
	}

	// 演出：早押し用演出
	public void ShowSingleCorrect()
	{
		StartCoroutine("OnSingleCorrect");
	}

	// room shoutRoot
	public Transform GetRoomShoutLocator(int index)
	{
		// An index at or past the array length, or a null array, returns null instead of throwing.
		if (roomShoutRoot == null || roomShoutRoot.Length <= index)
		{
			return null;
		}
		return roomShoutRoot[index];
	}
	
	// room stampRoot
	public Transform GetRoomStampLocator(int index)
	{
		if (roomStampRoot == null || roomStampRoot.Length <= index)
		{
			return null;
		}
		return roomStampRoot[index];
	}

	public void SetEmotionLayer(string layer)
	{
		if (null == m_coop2PEmo)
		{
			return;
		}

		// Applies the layer to the whole emotion hierarchy and passes it on to
		// PhoneTypeAdjustManager as well.
		Utils.SetLayerChildren(m_coop2PEmo.gameObject, layer);
		PhoneTypeAdjustManager.GetInstance().SetUnderFillInBlankLayer(layer);
	}

	public void SetEmotionMode(Coop2PShoutData.Type type)
	{
		// Closes the current window, then re-initializes it for the new type with the stored
		// callback and the same 190 value that Init uses.
		m_coop2PEmo.ForceClose();
		m_coop2PEmo.Init(shoutDelegate, type, 190f);
	}

	public void EnableEmoWindow(bool isEnable)
	{
		m_coop2PEmo.EnableEmoWindow(isEnable);
	}

	void OnDestroy()
	{
		// Resets the fill-in-blank position in PhoneTypeAdjustManager when this UI is destroyed.
		PhoneTypeAdjustManager.GetInstance().ResetFillInBlankPosToCurrent();
	}

	public void SetQuestEmotionPos()
	{
	}

	public void SetResultEmotionPos()
	{
	}
}
