/*
 * Animates a result panel for the PvN mode. Open copies the before and after data, fills the
 * texts, the point gauge and the reward widgets, then plays the first SimpleITween group. Each
 * OnOpen...Complete handler plays the next group by id, so the panel runs through header, rank,
 * params, a gauge tween, an optional rank-change effect with a second gauge tween against the new
 * rank's bounds, the rewards, and finally the close button. The total_point fields hold the gauge
 * state that the iTween callbacks update as values move. OnPressedOK leads to Close, which invokes
 * the caller's delegate.
 */
using UnityEngine;

public class PvnResultFinal : MonoBehaviour
{
	// ガテージアニメ速度.

	public delegate void OnCloseCompleteDelegate();
	/// <summary>
	/// Seconds that each gauge tween in OpenGuageMove runs.
	/// </summary>
	private const float GUAGE_TIME = 1.0f;

	[SerializeField] SysFontText text_title;
	[SerializeField] SysFontText text_rank;
	[SerializeField] SysFontText text_rank_new;
	[SerializeField] GameObject obj_rank_particle;
	[SerializeField] exSprite icon_order;
	[SerializeField] exSpriteFont text_order;
	[SerializeField] exSpriteFont text_point_up;
	[SerializeField] exSpriteFont text_point_down;
	[SerializeField] exSpriteFont text_next;
	[SerializeField] exSpriteBorder icon_guage_bar;
	[SerializeField] GameObject obj_reward_particle;
	[SerializeField] SysFontText text_reward;
	[SerializeField] GameObject text_reward_none;
	[SerializeField] exSprite icon_reward_rank;
	[SerializeField] exSprite icon_reward_present;
	[SerializeField] Animation obj_rank_effect;
	[SerializeField] GameObject obj_rank_effect_up;
	[SerializeField] GameObject obj_rank_effect_down;
	public bool isDbgAutoPlay = false;

	/// <summary>
	/// Full width of the gauge bar, captured in Open before the bar is first shrunk; every later
	/// width is this value times a 0-1 fraction.
	/// </summary>
	private float guage_width;
	/// <summary>
	/// Rank change as after minus before. A positive value gets the up effect and jingle, a
	/// negative one the down effect and NG sound, and the value stays set so the reward sound
	/// checks can read it later.
	/// </summary>
	private int rank_move_num = 0;
	/// <summary>
	/// Working copy of rank_move_num that OnOpenNewRankComplete clears, so the second pass through
	/// OnOpenGuageMoveComplete goes to the rewards instead of replaying the rank effect.
	/// </summary>
	private int rank_move_num_temp = 0;
	private GuildPvN.REWARD_TYPE reward_type;

	private PvnUserResultData pvnUserResultData;
	private PvnData bfPvnData;
	private PvnData afPvnData;
	private int rankPoint;
	private QuestManager.QuestResult pvnResult;


