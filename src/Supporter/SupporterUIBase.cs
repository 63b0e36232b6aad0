using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 味方の援軍(Supporter)のUIの親クラス: ルールボタンと発動までの残りターン.
/// (UnSupporterUIBase と同じ作り)
/// </summary>
public class SupporterUIBase : MonoBehaviour
{
	protected EX2D_Button m_ruleButton;
	protected exSprite m_ruleButtonSprite;
	protected exSpriteFont m_turnFont;

	protected bool m_isMove = false;

	protected string m_rulePageUrl = string.Empty;

	protected List< Supporter > m_supporterList = new List< Supporter >();

	protected static readonly string BUNDLE_BUTTON_NAME = "Button";
	protected static readonly string BUNDLE_TURN_NUM_NAME = "TurnNum";

	protected void Awake()
	{
		Initialized();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected void Initialized()
	{
		GameObject probattleSkillButton = GameObjectExtension.FindChildWithAll( gameObject, BUNDLE_BUTTON_NAME, true );
		if( probattleSkillButton != null )
		{
			m_ruleButton = probattleSkillButton.GetComponent<EX2D_Button>();
			m_ruleButtonSprite = probattleSkillButton.GetComponent<exSprite>();
		}
		
		// 回数表示用フォントの取得
		GameObject reinforcementTurnnum = GameObjectExtension.FindChildWithAll( gameObject, BUNDLE_TURN_NUM_NAME, true );
		if( reinforcementTurnnum != null )
		{
			m_turnFont = reinforcementTurnnum.GetComponent<exSpriteFont>();
		}

		GameManager gameMng = EL_Singleton< GameManager >.GetInstance();
		if( gameMng != null )
		{
			QuestStepData nowStepQuestData = gameMng.GetCurrentQuestStepData();
			if( nowStepQuestData != null )
			{
				m_rulePageUrl = nowStepQuestData.eventInfo.rulePageUrl;
			}
		}

		if( m_ruleButton != null )
		{
			m_ruleButton.ButtonEnable = !string.IsNullOrEmpty( m_rulePageUrl );
		}
	}

	/// <summary>
	/// ボタンを押した際の反応
	/// </summary>
	protected void OnPressedStartingButton()
	{
		if( m_isMove )
		{
			m_isMove = false;
			return;
		}

		if ( EL_Singleton< QuizManager >.GetInstance() == null ) return;
		if ( EL_Singleton< DeckManager >.GetInstance() == null ) return;
		
		QuizManager.State state = EL_Singleton< QuizManager >.GetInstance().GetState();
		
		switch ( state )
		{
		case QuizManager.State.Quiz:
		case QuizManager.State.GenreSelect:
			if( IsExistSupporterList() == false )
			{
				//一応２回目で確認
				m_supporterList = EL_Singleton< DeckManager >.GetInstance().GetSupporterList();
			}

			if( IsExistSupporterList() == false )
			{
				return;
			}

			SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
			if( soundManager != null )
			{
				soundManager.PlaySE( SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			}

			//途中にジャンル選択パネルで「いいえ」押された場合
			if( EL_Singleton< QuizManager >.GetInstance().GetState() != QuizManager.State.GenreSelect )
			{
				return;
			}

			Object.Instantiate( Resources.Load( "Prefabs/System/Notification" ) );
			EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + m_rulePageUrl, GameString.GetString( "PVN_EV_RULE" ), true );

			break;
		}
	}

	private bool IsExistSupporterList()
	{
		if( m_supporterList == null || m_supporterList.Count <= 0 )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 回数表示用フォントに回数をセット
	/// </summary>
	/// <param name="turn"></param>
	public void SetDisplayTurn( int turn )
	{
		if( m_turnFont == null )
		{
			return;
		}
		
		int displayTurn = turn;
		displayTurn = Mathf.Clamp( displayTurn , 0 , 99 );
		m_turnFont.text = displayTurn.ToString();
	}
	
	/// <summary>
	/// 回数表示コンポーネントをイージングで拡大
	/// </summary>
	public void PlayTurnUIScaleUpAnim()
	{
		if ( m_turnFont == null )
		{
			return;
		}

		iTween.ScaleTo( m_turnFont.gameObject, iTween.Hash(
			"x" , 2f,
			"y" , 2f,
			"time" , 0.2f,
			"oncomplete" , "CompleteTurnUIScaleUpAnim",
			"oncompletetarget" , this.gameObject,
			"easetype" , iTween.EaseType.easeInQuad
			));
	}

	private void CompleteTurnUIScaleUpAnim()
	{
		if ( m_turnFont == null )
		{
			return;
		}

		iTween.ScaleTo( m_turnFont.gameObject, iTween.Hash(
			"x" , 1f,
			"y" , 1f,
			"time" , 0.2f,
			"easetype" , iTween.EaseType.easeInQuad
			));
	}
}
