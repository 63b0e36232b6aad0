using UnityEngine;
using System;

/// <summary>
/// 討伐（マルチ）バトルのUI（感情表現・スタンプ・ジャンル選択タイマー・スタン・リタイア）
/// </summary>
public class RaidBattleUI : RaidBattleUIBase {

	/// <summary>
	/// Emotion and stamp bubbles both pass this base and per-member offset to m_shoutCtrl, so they
	/// share one layout.
	/// </summary>
	private static readonly Vector3 SHOUT_BASE_POS = new Vector3( -150.0f, 100.0f, 0.0f );	// 1人目のふき出しの位置
	private static readonly Vector3 SHOUT_OFFSET = Vector3.down * 90.0f;						// メンバーごとのずれ

	[SerializeField]
	private RaidShoutCtrl m_shoutCtrl;
	[SerializeField]
	private RaidGenreSelectTimerCtrl m_genreSelectTimer;
	[SerializeField]
	private RaidStunTextAnim m_attackChanceText;
	[SerializeField]
	private GameObject m_partyRoot;
	[SerializeField]
	private exSpriteFont m_waitMemberText;

	private RaidEmoCtrl m_raidEmo;
	private Action<int, int> m_stampAction;
	/// <summary>
	/// Set when the retire dialog opens and blocks a second one. Cleared on a non-YES answer, by
	/// ResetRetireFlag, or by DestroyRetireDialog.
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
	/// The genre timer starts hidden and becomes visible only when UpdateGenreSelectTimer or
	/// SetActiveGenreSelectTimer(true) is called.
	/// </summary>
	public void Awake()
	{
		// タイマーは初期状態では非表示
		m_genreSelectTimer.gameObject.SetActive(false);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="enemyCount">敵の数</param>
	/// <param name="_emoAction">感情表現を押した時</param>
	/// <param name="_stampAction">スタンプを押した時（スタンプID, 種類）</param>
	public void Init( int enemyCount, Action<int> _emoAction, Action<int, int> _stampAction )
	{
		base.Init( enemyCount );

		// 感情表現
		m_raidEmo = ((GameObject)Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/RaidEmoCtrl_New" ) ) ).GetComponent<RaidEmoCtrl>();
		m_raidEmo.transform.parent = transform;
		m_raidEmo.transform.localScale = Vector3.one;
		m_raidEmo.transform.localPosition = new Vector3( 0.0f, 0.0f, -240.0f );
		m_raidEmo.Init( _emoAction, null, RaidShoutData.Type.BATTLE_SHOUT_TOP, RaidEmoCtrl.WINDOW_TYPE.MAIN );
		// Kept so InitializeStampUI can replace it later and hand it to the emo controller.
		m_stampAction = _stampAction;
	}

	/// <summary>
	/// スタンプ初期化
	/// </summary>
	public void InitializeStampUI( Action<int, int> _stampAction, RaidShoutNewLocalData newShoutData )
	{
		m_stampAction = _stampAction;
		m_raidEmo.InitializeStampController( m_stampAction, newShoutData );
	}

	/// <summary>
	/// 感情表現のふき出し
	/// </summary>
	/// <param name="no">メンバー番号</param>
	public void SetShout( int no, int index )
	{
		m_shoutCtrl.Add( no, index, SHOUT_BASE_POS, SHOUT_OFFSET );
	}

	/// <summary>
	/// スタンプのふき出し
	/// </summary>
	public void SetShoutNew( int no, int shoutID, int shoutType )
	{
		m_shoutCtrl.AddShoutNewObj( no, shoutType, shoutID, SHOUT_BASE_POS, SHOUT_OFFSET );
	}

	/// <summary>
	/// 感情表現の強制クローズ.
	/// </summary>
	public override void ForceCloseEmo()
	{
		if ( m_raidEmo != null )
		{
			m_raidEmo.ForceClose();
		}
	}

	/// <summary>
	/// 感情表現コントローラ取得.
	/// </summary>
	public override RaidEmoCtrl GetRaidComCtrl()
	{
		return m_raidEmo;
	}

	/// <summary>
	/// 感情表現の強制オープン/クローズ.
	/// </summary>
	public override void ForceOpenOldShout( bool isOpen )
	{
		if ( m_raidEmo == null )
		{
			return;
		}
		if ( isOpen )
		{
			m_raidEmo.ForceOpen();
		}
		else
		{
			m_raidEmo.ForceClose();
		}
	}

	/// <summary>
	/// 感情表現の表示.
	/// </summary>
	public override void SetActiveEmo( bool isActive )
	{
		// The activeSelf check means repeated calls with the same value do nothing.
		if ( m_raidEmo != null && m_raidEmo.gameObject.activeSelf != isActive )
		{
			m_raidEmo.gameObject.SetActive( isActive );
		}
	}

	/// <summary>
	/// パーティリストの出し入れ
	/// </summary>
	public override void MovePartyList( bool isAppear )
	{
		// Finishes any running tween first, so a quick in/out toggle starts from the previous
		// target instead of mid-move.
		iTween.Complete( m_partyRoot );
		// Shown at x 23 and hidden at x 600. y stays 84, in local space, over 0.5 seconds.
		Vector3 pos = isAppear ? new Vector3( 23.0f, 84.0f, 0.0f ) : new Vector3( 600.0f, 84.0f, 0.0f );
		iTween.MoveTo( m_partyRoot, iTween.Hash( "position", pos, "islocal", true, "time", 0.5f ) );
	}

	/// <summary>
	/// 他のメンバー待ちの表示
	/// </summary>
	public override void ShowWaitMember( bool isShow )
	{
		if ( m_waitMemberText.gameObject.activeSelf != isShow )
		{
			m_waitMemberText.gameObject.SetActive( isShow );
		}
	}

	public void InitEnemyStunValue( int index, int stunValue, int maxStunValue )
	{
		GetEnemyUI( index ).InitStunValue( stunValue, maxStunValue );
	}

	/// <summary>
	/// スタン状態の表示
	/// </summary>
	/// <param name="isReconnectInit">再接続の復元か（演出しない）</param>
	public void SetStunMode( int index, bool isStun, bool isReconnectInit )
	{
		GetEnemyUI( index ).SetStunMode( isStun );
		// A reconnect restore shows the stun state without the attack chance animation.
		if ( isStun && !isReconnectInit )
		{
			ShowAttackChanceTextAnimation();
		}
	}

	/// <summary>
	/// 「アタックチャンス」の演出
	/// </summary>
	public void ShowAttackChanceTextAnimation()
	{
		m_attackChanceText.ShowTextAnimation();
	}

	/// <summary>
	/// ジャンル選択用タイマーの更新.
	/// </summary>
	public void UpdateGenreSelectTimer( float time )
	{
		SetActiveGenreSelectTimer( true );
		m_genreSelectTimer.UpdateTimer( time );
	}

	/// <summary>
	/// ジャンル選択用タイマーのアクティブ設定 ※同じアクティブ設定の時は処理しません.
	/// </summary>
	public override void SetActiveGenreSelectTimer( bool isActive )
	{
		if ( m_genreSelectTimer.gameObject.activeSelf != isActive )
		{
			m_genreSelectTimer.gameObject.SetActive( isActive );
		}
	}

	/// <summary>
	/// ゲームを諦める
	/// </summary>
	private void OnRaidRetirePressed( EX2D_Button button )
	{
		// Presses are ignored while a dialog from an earlier press is still open.
		if ( m_isShowRetire )
		{
			return;
		}
		m_isShowRetire = true;

		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, GameString.GetString("RETIRE_MENU_HEAD"), GameString.GetString("RETIRE_MENU_STR1") );
		DialogManager.GetInstance().SetAutoDestroy( true );
		DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( int result ) =>
		{
			// Only YES retires, and the flag then stays set. Any other result clears the flag so
			// the button works again.
			if ( result == DialogManager.RESULT_YES )
			{
				QuizManager.GetInstance().RetireRaidBattle();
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
		// DestroyAll runs only if this class opened the dialog and the manager exists. The flag is
		// reset either way.
		if ( m_isShowRetire && DialogManager.GetInstance() )
		{
			DialogManager.GetInstance().DestroyAll();
		}
		ResetRetireFlag();
	}
}