	/// <summary>
	/// Gauge values in battle points. Min and max come from the current rank's upBattlePoint and
	/// nextBattlePoint, and a negative max means top rank. Now is the score before this match, new
	/// is the score after it, and tmp is the value the gauge currently shows.
	/// </summary>
	private int total_point_max;
	private int total_point_min;
	private int total_point_now;
	private int total_point_new;
	private int total_point_tmp;

	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	public enum STATE
	{
		MAIN, CLOSE
	}
	/// <summary>
	/// Starts as MAIN, the first enum value; OnPressedOK moves it to CLOSE.
	/// </summary>
	private STATE state;
	void Start ()
	{
		// Particles stay off until a rank rise or a ranked reward turns them on.
		obj_rank_particle.SetActive (false);
		obj_reward_particle.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	//	結果をパネルに流し込む
	public void Open( PvnUserResultData _pvnUserResultData, PvnData _bfPvnData, PvnData _afPvnData, int _rankPoint,
		QuestManager.QuestResult _pvnResult, QuestManager.LoseType _loseType, OnCloseCompleteDelegate handle = null )
	{
		pvnUserResultData		= _pvnUserResultData;
		bfPvnData				= _bfPvnData;
		afPvnData				= _afPvnData;
		rankPoint				= _rankPoint;
		pvnResult				= _pvnResult;
		onCloseCompleteDelegate = handle;

		//	ポイント遷移のデータをシュミレーション
		total_point_max		= bfPvnData.nextBattlePoint;
		total_point_min		= bfPvnData.upBattlePoint;
		// The score before the match is recovered by subtracting this match's battle points; for
		// example, rankPoint 230 with a gain of 50 gives 180.
		total_point_now		= rankPoint - pvnUserResultData.rewardData.battlePoint;
		total_point_new		= rankPoint;
		total_point_tmp		= total_point_now;

		//	位置変動エフェクト
		rank_move_num		= ( pvnUserResultData.afPvnRank - pvnUserResultData.bfPvnRank );
		rank_move_num_temp	= rank_move_num;
		// Only the effect matching the direction is active; with no change both stay off and the
		// rank effect is never played.
		obj_rank_effect_up.SetActive( rank_move_num > 0 );
		obj_rank_effect_down.SetActive( rank_move_num < 0 );
		//	初期非表示
		obj_rank_effect.gameObject.SetActive( false );
		obj_rank_effect.playAutomatically	= false;
		
		//	ランク表記
		text_title.Text		= bfPvnData.title;
		text_rank.Text		= bfPvnData.name;
		text_rank_new.Text	= afPvnData.name;
		// The new rank name stays hidden until OnOpenRankMoveComplete reveals it.
		text_rank_new.renderer.enabled		= false;

		//	順位
		switch( _pvnResult )
		{
		// Only this result counts as a placed finish; every other result value is shown as a
		// retirement.
		case QuestManager.QuestResult.WIN_LOSE_CHECK:
			//	順位勝利
			//	前回の順位が3位以下は描画しない
			if( pvnUserResultData.order <= 3 )
			{
				//	前の順位のスプライト
				icon_order.SetSprite( icon_order.atlas, icon_order.atlas.GetIndexByName( "logo_juni0" + pvnUserResultData.order.ToString() ), false );
				icon_order.Commit();
				icon_order.gameObject.SetActive( false );
				text_order.gameObject.SetActive( false );
			}
			else
			{
				icon_order.gameObject.SetActive( false );
				text_order.text		= string.Format( GameString.GetString( "RESULT_ORDER" ), pvnUserResultData.order );
				text_order.Commit();
			}
			break;
		default:
			//	リタイア
			icon_order.gameObject.SetActive( false );
			text_order.text		= GameString.GetString( "PVN_RESULT_RETIRE" );
			text_order.Commit();
			break;
		}

		//	増減ポイント
		if( pvnUserResultData.rewardData.battlePoint >= 0 )
		{
			//	増加
			text_point_up.text	= pvnUserResultData.rewardData.battlePoint.ToString();
			text_point_up.Commit();
			text_point_down.gameObject.SetActive(false);
		}
		else
		{
			//	減少
			text_point_down.text	= pvnUserResultData.rewardData.battlePoint.ToString();
			text_point_down.Commit();
			text_point_up.gameObject.SetActive(false);
		}

		//	次のランクまで
		if( total_point_max < 0 )
		{
			//	最高ランク
			text_next.text	= "0";
		}
		else
		{
			text_next.text	= ( total_point_max - total_point_tmp ).ToString();
		}
		text_next.Commit();

		//	ガージの長さ
		guage_width			= icon_guage_bar.width;
		float guage_01		= CalcGuage01( total_point_now, total_point_min, total_point_max );
		icon_guage_bar.width	= guage_width * guage_01;
		icon_guage_bar.Commit();

		//	報酬
		reward_type			= GuildPvN.CheckRewardData( pvnUserResultData.rewardData );
		// ApplyRewardData fills the reward text and present icon; their visibility is set just
		// below from reward_type.
		GuildPvN.ApplyRewardData( reward_type, pvnUserResultData.rewardData, text_reward, icon_reward_present );
		//	順位勝利
		if( _pvnResult == QuestManager.QuestResult.WIN_LOSE_CHECK && pvnUserResultData.order <= 3 )
		{
			icon_reward_rank.gameObject.SetActive(reward_type != GuildPvN.REWARD_TYPE.NONE);
			icon_reward_rank.SetSprite( icon_reward_rank.atlas, icon_reward_rank.atlas.GetIndexByName( "logo_juni0" + pvnUserResultData.order.ToString() ), false );
			icon_reward_rank.Commit();
		}
		// The rank reward icon stays hidden until OnOpenGuageMoveComplete turns it on for a placed
		// win that has a reward.
		icon_reward_rank.gameObject.SetActive(false);
		text_reward.gameObject.SetActive(reward_type != GuildPvN.REWARD_TYPE.NONE);
		icon_reward_present.gameObject.SetActive(reward_type != GuildPvN.REWARD_TYPE.NONE);
		text_reward_none.SetActive(reward_type == GuildPvN.REWARD_TYPE.NONE);

		//	演出開始
		Open( "RankHeader" );
	}
	//	タイトル
	private void Open( string id )
	{
		// Plays every child SimpleITween whose id matches, so several tweens can share one group.
		SimpleITween[] pvnResultLists	= GetComponentsInChildren< SimpleITween >();
		foreach( SimpleITween pvnResultList in pvnResultLists )
		{
			if( pvnResultList.id == id )
			{
				pvnResultList.Play();
			}
		}
	}
	//	ヘッダーの開き終わり
	private void OnOpenRankHeaderComplete()
	{
		//	ランクを開く
		Open( "Rank" );
	}
	//	ランクの表示終わり
	private void OnOpenRankComplete()
	{
		//	順位の開式
		Open( "ParamHeader" );
	}
	//	順位の開式終わり
	private void OnOpenParamHeaderComplete()
	{
		//	アイコンを表示
		if( pvnUserResultData.order <= 3 && pvnResult == QuestManager.QuestResult.WIN_LOSE_CHECK )
		{
			icon_order.gameObject.SetActive( true );
		}
		//	順位の表示
		Open( "Param" );
	}
	//	順位の表示終わり
	private void OnOpenParamComplete()
	{
		//	ガージ最高ランクなら表記しない
		if( total_point_max < 0 )
		{
			//	ガージの移動終わり
			OnOpenGuageMoveComplete();
		}
		else
		{
			OpenGuageMove();
		}
	}
	//	ガージの移動
	private void OpenGuageMove()
	{
		//	値の上下を対応
		int total_point_end = Mathf.Clamp( total_point_new, total_point_min, total_point_max );

		// iTween sends each interpolated value to the onupdate method on this GameObject and calls
		// the oncomplete method at the end.
		iTween.ValueTo( gameObject, iTween.Hash(
		                                        "from", total_point_tmp,
		                                        "to", total_point_end,
		                                        "time", GUAGE_TIME,
		                                        "onupdate", "OnOpenGuageMoveUpdate",
		                                        "oncomplete", "OnOpenGuageMoveComplete" ) );
	}
	//	ガージの移動
	private void OnOpenGuageMoveUpdate( float param )
	{
		// Truncated to int so the next-rank text shows whole points.
		total_point_tmp		= (int)param;
		//	ガージの長さ
		float guage_01		= CalcGuage01( param, total_point_min, total_point_max );
		icon_guage_bar.width	= guage_width * guage_01;
		icon_guage_bar.Commit();
		//	次のランクポイント
		int next_point	= total_point_max - total_point_tmp <= 0 ? 0 : total_point_max - total_point_tmp;
		text_next.text	= next_point.ToString();
		text_next.Commit();
	}
	//	ガージ移動終わり
	private void OnOpenGuageMoveComplete()
	{
		//	順位変動があるか
		if( rank_move_num_temp == 0 )
		{
			//	報酬があるか
			if( reward_type == GuildPvN.REWARD_TYPE.NONE )
			{
				Open( "CloseButton" );
			}
			else
			{
				//	順位勝利は順位報酬の演出
				if( pvnUserResultData.order <= 3 && pvnResult == QuestManager.QuestResult.WIN_LOSE_CHECK )
				{
					//	順位報酬
					icon_reward_rank.gameObject.SetActive(true);
					// A placed win first plays the rank reward group; OnOpenRewardOrderComplete
					// then plays the normal reward.
					Open( "RewardOrder" );
				}
				else
				{
					//	通常の報酬
					Open( "Reward" );
					// When the rank rose, the rank-up jingle has already played, so the reward
					// sound is skipped.
					if( rank_move_num <= 0 )
					{
						//	順位勝利：SE順位 or 報酬
						bool isRankWin = ( pvnResult == QuestManager.QuestResult.WIN_LOSE_CHECK && !( pvnUserResultData.order > 3 ) );
						SoundManager.GetInstance().PlaySE( isRankWin ? SoundManager.SE.GuildRankResult : SoundManager.SE.GuildRewardResult
						                                  ,-1,false,false,false, OneShotSE.SE_TYPE.NORMAL );
					}
				}
			}
		}
		else
		{
			//	位置変動を開く
			obj_rank_effect.gameObject.SetActive( true );
			obj_rank_effect.Play();
			// A 0.75-second timer with no visible update; its completion shows the new rank name
			// after the effect animation has been playing.
			iTween.ValueTo( gameObject, iTween.Hash(
			                                        "from", 0,
			                                        "to", 1,
			                                        "time", 0.75f,
			                                        "onupdate", "dummy",
			                                        "oncomplete", "OnOpenRankMoveComplete" ) );
			//	サウンドチェック
			if( rank_move_num > 0 )
			{
				//	上昇
				SoundManager.GetInstance().PlayJingle( SoundManager.JINGLE.GuildRankUp );
			}
			else
			{
				//	下降
				SoundManager.GetInstance().PlaySE( SoundManager.SE.NG,-1,false,false,false, OneShotSE.SE_TYPE.NORMAL );
			}
		}
	}
	//	順位移動終わり
	private void OnOpenRankMoveComplete()
	{
		text_rank_new.renderer.enabled	= true;
		//	順位を開く
		Open( "NewRank" );
	}
	//	新ランク表示終わり
	private void OnOpenNewRankComplete()
	{
		//	新ランク名を備考
		text_rank.Text	= afPvnData.name;
		text_rank_new.renderer.enabled	= false;
		//	パーティクル
		if( rank_move_num > 0 )
		{
			// Particles play only for a rise.
			obj_rank_particle.SetActive( true );
		}
		//	ループ防止
		rank_move_num_temp	= 0;
		//	次ランクポイントの書き換え
		total_point_max	= afPvnData.nextBattlePoint;
		// The gauge is rebased on the new rank's bounds and runs again from where the first pass
		// stopped. For example, moving from range 100-200 to 200-300 with 230 points, it goes from
		// 200 to 230, ending 30% filled with 70 to next.
		total_point_min	= afPvnData.upBattlePoint;
		//	ゲージ移動を再度行う
		OpenGuageMove();
	}
	//	順位報酬の表示終わり
	private void OnOpenRewardOrderComplete()
	{
		// Reached only after the ranked reward group, so these particles mark a ranked reward.
		obj_reward_particle.SetActive(true);
		//	追加報酬の演出を開く
		Open( "Reward" );
		if( rank_move_num <= 0 )
		{
			//	順位勝利：SE順位 or 報酬
			bool isRankWin	= ( pvnResult == QuestManager.QuestResult.WIN_LOSE_CHECK && !( pvnUserResultData.order > 3 ) );
			SoundManager.GetInstance().PlaySE( isRankWin ? SoundManager.SE.GuildRankResult : SoundManager.SE.GuildRewardResult
			                                  ,-1,false,false,false, OneShotSE.SE_TYPE.NORMAL );
		}
	}
	//	通常の報酬の開式が終わり
	private void OnOpenRewardComplete()
	{
		//	報酬受取の演出を開く
		Open( "RewardGet" );
	}
	//	報酬受取の開式が終わり
	private void OnOpenRewardGetComplete()
	{
		//	ボタンを押せるように
		Open( "CloseButton" );
	}
	//	ボタンを押せるように
	private void OnOpenCloseButtonComplete()
	{
	}
	//	ガージの長さを計算する
	private float CalcGuage01( float _point_tmp, float _point_min, float _point_max )
	{
		// Returns the covered fraction of the range clamped to 0-1, for example 180 in 100-200
		// gives 0.8. An empty or inverted range (max <= min) yields 0.
		float gage_tmp	= _point_tmp - _point_min;
		float gage_max	= _point_max - _point_min;
		return Mathf.Clamp( ( gage_max <= 0 ? 0 : gage_tmp / gage_max ), 0, 1 );
	}

	//	ボタンを押したら
	public void Close ()
	{
		OnCloseComplete ();
	}
	//	リザルトを終える
	private void OnCloseComplete()
	{
		// Without a delegate, closing has no further effect.
		if (onCloseCompleteDelegate != null)
			onCloseCompleteDelegate ();
	}
	//	終了検査
	private void OnPressedOK( EX2D_Button button )
	{
		// After the first press state stays CLOSE, so repeated presses neither play the sound nor
		// close again.
		if( state != STATE.MAIN )
		{
			return;
		}
		
		//	選択音
		SoundManager.GetInstance().PlaySE( SoundManager.SE.Decide,-1,false,false,false, OneShotSE.SE_TYPE.NORMAL );
		
		state	= STATE.CLOSE;
		Close();
	}
}
