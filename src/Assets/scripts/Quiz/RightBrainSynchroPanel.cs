/*
 * Runs a four-button timed quiz that builds up synchro points and sets a counter-attack damage.
 * Awake loads a hit/miss effect prefab once, and Setup stores the quiz data, lays out the answer
 * buttons on a grid and initializes them. Each answer spawns the effect at the chosen button. A
 * correct answer raises the combo count and adds synchro points, while a wrong one calls the
 * time-reduction callback. On time-up the buttons are disabled, and the damage computed from the
 * combo and the synchro points is written into the current SpQuizData.
 */
using System;

using UnityEngine;

namespace Quiz
{
	public class RightBrainSynchroPanel : RightBrain
	{
		private UnityEngine.Object m_correctEffectChacheObject;

        //シンパシーQTE用の色
        private readonly UnityEngine.Color SYNCHRO_QTE_MAIN_MESH_COLOR = new UnityEngine.Color(0f, 1f, 0.965f);
        private readonly UnityEngine.Color SYNCHRO_QTE_SUB_MESH_COLOR = new UnityEngine.Color(0.42f, 0.125f, 0.69f);

		//--------------------------------------------------------------------------
		protected override void Awake()
		{
			base.Awake();

			m_correctEffectChacheObject = Resources.Load( "Prefabs/Battle/RaidBattle/RaidBrainQte/Effect/CorrectEffect" );
		}

		//--------------------------------------------------------------------------
		public override void Setup( QuizData data )
		{
			if ( data == null )
			{
				// Null data leaves the panel's earlier state untouched.
				return;
			}

			m_quizData = data;

			m_grid = GameObjectExtension.FindChildWithAll( base.gameObject, "Grid", true ).GetComponent< UIGrid >();

			m_reduceTime = m_quizData.reduceTime;
			m_countUpPoint = m_quizData.countUpPoint;

			InstantiateAnswerButton( data.subGenreId );

			m_grid.Reposition();
			// The grid is disabled after one layout so it no longer moves the buttons.
			m_grid.enabled = false;

			SetupAnswerButton();
		}

		protected override void OnAnswer( RightBrainAnswerButton selectButton )
		{
			Vector3 answerPos = selectButton.transform.position;
			// The effect is placed 50 units along -z from the button, toward a camera that looks
			// along +z.
			Vector3 pos = answerPos + Vector3.back * 50f;
			CreateCorrectEffect( pos, selectButton.IsCollect );

			if ( selectButton.IsCollect )
			{
				m_comboCount++;
				EL_Singleton<SoundManager>.I.PlaySE( SoundManager.SE.OK_1 );

				EL_Singleton< QuestManager >.GetInstance().AddSynchroPoint( m_countUpPoint );
			}
			else
			{
				EL_Singleton<SoundManager>.I.PlaySE( SoundManager.SE.NG );

				if ( this.m_reduceASTimeCallback != null )
				{
					this.m_reduceASTimeCallback( m_reduceTime );
				}
			}

			AfterAnswer();
		}

		public override void OnTimeUp()
		{
			// ボタンをタイムアップ状態にする
			for ( int i = 0 ; i < 4 ; ++i )
			{
				// m_buttons must hold at least four entries, and only the first four are disabled.
				var button = m_buttons[ i ];
				button.IsEnabledButton = false;
			}

            SpQuizData spQuizData = EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData();
            // The result is written back into the same field that CalcQteDamage reads as its base.
            spQuizData.qteData.counterDamage = CalcQteDamage();
            m_isTimeUp = true;
        }

		private int CalcQteDamage()
		{
			// No correct answers means no counter damage.
			if ( m_comboCount <= 0 )
			{
				return 0;
			}

			SpQuizData sqAssembleData = EL_Singleton<GameManager>.GetInstance().GetCurrentSpQuizData();
			int baseDamage = sqAssembleData.qteData.counterDamage;
			int counterDamage = baseDamage;
				
			QuestManager questManager = EL_Singleton< QuestManager >.GetInstance();
			int synchroPoint = questManager.GetCurrentSynchroPoint();
				
			if ( IsInvokeSynchroPower() )
			{
				// At 100 or more synchro points, the base is multiplied by 1 + points/100 and
				// truncated, so base 200 with 150 points gives 500. Below 100 points, the base is
				// kept unchanged.
				counterDamage = (int)( baseDamage * ( synchroPoint / 100.0f + 1f ) );
			}

			// The damage is capped at counterDamageMax in both cases.
			counterDamage = Mathf.Min( counterDamage, sqAssembleData.qteData.counterDamageMax );
			return counterDamage;
		}
		
		private bool IsInvokeSynchroPower()
		{
			QuestManager questManager = EL_Singleton< QuestManager >.GetInstance();
            int synchroPoint = questManager.GetCurrentSynchroPoint();
			if ( synchroPoint >= 100 )
			{
				return true;
			}
			return false;
		}

		protected override void SetupAnswerButton()
		{
			for ( int i = 0 ; i < 4 ; ++i )
			{
				RightBrainAnswerButton button = m_buttons[ i ];
				button.Initialize( OnAnswer );

				exSpriteBorder border = button.gameObject.GetComponent< exSpriteBorder >();
				if ( border != null )
				{
					// Gives every button that has a border the synchro panel background.
					Utils.ReplaceSpriteBorderByName( border, "synchro_panel_bg", true );
				}

                // For these sub-genres, every button must derive from
                // RightBrainAnswerButton_PrimitiveBase or the cast throws. The new colours take
                // effect when the button's meshes are next built.
                if (m_quizData.subGenreId == 4 || m_quizData.subGenreId == 2 || m_quizData.subGenreId == 6)
                {
                    ((RightBrainAnswerButton_PrimitiveBase)button).OverrideMeshColor(SYNCHRO_QTE_MAIN_MESH_COLOR, SYNCHRO_QTE_SUB_MESH_COLOR);
                }
            }
		}

		void CreateCorrectEffect( Vector3 pos, bool isCorrect )
		{
			if ( m_correctEffectChacheObject == null )
			{
				return;
			}

			GameObject obj = Instantiate( m_correctEffectChacheObject ) as GameObject;
			ReplaceAtlasTextureInCorrectEffect( obj, isCorrect );

			Transform cachedTransform = obj.transform;
			cachedTransform.position = pos;
			// The effect starts flat and grows to full size while fading out, both over 0.5
			// seconds.
			cachedTransform.localScale = new Vector3( 0, 0, 1 );            

			iTween.ScaleTo( obj, iTween.Hash( 
				"x", 1f,
				"y", 1f,
				"easeType", iTween.EaseType.easeOutExpo,
				"time", 0.5f
			) );

			iTween.ColorTo( obj, iTween.Hash( 
				"a", 0f,
				"easeType", iTween.EaseType.easeOutQuad,
				"time", 0.5f
			) );
		}

		// 当たり外れの演出で切り替えるマルバツのスプライト差し替え処理
		void ReplaceAtlasTextureInCorrectEffect( GameObject obj, bool isCorrect )
		{
			string replaceSpriteName = "marubatsu_maru";
			if ( false == isCorrect )
			{
				replaceSpriteName = "marubatsu_batsu";
			}

			exSprite sprite = obj.GetComponent<exSprite>();
			// Without a sprite or an atlas, the prefab keeps its own image.
			if ( sprite != null && sprite.atlas != null )
			{
				sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName( replaceSpriteName ), false );
			}
		}
	}
}
