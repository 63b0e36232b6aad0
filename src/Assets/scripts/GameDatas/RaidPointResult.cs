/*
 * Runs a raid point result screen. Initialize fills the point labels, the medal badges and the
 * reward gauge from a DefenceDamageRankingData, and requests the banner images. show then starts
 * ManageAnimation, which polls every 0.05 s and steps the STATE machine from IN_POINT through
 * COUNTUP_POINT, IN_GAUGE, REWARD and EVENT_INFO to FINISH. iTween callbacks count up the earned
 * and total points. In REWARD, GaugeUp and NextGaugeUp take turns, crossing one rewardList
 * threshold per round, and OnSkip jumps either phase to its final values. Initialize must run
 * before show, and Destroy frees the downloaded banner textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidPointResult : MonoBehaviour
{
	enum AnimType
	{
		IN_POINT,
		IN_GAUGE,
		IN_OK,
	}

	enum STATE
	{
		PRE,
		IN_POINT,
		COUNTUP_POINT,
		IN_GAUGE,
		REWARD,
		EVENT_INFO,
		FINISH,
	}

	/// <summary>
	/// This scale goes to both the earned-point display and UpdatePTTextPosition, so the unit label
	/// stays lined up with the digits.
	/// </summary>
	private const float GET_POINT_SCALE = 0.9f;

	/// <summary>
	/// Clip names are indexed by (int)AnimType, so this order must match the enum.
	/// </summary>
	private string[] AnimName = new string[]{
		"DF_resultPt_ani01",
		"DF_resultPt_ani02",
		"DF_resultPt_ani03",
	};

	[SerializeField] Animation m_anim;
	[SerializeField] GameObject m_banner;

	[SerializeField] exSpriteFont m_basePt;
	[SerializeField] exSpriteFont m_teamPt;
	[SerializeField] SysFontText m_teamPer;
	[SerializeField] exSpriteFont m_quickAnswerPt;
	[SerializeField] SysFontText m_quickAnswerRankingText;
	[SerializeField] exSpriteFont m_mvpPt;
	[SerializeField] GameObject m_medalAnchor;
	[SerializeField] exSpriteFont m_totalPt;

	[SerializeField] exSpriteFont m_nextRewardPt;
	[SerializeField] exSpriteBorder m_gaugeIn;
	[SerializeField] exSprite m_nextRewardObj;
	[SerializeField] exSpriteFont m_nextRewardText;
	[SerializeField] GameObject m_complete;
	[SerializeField] GameObject m_nextRewardField;

	[SerializeField] SysFontText m_endTimeText;
	[SerializeField] SysFontText m_restTimeText;

	[SerializeField] GuildEventRankCtrl m_getPoint;
	[SerializeField] GameObject m_getPointUnit;

	[SerializeField] Animation m_flagAnim;

	private System.Action m_onButtonOK;
	private DefenceDamageRankingData m_rankingData;

	/// <summary>
	/// The total before this battle, which is totalPoint minus getPoint.
	/// </summary>
	private int m_beforePoint;
	/// <summary>
	/// The start value of the next total-point tween; NextGaugeUp moves it to each threshold the
	/// gauge reaches.
	/// </summary>
	private int m_countUpPoint;
	private int m_targetPoint;
	/// <summary>
	/// The index of the rewardList entry whose band the gauge is filling now.
	/// </summary>
	private int m_rewardListIdx;
	private int m_nextRewardPointValue;

	private GameObject m_rewardGetGaugeEffect;
	private GameObject m_itemGetBanner;

	private Texture2D m_resultBannerTexture;
	private Texture2D m_rewardBannerTexture;

	/// <summary>
	/// OnSkip sets these, so each phase can be skipped once; ManageAnimation and GaugeUp check them
	/// so that no new tween starts after a skip.
	/// </summary>
	private bool isSkipPoint;
	private bool isSkipReward;

	private STATE m_state = STATE.PRE;
	/// <summary>
	/// Tells SkipState which phase was skipped.
	/// </summary>
	private STATE m_skipState;
	private int m_getPointValue;
	/// <summary>
	/// Set by the iTween oncomplete of the earned-point count-up; COUNTUP_POINT waits for it.
	/// </summary>
	private bool m_finishCountUpGetPt;

	public void Initialize( System.Action _onButtonOK, DefenceDamageRankingData _rankingData )
	{
		m_onButtonOK = _onButtonOK;
		m_rankingData = _rankingData;

		m_endTimeText.Text = m_rankingData.endDate;
		m_restTimeText.Text = GameString.GetString( "RAID_EV_END" );

		int myRank = 0;
		int myRewardBits = 0;
		// Finds the local player's ranking row. For each row it scans raid members from last to
		// first, skips CPU and non-matching IDs, and stops at the first match flagged isMe. If
		// there is no match, myRank and myRewardBits stay 0.
		if( EL_Singleton<RaidManager>.GetInstance() != null )
		{
			List<RaidManager.RaidMemberCtrlData> orderedMemberList;
			if( EL_Singleton<GameManager>.GetInstance().IsNormalDefender() )
			{
				orderedMemberList = EL_Singleton<RaidManager>.GetInstance().OrderByNumber();
			}
			else
			{
				orderedMemberList = EL_Singleton<RaidManager>.GetInstance().OrderByPoint();
			}

			bool isFound = false;
			int memberCount = orderedMemberList.Count;
			int rankingMemberCount = m_rankingData.rankingList.Count;
			for( int rankingPlayerIdx = 0; rankingPlayerIdx < rankingMemberCount; ++rankingPlayerIdx )
			{
				for( int raidMemberIdx = memberCount-1; 0 <= raidMemberIdx; --raidMemberIdx )
				{
					if( orderedMemberList[raidMemberIdx].memberID == 0 )
					{	// CPUは無視
						continue;
					}

					if( m_rankingData.rankingList[rankingPlayerIdx].memberID != orderedMemberList[raidMemberIdx].memberID )
					{	// 違う人だったらスキップ
						continue;
					}

					if( orderedMemberList[raidMemberIdx].isMe )
					{
						myRank = m_rankingData.rankingList[rankingPlayerIdx].ranking;
						myRewardBits = m_rankingData.rankingList[rankingPlayerIdx].rewardBits;
						isFound = true;
						break;
					}
				}

				if( isFound )
				{
					break;
				}
			}
		}

		// メダル表示
		List<DefenceDamageRankingData.RewardBit> rewardBits = DefenceDamageRankingData.GetRewardBitsList( myRewardBits );

		// Badges step 50 units in x and -3 in z, so the third badge (i = 2) sits at (100, 0, -6).
		int i = 0;
		foreach( DefenceDamageRankingData.RewardBit rewardBit in rewardBits )
		{
			GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/RaidBattle/eff_get_mvpicon2") );
			obj.transform.parent = m_medalAnchor.transform;
			obj.transform.localScale = Vector3.one;
			RaidResultRankingBadge badgeCtrl = obj.GetComponent<RaidResultRankingBadge>();
			badgeCtrl.Initialize( rewardBit, i );
			obj.transform.localPosition = new Vector3(i * 50.0f, 0, i * -3);
			badgeCtrl.DisableLight();
			badgeCtrl.DisableStar();
			++i;
		}

		m_basePt.text = m_rankingData.basePoint.ToString();
		m_teamPt.text = m_rankingData.teamPoint.ToString();
		m_quickAnswerPt.text = m_rankingData.quickAnswerPoint.ToString();
		// A rank of 0 means no row was found, so the ranking label is cleared.
		if( myRank != 0 )
		{
			m_quickAnswerRankingText.Text = string.Format( GameString.GetString("PVN_ORDER"), myRank );
		}
		else
		{
			m_quickAnswerRankingText.Text = string.Empty;
		}
		m_mvpPt.text = m_rankingData.mvpPoint.ToString();
		m_teamPer.Text = m_rankingData.teamAccuracyRate + "%";

		int getPoint = m_rankingData.getPoint;
		// The display starts at 0, and the real earned value is kept in m_getPointValue for the
		// count-up tween.
		m_getPoint.initialize( 0, GuildEventRankCtrl.Align.ALIGN_CENTER, GET_POINT_SCALE, -1, true );
		UpdatePTTextPosition( 0 );
		m_getPointValue = getPoint;

		// For example, totalPoint 1200 and getPoint 300 give a starting total of 900.
		m_beforePoint = m_rankingData.totalPoint - m_rankingData.getPoint;
		m_countUpPoint = m_beforePoint;
		m_totalPt.text = m_beforePoint.ToString();
		m_rewardListIdx = 0;
		if( m_rankingData.rewardList.Count > 0 )
		{
			// The gauge fill is the progress inside the first reward band. With band 500–1000 and
			// a start of 900, it is 400/500 = 0.8; a start below the band gives a negative value,
			// which is clamped to 0.
			float last = m_beforePoint - m_rankingData.rewardList[m_rewardListIdx].beforePoint;
			float next = m_rankingData.rewardList[m_rewardListIdx].nextPoint - m_rankingData.rewardList[m_rewardListIdx].beforePoint;
			float xScale = last / next;
			if( xScale < 0.0f )
			{
				xScale = 0.0f;
			}
			UpdateRewardGauge( xScale );

			// Points still needed for the first threshold, for example 1000 − 900 = 100.
			m_nextRewardPointValue = m_rankingData.rewardList[m_rewardListIdx].nextPoint - m_beforePoint;
			m_nextRewardPt.text = m_nextRewardPointValue.ToString();
			UpdateNextRewardIcon( m_rankingData.rewardList[m_rewardListIdx] );
		}
		else
		{
			// With no reward entries the gauge shows full, and the completion marker replaces the
			// next-reward field.
			UpdateRewardGauge( 1.0f );
			m_nextRewardPt.text = "0";
			UpdateNextRewardIcon( null );
			m_complete.SetActive(true);
			m_nextRewardField.SetActive(false);
		}

		// The images are requested only when a ranking banner name exists; the same request also
		// fetches the reward banner.
		if( m_rankingData.rankingBannerImg != string.Empty )
		{
			loadPointResultBannerImage();
		}
		else
		{
			m_banner.SetActive(false);
		}
	}

	///////////////////////////////////////////////////////////
	//// load
	///////////////////////////////////////////////////////////
	private void loadPointResultBannerImage()
	{
		// Results come back in path order: index 0 is the result banner and index 1 is the reward
		// banner, which is later handed to RaidRewardGetBanner.
		string[] paths = new string[2];
		paths[0] = "/coopraid/banner/" + m_rankingData.rankingBannerImg + ".png";
		paths[1] = "/coopraid/banner/" + m_rankingData.rewardBannerImg + ".png";
		NetworkRequestManager.GetInstance().requestImagesByPath( paths, this.loadPointResultImgComplete, 0, false );
	}

	private void loadPointResultImgComplete( int result, Texture2D[] textureArray )
	{
		// On a negative result the error dialog appears. A dialog result of 0 switches to the
		// FATAL scene, and any other value retries the whole request.
		if( result < 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NetworkErrorType.RECONNECT_INITIAL,
				result,
				( int _result ) => {
					if( _result == 0 )
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					}
					else
					{
						loadPointResultBannerImage();
					}
				},
				0 );
			return;
		}

		// Both textures are kept in fields so that Destroy can free them.
		m_resultBannerTexture = textureArray[0];
		m_banner.renderer.material.mainTexture = textureArray[0];

		m_rewardBannerTexture = textureArray[1];
	}

	/// <summary>
	/// A null entry hides the reward text and icon. Otherwise the text is set, and the sprite
	/// changes only if the reward type maps to a non-empty sprite name.
	/// </summary>
	private void UpdateNextRewardIcon( DefenceDamageRankingData.RewardData data )
	{
		if( data != null )
		{
			m_nextRewardText.text = data.rewardText;
			string rewardType = Utils.GetRewardIconSpriteName( data.rewardType );
			if( !string.IsNullOrEmpty( rewardType ) )
			{
				m_nextRewardObj.SetSprite( m_nextRewardObj.atlas, m_nextRewardObj.atlas.GetIndexByName( rewardType ), false );
			}
		}
		else
		{
			m_nextRewardText.gameObject.SetActive( false );
			m_nextRewardObj.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Clears the banner material's texture before the callback runs, then nulls the callback so
	/// that repeated presses fire it only once.
	/// </summary>
	private void OnButtonOK( EX2D_Button btn )
	{
		if( m_onButtonOK != null )
		{
			m_banner.renderer.material.mainTexture = null;
			m_onButtonOK();
			m_onButtonOK = null;
		}
	}

	/// <summary>
	/// Coroutines are started by name because OnSkip stops them with StopCoroutine(string), which
	/// only stops coroutines started with a string.
	/// </summary>
	public void show()
	{
		m_state = STATE.IN_POINT;
		m_anim.Play( AnimName[(int)AnimType.IN_POINT] );
		m_finishCountUpGetPt = false;

		StartCoroutine("ManageAnimation");
		StartCoroutine("ManageInPointAnimationSound");

		// The looping flag clip is queued to follow whatever the flag animation is playing.
		m_flagAnim.CrossFadeQueued("RaidSceneRanking_hata_roop");
	}

	/// <summary>
	/// Sound timeline for the point phase. After the opening sounds it waits until the IN_POINT
	/// clip reaches 70%, the same point at which ManageAnimation starts the count-up, then plays
	/// four Set sounds 0.26 s apart.
	/// </summary>
	private IEnumerator ManageInPointAnimationSound()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Gacha , 5, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		yield return new WaitForSeconds(0.02f);
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Gacha , 5, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		yield return new WaitForSeconds(0.65f);
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.NewArea, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		while( m_anim[AnimName[(int)AnimType.IN_POINT]].normalizedTime < 0.7f )
		{
			yield return new WaitForSeconds(0.01f);
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Set, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		yield return new WaitForSeconds(0.26f);
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Set, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		yield return new WaitForSeconds(0.26f);
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Set, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		yield return new WaitForSeconds(0.26f);
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Set, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
	}

	/// <summary>
	/// In the point phase it snaps the clip to its end, disables the count-up tween on this object,
	/// shows the final earned value and stops the sounds. In the reward phase it disables the gauge
	/// and counter tweens, writes final values from the last reward entry, removes the effect and
	/// banner, and stops NextGaugeUp. SkipState then continues after 0.1 s.
	/// </summary>
	private void OnSkip()
	{
		if( m_state == STATE.IN_POINT || m_state == STATE.COUNTUP_POINT )
		{
			if( isSkipPoint == true ) return;
			isSkipPoint = true;
			m_skipState = STATE.IN_POINT;

			if( m_anim.IsPlaying( AnimName[(int)AnimType.IN_POINT] ) )
			{
				m_anim[AnimName[(int)AnimType.IN_POINT]].time = m_anim[AnimName[(int)AnimType.IN_POINT]].length;
			}

			// The earned-point tween lives on this gameObject, because ValueTo in ManageAnimation
			// targets it.
			if( gameObject.GetComponent<iTween>() )
			{
				gameObject.GetComponent<iTween>().enabled = false;
			}

			m_getPoint.setValue( m_getPointValue, GuildEventRankCtrl.Align.ALIGN_CENTER, GET_POINT_SCALE, -1 );
			UpdatePTTextPosition( m_getPointValue );
			StopCoroutine("ManageInPointAnimationSound");
			StartCoroutine("SkipState");
		}
		else if( m_state == STATE.IN_GAUGE || m_state == STATE.REWARD )
		{
			if( isSkipReward == true ) return;
			isSkipReward = true;
			m_skipState = STATE.IN_GAUGE;

			if( m_anim.IsPlaying( AnimName[(int)AnimType.IN_GAUGE] ) )
			{
				m_anim[AnimName[(int)AnimType.IN_GAUGE]].time = m_anim[AnimName[(int)AnimType.IN_GAUGE]].length;
			}

			if( m_totalPt.gameObject.GetComponent<iTween>() )
			{
				m_totalPt.gameObject.GetComponent<iTween>().enabled = false;
			}
			m_totalPt.text = m_rankingData.totalPoint.ToString();

			if( m_rankingData.rewardList.Count > 0 )
			{
				int lastIdx = m_rankingData.rewardList.Count - 1;

				if( m_gaugeIn.gameObject.GetComponent<iTween>() )
				{
					m_gaugeIn.gameObject.GetComponent<iTween>().enabled = false;
				}

				if( m_nextRewardPt.gameObject.GetComponent<iTween>() )
				{
					m_nextRewardPt.gameObject.GetComponent<iTween>().enabled = false;
				}

				// If the last threshold is still ahead, the remaining points and the partial fill
				// are shown. For example, with band 1000–2000 and a total of 1500, 500 points
				// remain and the gauge is 0.5. Otherwise the gauge shows full with 0 remaining.
				if( m_rankingData.rewardList[lastIdx].nextPoint > m_rankingData.totalPoint )
				{
					m_nextRewardPt.text = ( m_rankingData.rewardList[lastIdx].nextPoint - m_rankingData.totalPoint ).ToString();
					UpdateNextRewardIcon( m_rankingData.rewardList[lastIdx] );

					float last = m_rankingData.totalPoint - m_rankingData.rewardList[lastIdx].beforePoint;
					float next = m_rankingData.rewardList[lastIdx].nextPoint - m_rankingData.rewardList[lastIdx].beforePoint;
					UpdateRewardGauge( last/next );
				}
				else
				{
					m_nextRewardPt.text = "0";
					UpdateNextRewardIcon( null );
					UpdateRewardGauge(1.0f);
				}

				if( m_rewardGetGaugeEffect != null )
				{
					GameObject.Destroy( m_rewardGetGaugeEffect );
					m_rewardGetGaugeEffect = null;
				}

				if( m_itemGetBanner != null )
				{
					m_itemGetBanner.GetComponent<RaidRewardGetBanner>().Destroy();
					GameObject.Destroy( m_itemGetBanner );
					m_itemGetBanner = null;
				}

				StopCoroutine("NextGaugeUp");
			}
			StartCoroutine("SkipState");
		}
	}

	/// <summary>
	/// A point skip starts the gauge clip in IN_GAUGE, so the polling loop resumes from there. A
	/// reward skip goes straight to OnCompleteCountUpState.
	/// </summary>
	private IEnumerator SkipState()
	{
		yield return new WaitForSeconds(0.1f);
		if( m_skipState == STATE.IN_POINT )
		{
			m_anim.Play( AnimName[(int)AnimType.IN_GAUGE] );
			m_state = STATE.IN_GAUGE;
		}
		else if( m_skipState == STATE.IN_GAUGE )
		{
			OnCompleteCountUpState();
		}
	}

	/// <summary>
	/// The loop ends only after the OK clip, started on entering EVENT_INFO, stops playing.
	/// </summary>
	private IEnumerator ManageAnimation()
	{
		bool isPlaying = true;

		while( isPlaying )
		{
			yield return new WaitForSeconds(0.05f);

			switch( m_state )
			{
			case STATE.IN_POINT:
				// After a point skip, this keeps the count-up tween from starting; SkipState moves
				// the state instead.
				if( isSkipPoint == true ) break;
				if( m_anim[AnimName[(int)AnimType.IN_POINT]].normalizedTime >= 0.7f )
				{
					m_state = STATE.COUNTUP_POINT;
					iTween.ValueTo( gameObject, iTween.Hash( "from", 0, "to", m_getPointValue, "time", 1.3f,
														"onupdate", "OnGetPointCountUp",
														"onupdatetarget", gameObject,
														"oncomplete", "OnCompleteGetPointCountUp",
														"oncompletetarget", gameObject ) );
				}
				break;

			case STATE.COUNTUP_POINT:
				// Moves on only when the count-up tween has finished and the IN_POINT clip has
				// stopped.
				if( m_finishCountUpGetPt == true
					&& !m_anim.IsPlaying( AnimName[(int)AnimType.IN_POINT] ) )
				{
					m_anim.Play( AnimName[(int)AnimType.IN_GAUGE] );
					m_state = STATE.IN_GAUGE;
				}
				break;

			case STATE.IN_GAUGE:
				// When the gauge clip ends, control passes to GaugeUp, and from then on tween
				// callbacks and NextGaugeUp advance the state.
				if( !m_anim.IsPlaying( AnimName[(int)AnimType.IN_GAUGE] ) )
				{
					m_state = STATE.REWARD;
					GaugeUp();
				}
				break;

			case STATE.REWARD:
				// GaugeUp で進める
				break;

			case STATE.EVENT_INFO:
				if( !m_anim.IsPlaying( AnimName[(int)AnimType.IN_OK] ) )
				{
					m_state = STATE.FINISH;
					isPlaying = false;
				}
				break;

			case STATE.FINISH:
				break;
			}
		}
	}

	/// <summary>
	/// The tweened float is truncated to a whole number of points.
	/// </summary>
	private void OnGetPointCountUp( float _val )
	{
		int value = (int)_val;
		m_getPoint.setValue( value, GuildEventRankCtrl.Align.ALIGN_CENTER, GET_POINT_SCALE, -1 );
		UpdatePTTextPosition( value );
	}

	/// <summary>
	/// This works out to x = 36·digits + 40; for example, 3 digits give 108 + 40 = 148.
	/// </summary>
	private void UpdatePTTextPosition( int pt )
	{
		float x = ( pt.ToString().Length * -80.0f * GET_POINT_SCALE + ( ( pt.ToString().Length - 1) * 40 * GET_POINT_SCALE ) ) * -1.0f;
		x += 4.0f;
		Vector3 pos = m_getPointUnit.transform.localPosition;
		pos.x = x;
		m_getPointUnit.transform.localPosition = pos;
	}

	private void OnCompleteGetPointCountUp()
	{
		m_finishCountUpGetPt = true;
	}

	/// <summary>
	/// Runs one round per reward entry, animating the gauge, the total and the remaining-points
	/// counter together with the same duration.
	/// </summary>
	private void GaugeUp()
	{
		if( isSkipReward == true ) return;

		float duration = 0.0f;

		if( m_rankingData.rewardList.Count > 0 && m_rankingData.rewardList.Count > m_rewardListIdx )
		{
			// Total below this threshold: partial fill, ending in OnCompleteCountUpState. The
			// duration equals the fill distance, capped at 1 s, so going from 0.2 to 0.7 takes 0.5
			// s.
			if( m_rankingData.totalPoint < m_rankingData.rewardList[m_rewardListIdx].nextPoint )
			{
				float last = m_rankingData.totalPoint - m_rankingData.rewardList[m_rewardListIdx].beforePoint;
				float next = m_rankingData.rewardList[m_rewardListIdx].nextPoint - m_rankingData.rewardList[m_rewardListIdx].beforePoint;
				float toValue = last/next;

				duration = Mathf.Min( (toValue - m_gaugeIn.GetComponentInChildren<exSpriteBorder>().scale.x), 1.0f );
				iTween.ValueTo( m_gaugeIn.gameObject, iTween.Hash( "from", m_gaugeIn.GetComponentInChildren<exSpriteBorder>().scale.x, "to", toValue, "time", duration,
							"onupdate", "OnGaugeUp",
							"onupdatetarget", gameObject,
							"oncomplete", "OnCompleteCountUpState",
							"oncompletetarget", gameObject ) );
				iTween.ValueTo( m_totalPt.gameObject, iTween.Hash( "from", m_countUpPoint, "to", m_rankingData.totalPoint, "time", duration,
						"onupdate", "OnTotalPointCountUp",
						"onupdatetarget", gameObject ) );
				iTween.ValueTo( m_nextRewardPt.gameObject, iTween.Hash( "from", m_rankingData.rewardList[m_rewardListIdx].nextPoint - m_countUpPoint, "to", m_rankingData.rewardList[m_rewardListIdx].nextPoint - m_rankingData.totalPoint, "time", duration,
						"onupdate", "OnNextPointCountDown",
						"onupdatetarget", gameObject ) );
			}
			else
			{
				// Threshold reached: the gauge fills to 1, the total counts to the threshold and
				// the remainder counts to 0, then OnCompleteGaugeUpGetReward shows the reward.
				duration = Mathf.Min( (1.0f - m_gaugeIn.GetComponentInChildren<exSpriteBorder>().scale.x), 1.0f );
				iTween.ValueTo( m_gaugeIn.gameObject, iTween.Hash( "from", m_gaugeIn.GetComponentInChildren<exSpriteBorder>().scale.x, "to", 1.0f, "time", duration,
							"onupdate", "OnGaugeUp",
							"onupdatetarget", gameObject,
							"oncomplete", "OnCompleteGaugeUpGetReward",
							"oncompletetarget", gameObject ) );
				iTween.ValueTo( m_totalPt.gameObject, iTween.Hash( "from", m_countUpPoint, "to", m_rankingData.rewardList[m_rewardListIdx].nextPoint, "time", duration,
						"onupdate", "OnTotalPointCountUp",
						"onupdatetarget", gameObject ) );
				iTween.ValueTo( m_nextRewardPt.gameObject, iTween.Hash( "from", m_rankingData.rewardList[m_rewardListIdx].nextPoint - m_countUpPoint, "to", 0, "time", duration,
						"onupdate", "OnNextPointCountDown",
						"onupdatetarget", gameObject ) );
			}
		}
		else
		{
			// No entry left at this index: full gauge, and the rest of the total counts up at
			// 0.003 s per point, capped at 1 s; for example, 200 points take 0.6 s.
			m_gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(1.0f, 1.0f);
			m_gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
			m_nextRewardPt.text = "0";

			if( m_countUpPoint < m_rankingData.totalPoint )
			{
				iTween.ValueTo( m_totalPt.gameObject, iTween.Hash( "from", m_countUpPoint, "to", m_rankingData.totalPoint, "time", Mathf.Min( ((m_rankingData.totalPoint - m_countUpPoint) * 0.003f), 1.0f ),
						"onupdate", "OnTotalPointCountUp",
						"onupdatetarget", gameObject,
						"oncomplete", "OnCompleteCountUpState",
						"oncompletetarget", gameObject ) );
			}
			else
			{
				OnCompleteCountUpState();
			}
		}
	}

	private void UpdateRewardGauge( float xScale )
	{
		m_gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(xScale, 1.0f);
		m_gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
	}

	private void OnGaugeUp( float _val )
	{
		UpdateRewardGauge( _val );
	}

	/// <summary>
	/// Places the effect at a fixed local position under the parent, adds the item banner with the
	/// current entry and reward texture, then starts NextGaugeUp.
	/// </summary>
	private void OnCompleteGaugeUpGetReward()
	{
		m_rewardGetGaugeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico"));
		m_rewardGetGaugeEffect.transform.parent = transform.parent;
		Vector3 effectPos = m_rewardGetGaugeEffect.transform.localPosition;
		effectPos.x = 168.0f;
		effectPos.y = -142.0f;
		effectPos.z = -500.0f;
		m_rewardGetGaugeEffect.transform.localPosition = effectPos;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

		m_itemGetBanner = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/banner_DF_resultPt_ItemGet"));
		m_itemGetBanner.transform.parent = transform;
		m_itemGetBanner.GetComponent<RaidRewardGetBanner>().Initialize( m_rankingData.rewardList[m_rewardListIdx], m_rewardBannerTexture );

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

		StartCoroutine("NextGaugeUp");
	}

	/// <summary>
	/// After 0.9 s the icon switches to the next entry. After another 0.9 s the index advances, the
	/// gauge resets, the effect and banner are removed and GaugeUp runs again. The loop ends when
	/// the index passes the list or a threshold isn't reached.
	/// </summary>
	private IEnumerator NextGaugeUp()
	{
		yield return new WaitForSeconds(0.9f);
		if( m_rankingData.rewardList.Count > m_rewardListIdx + 1 )
		{
			UpdateNextRewardIcon( m_rankingData.rewardList[m_rewardListIdx + 1] );
		}
		else
		{
			UpdateNextRewardIcon( null );
		}
		yield return new WaitForSeconds(0.9f);

		// The next total count starts from the threshold just reached.
		m_countUpPoint = m_rankingData.rewardList[m_rewardListIdx].nextPoint;

		++m_rewardListIdx;
		if( m_rankingData.rewardList.Count > m_rewardListIdx )
		{
			// Shows the full width of the new band; for example, band 1000–2000 shows 1000.
			m_nextRewardPointValue = m_rankingData.rewardList[m_rewardListIdx].nextPoint - m_rankingData.rewardList[m_rewardListIdx].beforePoint;
			m_nextRewardPt.text = m_nextRewardPointValue.ToString();
			UpdateRewardGauge( 0.0f );
		}
		else
		{
			m_nextRewardPt.text = "0";
		}

		if( m_rewardGetGaugeEffect != null )
		{
			GameObject.Destroy( m_rewardGetGaugeEffect );
			m_rewardGetGaugeEffect = null;
		}

		if( m_itemGetBanner != null )
		{
			m_itemGetBanner.GetComponent<RaidRewardGetBanner>().Destroy();
			GameObject.Destroy( m_itemGetBanner );
			m_itemGetBanner = null;
		}

		GaugeUp();
	}

	/// <summary>
	/// True when the first threshold has been reached, meaning at least one reward was earned.
	/// </summary>
	private bool IsGotReward()
	{
		return ( m_rankingData.rewardList.Count > 0 )
				&& !( m_rankingData.rewardList[0].nextPoint > m_rankingData.totalPoint );
	}

	/// <summary>
	/// Shows the completion marker once the last threshold is reached. If any reward was earned it
	/// opens the dialog first; otherwise it plays the OK clip right away.
	/// </summary>
	private void OnCompleteCountUpState()
	{
		if( 0 < m_rankingData.rewardList.Count
			&& m_rankingData.rewardList[m_rankingData.rewardList.Count - 1].nextPoint <= m_rankingData.totalPoint )
		{
			m_complete.SetActive(true);
			m_nextRewardField.SetActive(false);
		}

		if( IsGotReward() )
		{
			ShowRewardGetDialog();
		}
		else
		{
			m_anim.Play( AnimName[(int)AnimType.IN_OK] );
			m_state = STATE.EVENT_INFO;
		}
	}

	private void OnTotalPointCountUp( float _val )
	{
		int value = (int)_val;
		m_totalPt.text = value.ToString();
	}

	private void OnNextPointCountDown( float _val )
	{
		int value = (int)_val;
		m_nextRewardPt.text = value.ToString();
	}

	private void ShowRewardGetDialog()
	{
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.Type.ALERT_CONFIRM, string.Empty, GameString.GetString("RAID_REWARD_CONFIRM") );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		// Closing the dialog plays the OK clip and enters EVENT_INFO, where ManageAnimation waits
		// for that clip to end.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
			m_anim.Play( AnimName[(int)AnimType.IN_OK] );
			m_state = STATE.EVENT_INFO;
		});

		GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
		effectObj.transform.position = new Vector3(0, 2000, -580);

		EL_Singleton<SoundManager>.GetInstance().PlayJingle( SoundManager.JINGLE.GuildRankUp, false );
	}

	/// <summary>
	/// Here Destroy(texture) binds to the inherited static Object.Destroy, not to this
	/// parameterless method.
	/// </summary>
	public void Destroy()
	{
		if( m_resultBannerTexture != null )
		{
			Destroy( m_resultBannerTexture );
			m_resultBannerTexture = null;
		}

		if( m_rewardBannerTexture != null )
		{
			Destroy( m_rewardBannerTexture );
			m_rewardBannerTexture = null;
		}
	}
}
