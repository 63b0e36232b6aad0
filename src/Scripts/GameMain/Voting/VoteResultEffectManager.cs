/*
 * Plays the vote-result sequence as a chain of states, each run as a coroutine named after its
 * STATE value: a talk before, the ranking effect, a talk after, then idle. Setup must be called
 * first; StartFirstAction then requests BeforeTalk, and each coroutine ends by choosing the next
 * state, which Update applies on a later frame. An input blocker is on during each step, and a
 * failed effect download jumps straight back to Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 投票結果を更新するマネージャ
/// </summary>
public class VoteEffectManager : MonoBehaviour {

	public enum STATE {
		None,
		Idle,
		BeforeTalk,
		ResultEffect,
		AfterTalk
	}

	[SerializeField]
	private GameObject m_inputBlocker;

	[SerializeField]
	private exSprite m_fadeBoard;

	[SerializeField]
	private VoteResult m_voteResult;
	
	private STATE m_state;
	private STATE m_nextState;

	public bool IsIdle {
		get {
			// A change that has been requested but not yet applied counts as busy.
			return m_state == STATE.Idle && m_nextState == STATE.Idle;
		}
	}

	public void Setup()
	{
		m_state = STATE.None;
		m_nextState = STATE.Idle;
	}

	public void StartFirstAction()
	{
		// Accepted only before the first Update or when fully idle, so a running sequence is not
		// restarted.
		if( m_state != STATE.None && !this.IsIdle )
			return;
		m_nextState = STATE.BeforeTalk;
	}

	private void Update()
	{
		if( m_state != m_nextState )
		{
			// Coroutines are stopped and started by the state's name, so each state needs a
			// coroutine method with exactly that name; None has none and is never the next state.
			var oldState = Enum.GetName( typeof(STATE), m_state );
			var newState = Enum.GetName( typeof(STATE), m_nextState );
			if( oldState != null )
				StopCoroutine( oldState );
			if( newState != null )
				StartCoroutine( newState );

			m_state = m_nextState;
		}
	}

	private IEnumerator Idle()
	{
		// Yields forever so the Idle coroutine lives until Update stops it.
		for( ; ; ) {
			yield return 0;
		}
	}

	private IEnumerator BeforeTalk()
	{
		m_inputBlocker.SetActive( true );
		var talkData = EL_Singleton<GameManager>.GetInstance().VoteEvData.contestInfo.talkData;
		if( talkData != null ) {
			yield return StartCoroutine( PlayTalkStory(gameObject, talkData.images_1, talkData.sounds_1, talkData.ses_1, talkData.script_1) );
		}
		m_inputBlocker.SetActive( false );
		ChangeState( STATE.ResultEffect );
	}

	private IEnumerator ResultEffect()
	{
		ResourceHolder resHolder = null;
		m_inputBlocker.SetActive( true );

		UnityEngine.Object bundleRes = null;
		// A bundle kept from an earlier run is reused; otherwise the stage's bundle is downloaded,
		// and the loop below waits for the callback.
		if ( m_voteResult.BundleRes != null ) {
			bundleRes = m_voteResult.BundleRes;
		} else {
			// バンドルの用意
			StageData stageData = EL_Singleton<GameManager>.GetInstance().SpecialStageData;
			Dictionary<string, int> nameVersionPair = new Dictionary<string, int>();
			nameVersionPair.Add( stageData.assetName, 1 );
			
			bool isEnd = false;
			VoteUtils.StartDownloadEffectActAssetBundle(
				nameVersionPair,
				loadedResourceList =>{
					var finalEff = "voevm_" + stageData.assetName;
					// Any failure leaves bundleRes null, and finally still sets isEnd so the wait
					// ends.
					try {
						PvnOlyUtils.ValidateAssetBundleWithException( finalEff, loadedResourceList );
						resHolder = loadedResourceList[finalEff];
						bundleRes = resHolder.Resource;
						if ( m_voteResult != null && m_voteResult.BundleRes == null ) {
							m_voteResult.BundleRes = bundleRes;
						}
					}
					catch( Exception ) {
					}
					finally {
						isEnd = true;
					}
				}
			);
			while( !isEnd ) {
				yield return 0;
			}

			// Without the effect, the sequence returns to Idle and skips AfterTalk.
			if( bundleRes == null ) {
				m_inputBlocker.SetActive( false );
				ChangeState( STATE.Idle );
				yield break;
			}
		}

		// 順位の演出
		GameObject obj = null;
		if( m_voteResult.VoteResultEffect == null ) {
			obj = (GameObject)Instantiate( bundleRes );
			Transform trans = obj.transform;
			trans.parent = gameObject.transform;
			trans.localPosition = Vector3.zero;
		} else {
			obj = m_voteResult.VoteResultEffect;
		}
		obj.SetActive( true );
		OverrideRenderQueue renderQueueCtrl = obj.AddComponent<OverrideRenderQueue>();
		renderQueueCtrl.IsRecursive = true;
		renderQueueCtrl.RenderQueue = 4000;	// 文字の背景版が3000のため、OneShotSEの3900より前面に出るように
		obj.AddComponent<VoteResultEffAudioCtrl>();
		{
			bool isEnd = false;
			AnimationBundleController ctrl = obj.AddComponent<AnimationBundleController>();
			ctrl.Play(
				delegate
				{
					isEnd = true;
				}
			);
			// Waits until the animation's completion callback fires.
			while( !isEnd ) {
				yield return 0;
			}
		}
		// ポップアップ表示の終了
		Destroy( obj );
		// リソースの破棄
		if( resHolder != null ) {
			resHolder.Dispose();
		}

		m_inputBlocker.SetActive( false );
		ChangeState( STATE.AfterTalk );
	}

	private IEnumerator AfterTalk()
	{
		m_inputBlocker.SetActive( true );

		var talkData = EL_Singleton<GameManager>.GetInstance().VoteEvData.contestInfo.talkData;
		if( talkData != null ) {
			yield return StartCoroutine( PlayTalkStory(gameObject, talkData.images_2, talkData.sounds_2, talkData.ses_2, talkData.script_2) );
		}

		// 画面を暗転して
		yield return StartCoroutine( Fade( true, 0.3f ) );

		// 結果を表示して
		m_voteResult.ResultElement.SetActive( true );
		m_voteResult.PlayRankAppearAnime();

		// 画面を表示する
		yield return StartCoroutine( Fade( false, 0.3f ) );
		m_inputBlocker.SetActive( false );
		m_voteResult.ShowRankingTitle();
		ChangeState( STATE.Idle );
	}

	private void ChangeState( STATE state )
	{
		m_nextState = state;
	}

	private IEnumerator PlayTalkStory( GameObject owner, string imgs, string sounds, string ses, string script )
	{
		if( string.IsNullOrEmpty( script ) ) {
			yield break;
		}
		// トーク中に終わったBGMでロビーの曲が変わってしまうのを防ぐ
		int lastBgmIndex = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex;

		bool isEnd = false;
		// Images, then sounds, then the talk are awaited one after another; if no talk object is
		// made, the talk is skipped.
		TalkStoryUtil.DownloadImages( imgs, textures => { isEnd=true; } );
		while( !isEnd ) {
			yield return 0;
		}
		isEnd = false;
		TalkStoryUtil.DownloadSounds(
			sounds,
			ses,
			() => {
				isEnd = true;
			}
		);
		while( !isEnd ) {
			yield return 0;
		}
		GameObject talkObj = TalkStoryUtil.GenTalkObject( owner );
		if( talkObj != null ) {
			isEnd = false;
			TalkStoryUtil.StartTalk(
				owner,
				script,
				() => {
					isEnd=true;
				},
				true
			);
			while( !isEnd ) {
				yield return 0;
			}
		}

		if ( EL_Singleton<SoundManager>.GetInstance().LastBgmIndex != lastBgmIndex ) {
			EL_Singleton<SoundManager>.GetInstance().PlayBgm( (SoundManager.BGM)lastBgmIndex );
		}
	}

	private IEnumerator Fade( bool toBlack, float sec )
	{
		if( m_fadeBoard == null ) {
			yield break;
		}

		float s = 0;
		float ratio = 0;
		Color orgColor = m_fadeBoard.color;
		Color calcColor = orgColor;
		while( s < sec ) {
			ratio = s/sec;
			// Alpha moves linearly between 0 and 0.5: when fading in over 0.3 s, at 0.15 s the
			// ratio is 0.5 and alpha is 0.25.
			calcColor.a = 0.5f*( toBlack ? ratio : (1f - ratio) );
			m_fadeBoard.color = calcColor;
			s += Time.deltaTime;
			yield return 0;
		}
		// The loop can end short of the target, so the final alpha is set exactly.
		calcColor.a = toBlack ? 0.5f : 0f;
		m_fadeBoard.color = calcColor;
	}
}
