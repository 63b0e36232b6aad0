/*
 * Drives an info panel with a background root, a leader character and point, reward and rank
 * displays. Initialize saves the local transforms that later in-animations return to, so it must
 * run before any out-animation collapses them. SetInfo finds the player's team by id, fills the
 * displays and can snap the panel out at once. StartIn and StartOut set State.Moving and rely on
 * iTween oncomplete callbacks to reach In or Out. The immediate variants skip the tweens and set
 * the state directly. Tapping the character picks a voice key, bounces it, and locks taps out for
 * a while after enough taps build up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DieEventHQInfo : MonoBehaviour {
	#region 定数宣言
	public enum State {
		None = 0,
		In,
		Moving,
		Out,
	}

	/// <summary>
	/// OnPushGM switches to the angry key, starts a 2 s lockout and resets the counter once the
	/// weighted tap count reaches this value.
	/// </summary>
	const int GM_TAP_THREASHOLD = 20;
	#endregion // 定数宣言

	#region プロパティ宣言
	/// <summary>
	/// True only between a non-immediate StartIn or StartOut and its iTween completion callback.
	/// </summary>
	public bool IsMoving { get { return (m_state == State.Moving); } }
	#endregion // プロパティ宣言

	#region ローカルクラス宣言 //////////////////////////////////
	// 元の情報
	struct OriginalTrans {
		public Vector3 pos;
		public Vector3 scale;

		/// <summary>
		/// Captures local position and scale, which matches the islocal tweens that restore them.
		/// </summary>
		public void Set( Transform trans ) {
			pos = trans.localPosition;
			scale = trans.localScale;
		}
	}
	#endregion // ローカルクラス宣言 ////////////////////////////

	#region 変数宣言
	[SerializeField] private GameObject m_moveRoot;
	[SerializeField] private exSprite m_rankIcon;
	[SerializeField] private exSprite m_rankSuffix;
	[SerializeField] private exSprite m_rankNoEntry;
	[SerializeField] private Renderer m_charaRenderer;
	[SerializeField] private GameObject m_charaAnimRoot;
	[SerializeField] private exSpriteFont m_order;
	[SerializeField] private GuildEventRankCtrl m_rankCtrl;
	[SerializeField] private exSpriteFont m_totalPt;
	[SerializeField] private exSpriteFont m_nextPt;
	[SerializeField] private exSprite m_nextRewardIcon;
	[SerializeField] private exSpriteFont m_nextRewardText;
	[SerializeField] private GameObject m_nextRewardRoot;
	[SerializeField] private GameObject m_completeRewardRoot;
	/// <summary>
	/// StartIn gives the background 30% of this time and the character 40%, with the character
	/// delayed by 30%. For example, 0.5 gives a 0.15 s background tween and a 0.2 s character tween
	/// starting at 0.15 s, so In is reached at 0.35 s.
	/// </summary>
	[SerializeField] private float m_inSec = 0.5f;
	/// <summary>
	/// The character fade takes 40% of this time, and the background collapse takes 40% after a 30%
	/// delay. With 0.5, State.Out arrives at 0.15 + 0.2 = 0.35 s.
	/// </summary>
	[SerializeField] private float m_outSec = 0.5f;

	// チーム情報
	DieEventTeamData m_teamInfo;

	// 状態
	State m_state = State.None;

	ResizeCamera m_resizeCamera;

	// 元の情報
	OriginalTrans m_orgBgTrans = new OriginalTrans();
	OriginalTrans m_orgCharaTrans = new OriginalTrans();


	List<EX2D_Button> m_buttonList = null;

	/// <summary>
	/// Each tap adds 1 plus the random voice index (0..2), so the threshold of 20 is reached after
	/// 7 to 20 taps.
	/// </summary>
	int gmTapCount = 0;
	/// <summary>
	/// Measured in realtimeSinceStartup, so the lockout keeps counting even when Time.timeScale is
	/// 0.
	/// </summary>
	float nextTapEnableTime;
	#endregion // 変数宣言

	#region メソッド定義
	/// <summary>
	/// Call this before any StartOut: capturing after the background is scaled to (1,0,1) would
	/// make that the scale StartIn restores.
	/// </summary>
	public void Initialize() {
		// 元情報
		m_orgBgTrans.Set( m_moveRoot.transform );
		m_orgCharaTrans.Set( m_charaAnimRoot.transform );

		// ボタンリスト
		m_buttonList = new List<EX2D_Button>();
		EX2D_Button[] btnArr = this.GetComponentsInChildren< EX2D_Button >();
		if( btnArr != null ) {
			m_buttonList.AddRange( btnArr );
		}
	}

	public void SetInfo( DieEventHQData evData, Texture2D leaderTex, bool isDefaultOut ) {
		if( evData == null ) {
			return;
		}

		// Cleared first so that a team id missing from teamList stops the method before any
		// display is touched.
		m_teamInfo = null;
		foreach( DieEventTeamData info in evData.teamList ) {
			if( evData.teamId == info.id ) {
				m_teamInfo = info;
				break;
			}
		}
		if( m_teamInfo == null ) {
			return;
		}

		// ポイント
		if( m_rankCtrl != null && evData.personalInfo != null ) {
			m_rankCtrl.initialize( (int)evData.personalInfo.totalScore, GuildEventRankCtrl.Align.ALIGN_RIGHT, 0.4f, -1, true );
		}

		SetPersonalInfo( evData.personalInfo );
		SetTeamInfo( m_teamInfo );
		if( m_charaRenderer != null ) {
			m_charaRenderer.material.mainTexture = leaderTex;
			m_charaRenderer.gameObject.SetActive( (leaderTex != null) );
		}

		// The immediate out sets character alpha to 0 and background Y scale to 0, then sets
		// State.Out with no tween.
		if( isDefaultOut ) {
			StartOut( isImmediate: true );
		}
	}

	void SetPersonalInfo( DieEventHQData.PersonalInfo info ) {
		if( info == null ) {
			return;
		}

		if( m_totalPt != null ) {
			m_totalPt.text = info.totalScore.ToString();
		}
		if( m_nextPt != null ) {
			m_nextPt.text = info.nextPoint.ToString();
		}

		string iconName = Utils.GetRewardIconSpriteName( info.rewardType );
		// An empty icon name shows the complete-reward root in place of the next-reward root.
		bool isCompleteReward = string.IsNullOrEmpty(iconName);
		if( m_nextRewardIcon != null && m_nextRewardText != null ) {
			if( string.IsNullOrEmpty( iconName ) ) {
				m_nextRewardIcon.gameObject.SetActive( false );
				m_nextRewardText.gameObject.SetActive( false );
			}
			else {
				m_nextRewardIcon.gameObject.SetActive( true );
				int index = m_nextRewardIcon.atlas.GetIndexByName( iconName );
				m_nextRewardIcon.SetSprite( m_nextRewardIcon.atlas, index, false );
				if( ! string.IsNullOrEmpty( info.rewardText ) ) {
					Vector3 trans = Vector3.zero;
					// EXP and COSTUP icons are shifted by (-0.7, 2.1) when reward text exists. The
					// shift is added to the current position rather than assigned.
					switch( (Consts.REWARD_DISP_TYPE)info.rewardType ) {
					case Consts.REWARD_DISP_TYPE.EXP:
					case Consts.REWARD_DISP_TYPE.COSTUP:
						trans.x = -0.7f; trans.y = 2.1f;
						break;

					default:
						break;
					}
					m_nextRewardIcon.gameObject.transform.localPosition += trans;
				}

				m_nextRewardText.gameObject.SetActive( true );
				m_nextRewardText.text = info.rewardText;
			}
		}
		if( m_nextRewardRoot != null ) {
			m_nextRewardRoot.SetActive( !isCompleteReward );
		}
		if( m_completeRewardRoot != null ) {
			m_completeRewardRoot.SetActive( isCompleteReward );
		}

		// 順位
		bool isRankIn = (info.rank > 0);
		// A rank of 0 or below counts as unranked, so the suffix hides and the no-entry icon
		// shows.
		if( m_rankSuffix != null ) {
			m_rankSuffix.gameObject.SetActive( isRankIn );
		}
		// 圏外アイコン
		if( m_rankNoEntry != null ) {
			m_rankNoEntry.gameObject.SetActive( !isRankIn );
		}
	}

	void SetTeamInfo( DieEventTeamData teamInfo ) {
		if( teamInfo == null ) {
			return;
		}

		if( teamInfo.rank <= 3 ) {
			if( m_rankIcon != null ) {
				// アイコン
				int index = m_rankIcon.atlas.GetIndexByName( "logo_juni" + teamInfo.rank.ToString( "00" ) );
				m_rankIcon.SetSprite( m_rankIcon.atlas, index, false );
				m_rankIcon.Commit();
			}
		}
		else {
			// チームランクが１、２、３位以外ならアイコンは無しにする
			m_rankIcon.gameObject.SetActive( false );
		}
	}

	void OnDestroy() {
	}
	#endregion // メソッド定義

	void OnPushGM( EX2D_Button button ) {
		// Restoring the rest scale before the lockout check makes a tap that lands mid-bounce
		// start from the normal size.
		m_charaAnimRoot.transform.localScale = m_orgCharaTrans.scale;

		if( nextTapEnableTime > Time.realtimeSinceStartup ) {
			// まだタップ後の強制停止時間が満了していないので何もしない
			return;
		}

		// Stops every tween on the character root, including a running in-slide, so that bounces
		// do not stack.
		iTween.Stop( m_charaAnimRoot );

		string[] voiceKeyArr = new string[] {
			PvnOlyConsts.VOICE_KEYS.TAP_01,
			PvnOlyConsts.VOICE_KEYS.TAP_02,
			PvnOlyConsts.VOICE_KEYS.TAP_03,
		};
		// The integer Range excludes the max, so offset is 0..2 and always indexes the array.
		int offset = UnityEngine.Random.Range( 0, voiceKeyArr.Length );
		gmTapCount += 1 + offset;
		// For example, a count of 18 with offset 2 becomes 21, which is angry. That sets a 2 s
		// lockout, and the count resets to 0 below.
		bool isAngry = (gmTapCount >= GM_TAP_THREASHOLD);
		string key = isAngry ? PvnOlyConsts.VOICE_KEYS.ANGRY : voiceKeyArr[offset];
		SoundManager sm = EL_Singleton< SoundManager >.GetInstance();
		sm.StopVoice();

		if( isAngry ) {
			// タップ不能時間を設ける
			nextTapEnableTime = Time.realtimeSinceStartup + 2.0f;
		}
		else {
			// The bounce grows to 105% over 0.1 s, then a second tween delayed 0.1 s returns to
			// the rest scale.
			iTween.ScaleTo( m_charaAnimRoot,
							iTween.Hash(
								"scale", m_orgCharaTrans.scale + (m_orgCharaTrans.scale * 0.05f),
								"islocal", true,
								"time", 0.1f,
								"easetype", iTween.EaseType.easeOutCirc ) );
			iTween.ScaleTo( m_charaAnimRoot,
							iTween.Hash(
								"scale", m_orgCharaTrans.scale,
								"islocal", true,
								"time", 0.1f,
								"delay", 0.1f,
								"easetype", iTween.EaseType.easeInCirc ) );
		}

		if( gmTapCount >= GM_TAP_THREASHOLD ) {
			gmTapCount = 0;
		}
	}

	/// <summary>
	/// インアニメ開始
	/// </summary>
	/// <param name="isImmediate">遷移アニメを中断して、即座にアニメ終了させるか。</param>
	public void StartIn( bool isImmediate = false ) {
		// Snaps everything to rest and sets In, even when the panel is already In.
		if( isImmediate ) {
			StartBgIn( 0, 0 );
			StartCharaIn( 0 );
			OnEndIn();
		}
		else {
			// Only In is guarded, so a call during Moving restarts the tweens.
			if( m_state == State.In ) {
				return;
			}

			StartBgIn( m_inSec*0.3f, 0 );
			StartCharaIn( m_inSec*0.4f, m_inSec*0.3f );
			m_state = State.Moving;
		}
	}
	void OnEndIn() {
		m_state = State.In;
	}

	void StartBgIn( float sec, float delay=0 ) {
		iTween.MoveTo( m_moveRoot,
					   iTween.Hash(
							"position", m_orgBgTrans.pos,
							"islocal", true,
							"time", sec,
							"delay", delay,
							"easetype", iTween.EaseType.easeOutCubic ) );
		iTween.ScaleTo( m_moveRoot,
						iTween.Hash(
							"scale", m_orgBgTrans.scale,
							"isLocal", true,
							"time", sec,
							"delay", delay,
							"easetype", iTween.EaseType.easeOutCubic ) );
	}

	/// <summary>
	/// With sec &lt;= 0 the character snaps to rest at full alpha. Otherwise it starts 32 units
	/// left and slides back while fading in, and the fade's oncomplete sets State.In.
	/// </summary>
	void StartCharaIn( float sec, float delay=0 ) {
		if( sec <= 0 ) {
			m_charaAnimRoot.gameObject.transform.localPosition = m_orgCharaTrans.pos;
			m_charaAnimRoot.gameObject.transform.localScale = m_orgCharaTrans.scale;

			SetCharaAlpha( 1 );
			return;
		}

		// 逆算して開始点を求める
		m_charaAnimRoot.gameObject.transform.localPosition = new Vector3( m_orgCharaTrans.pos.x - 32, m_orgCharaTrans.pos.y, m_orgCharaTrans.pos.z );

		iTween.MoveTo( m_charaAnimRoot,
					   iTween.Hash(
							"x", m_orgCharaTrans.pos.x,
							"islocal", true,
							"time", sec,
							"delay", delay,
							"easetype", iTween.EaseType.easeOutCubic ) );

		SetCharaAlpha( 0.0f );
		// iTween calls SetCharaAlpha and OnEndIn by name on this GameObject, so renaming either
		// one breaks the animation without a compile error.
		iTween.ValueTo( this.gameObject,
						iTween.Hash(
							"from", 0.0f,
							"to", 1.0f,
							"time", sec,
							"delay", delay,
							"onupdate", "SetCharaAlpha",
							"onupdatetarget", this.gameObject,
							"oncomplete", "OnEndIn",
							"oncompletetarget", this.gameObject,
							"easetype", iTween.EaseType.easeOutCubic ) );
	}

	/// <summary>
	/// アウトアニメ開始
	/// </summary>
	/// <param name="isImmediate">遷移アニメを中断して、即座にアニメ終了させるか。</param>
	public void StartOut( bool isImmediate = false ) {
		if( isImmediate ) {
			StartCharaOut( 0.0f, 0 );
			StartBgOut( 0, 0 );
			OnEndOut();
		}
		else {
			// Only Out is guarded, so a call during Moving restarts the tweens.
			if( m_state == State.Out ) {
				return;
			}

			StartCharaOut( m_outSec*0.4f, 0 );
			StartBgOut( m_outSec*0.4f, m_outSec*0.3f );
			m_state = State.Moving;
		}
	}
	void OnEndOut() {
		m_state = State.Out;
	}

	/// <summary>
	/// Collapses the background's Y scale to 0. Its oncomplete is the only way a non-immediate out
	/// reaches State.Out.
	/// </summary>
	void StartBgOut( float sec, float delay=0 ) {
		Vector3 afterScale = new Vector3( 1,0,1 );
		if( sec <= 0 ) {
			m_moveRoot.transform.localScale = afterScale;
			return;
		}

		iTween.ScaleTo( m_moveRoot,
						iTween.Hash(
							"scale", afterScale,
							"isLocal", true,
							"time", sec,
							"delay", delay,
							"easetype", iTween.EaseType.linear,
							"oncomplete", "OnEndOut",
							"oncompletetarget", this.gameObject ) );
	}

	/// <summary>
	/// Has no completion callback, so the state change depends on StartBgOut, which ends later.
	/// </summary>
	void StartCharaOut( float sec, float delay=0 ) {
		if( sec <= 0 ) {
			SetCharaAlpha( 0 );
			return;
		}

		iTween.ValueTo( this.gameObject,
						iTween.Hash(
							"from", 1.0f,
							"to", 0.0f,
							"time", sec,
							"delay", delay,
							"onupdate", "SetCharaAlpha",
							"onupdatetarget", this.gameObject,
							"easetype", iTween.EaseType.easeOutCubic ) );
	}

	void SetCharaAlpha( float val ) {
		// Unity's .material returns this renderer's own instance, so alpha changes affect only
		// this character.
		Material mat = m_charaRenderer.material;
		if( mat != null ) {
			mat.color = new Color( mat.color.r, mat.color.g, mat.color.b, val );
		}
	}

	void SetSpriteAlpha( exSprite spr, float val ) {
		if( spr == null ) {
			return;
		}

		// Keeps the RGB values and replaces only the alpha. A null sprite is ignored.
		spr.color = new Color( spr.color.r, spr.color.g, spr.color.b, val );
	}
}
