using UnityEngine;
using System.Collections.Generic;

namespace Quiz {
	/// <summary>
	/// 虫くい文字の回答クラス.
	/// 答えの言葉(answer[0])の虫くいに、選択肢の文字(正解の文字と answer[1] のダミー)を順に入れる.
	/// 虫くいが全部埋まったところで、元の位置の文字か判定する.
	/// </summary>
	public class ChangeChara : Base {
		public delegate void OnCharaTapComp( SelectionChara selectionChara );
		public delegate void OnTargetCharaTapComp( TargetChara targetChara );

		// 選択肢の数
		private const int SELECTION_NUM = 8;
		// 選択肢の幅と高さ
		private const float SELECTION_WIDTH = 85f;
		private const float SELECTION_HEIGHT = 94f;

		[SerializeField]
		private TargetArea m_targetArea = null;

		private SelectionChara[] m_selectionCharas = null;

		// 虫くいの数
		private int m_blankNum = 2;
		// 虫くいの位置と、その文字
		private int[] m_blankPositions = null;
		private char[] m_lostCharas = null;
		// 答えの言葉とダミー文字
		private char[] m_targetWords = null;
		private char[] m_dummyWords = null;

		// 埋めた虫くいの数
		private int m_tapCounter = 0;
		// 正誤
		private CorrectState m_correctState = CorrectState.Unsettled;

		public override void Setup( QuizData data ) {
			m_targetWords = data.answer[0].ToCharArray();
			m_dummyWords = data.answer[1].ToCharArray();

			// 正解文字が5文字以上なら虫くいを3にする
			m_blankNum = ( m_targetWords.Length > 4 ) ? 3 : 2;
			// Caps the blank count at the number of distinct characters, because no two blanks may
			// hold the same character and the search below would otherwise loop forever. For
			// example, "ABAB" gets 2 blanks and "AAA" gets 1.
			m_blankNum = Mathf.Min( m_blankNum, new HashSet<char>( m_targetWords ).Count );
			m_blankPositions = new int[m_blankNum];
			m_lostCharas = new char[m_blankNum];
			// The positions start at -1 so that IndexOf does not treat the array's default 0 as an
			// already-chosen position 0.
			for( int i = 0; i < m_blankNum; i++ ) {
				m_blankPositions[i] = -1;
			}
			for( int i = 0; i < m_blankNum; i++ ) {
				int pos = Random.Range( 0, m_targetWords.Length );
				// A new position is rejected if it is already a blank or if its character is
				// already used by another blank. Each blank therefore has a unique position and a
				// unique character.
				while( System.Array.IndexOf( m_blankPositions, pos ) >= 0 || System.Array.IndexOf( m_lostCharas, m_targetWords[pos] ) >= 0 ) {
					pos = Random.Range( 0, m_targetWords.Length );
				}
				m_blankPositions[i] = pos;
				m_lostCharas[i] = m_targetWords[pos];
			}

			m_tapCounter = 0;
			m_correctState = CorrectState.Unsettled;
		}

		public override void EnterAnswers() {
			m_targetArea.init( m_targetWords, m_blankPositions, OnTargetCharaTapComplete );
			InitSelectionCharas();
			SetTapEnable( false );
		}

		public override void EscapeAnswers() {
			m_targetArea.DeactivateAllTargetEff();
			SetTapEnable( false );
		}

		public override void OnEntry() {
			SetTapEnable( true );
		}

		public override void OnAnswer( bool is_collect ) {
			SetTapEnable( false );
			m_targetArea.DeactivateAllTargetEff();
			m_targetArea.ScaleUp();
			if( is_collect ) {
				m_targetArea.PlayCorrect();
			} else {
				m_targetArea.PlayIncorrect();
			}
		}

		public override void OnTimeUp() {
			SetTapEnable( false );
			m_targetArea.DeactivateAllTargetEff();
		}

		public override int GetSelectNo() {
			return m_tapCounter;
		}

		/// <summary>
		/// 選択肢 select_id を次の虫くいに入れる.
		/// </summary>
		public override bool AddSelectID( int select_id ) {
			if( m_correctState != CorrectState.Unsettled || select_id < 0 || select_id >= SELECTION_NUM || !m_selectionCharas[select_id].CanTap() ) {
				return false;
			}
			SelectionChara selectionChara = m_selectionCharas[select_id];
			// Fills the first active empty blank in target order.
			foreach( TargetChara targetChara in m_targetArea.GetTargetCharas() ) {
				if( !targetChara.gameObject.activeSelf || !targetChara.GetBlank() ) {
					continue;
				}
				targetChara.FillBlank();
				targetChara.SetTextStr( selectionChara.GetText() );
				targetChara.SetSelectCharaId( selectionChara.GetId() );
				selectionChara.DisableTap();
				selectionChara.SwitchBG();
				m_tapCounter++;

				// The answer is judged as soon as the last blank is filled, and further taps are
				// locked.
				if( m_tapCounter >= m_blankNum ) {
					m_correctState = IsAllBlankCorrect() ? CorrectState.Correct : CorrectState.Incorrect;
					SetTapEnable( false );
				} else {
					m_targetArea.ActivateNextTargetEff();
				}
				return true;
			}
			return false;
		}

		public override CorrectState GetCorrectState() {
			return m_correctState;
		}

		public override void Correct() {
			m_correctState = CorrectState.Correct;
		}

		public override void Incorrect() {
			m_correctState = CorrectState.Incorrect;
		}

		/// <summary>
		/// 正解の文字でない選択肢.
		/// </summary>
		public override List<GameObject> GetSSAnswerTargetList() {
			List<GameObject> list = new List<GameObject>();
			foreach( SelectionChara selectionChara in m_selectionCharas ) {
				if( selectionChara.gameObject.activeInHierarchy && selectionChara.CanTap() && !selectionChara.GetCorrect() ) {
					list.Add( selectionChara.gameObject );
				}
			}
			// Returns null rather than an empty list when no wrong choice is tappable.
			return list.Count > 0 ? list : null;
		}

		public override int GetActiveAnswersNum() {
			int num = 0;
			foreach( SelectionChara selectionChara in m_selectionCharas ) {
				if( selectionChara.gameObject.activeInHierarchy ) {
					num++;
				}
			}
			return num;
		}

		public override int GetCorrectAnswersNum() {
			return m_blankNum;
		}

		/// <summary>
		/// スキルで答える: 残りの虫くいを正解の文字で埋める.
		/// </summary>
		public override void OnSS_Answer_CallBack() {
			while( m_correctState == CorrectState.Unsettled ) {
				TargetChara nextBlank = System.Array.Find( m_targetArea.GetTargetCharas(), t => t.gameObject.activeSelf && t.GetBlank() );
				// FindIndex gives -1 when no matching choice is left. AddSelectID rejects -1,
				// which ends the loop.
				int selectId = System.Array.FindIndex( m_selectionCharas, s => s.CanTap() && s.GetCorrect() && s.GetOriginPosition() == nextBlank.GetMyPosition() );
				if( !AddSelectID( selectId ) ) {
					break;
				}
			}
			EL_Singleton<SoundManager>.I.PlaySE( SoundManager.SE.Select );
		}

		public override void OnSS_AnswerCut_CallBack() {
			// ※何も処理を入れないこと
		}

		public override void OnMenuPressed() {
		}

		public override Type GetQuizType() {
			return Type.ChangeChara;
		}

		/// <summary>
		/// やり直し: 埋めた虫くいを空ける.
		/// </summary>
		public void OnCancelPressed() {
			if( m_correctState != CorrectState.Unsettled ) {
				return;
			}
			m_tapCounter = 0;
			foreach( SelectionChara selectionChara in m_selectionCharas ) {
				selectionChara.Restart();
			}
		}

		// 選択肢をタップした
		private void OnCharaTapComplete( SelectionChara selectionChara ) {
			if( !EL_Singleton<QuizManager>.GetInstance().IsQuizButtonEnableState() ) {
				return;
			}
			if( AddSelectID( selectionChara.GetId() ) ) {
				EL_Singleton<SoundManager>.I.PlaySE( SoundManager.SE.Select );
			}
		}

		// 埋めた虫くいをタップして空けた
		private void OnTargetCharaTapComplete( TargetChara targetChara ) {
			int selectId = targetChara.GetSelectCharaId();
			if( selectId >= 0 ) {
				m_selectionCharas[selectId].Restart();
				targetChara.SetSelectCharaId( -1 );
			}
			m_tapCounter--;
			m_targetArea.DeactivateAllTargetEff();
			m_targetArea.ActivateNextTargetEff();
		}

		// 虫くいが全部元の文字で埋まったか
		private bool IsAllBlankCorrect() {
			foreach( TargetChara targetChara in m_targetArea.GetTargetCharas() ) {
				if( !targetChara.gameObject.activeSelf || !targetChara.GetBlankAtFirst() ) {
					continue;
				}
				int selectId = targetChara.GetSelectCharaId();
				if( selectId < 0 || m_selectionCharas[selectId].GetOriginPosition() != targetChara.GetMyPosition() ) {
					return false;
				}
			}
			return true;
		}

		// 選択肢: 正解の文字を8つのうちのどこかに、残りはダミー文字
		private void InitSelectionCharas() {
			if( m_selectionCharas == null ) {
				m_selectionCharas = new SelectionChara[SELECTION_NUM];
				Object obj = Resources.Load( "Prefabs/Quest/ChangeCharaQuiz/SelectionChara" );
				for( int i = 0; i < SELECTION_NUM; i++ ) {
					GameObject gObj = Instantiate( obj ) as GameObject;
					gObj.transform.parent = transform;
					m_selectionCharas[i] = gObj.GetComponent<SelectionChara>();
				}
			}

			List<int> correctPosList = new List<int>();
			// Picks m_blankNum distinct slots out of the 8 for the correct characters.
			while( correctPosList.Count < m_blankNum ) {
				int pos = Random.Range( 0, SELECTION_NUM );
				if( !correctPosList.Contains( pos ) ) {
					correctPosList.Add( pos );
				}
			}

			for( int i = 0; i < SELECTION_NUM; i++ ) {
				// The choices form 2 rows of 4, with x at -127.5, -42.5, 42.5 and 127.5, and y at
				// -200 and -294.
				float x = ( i % ( SELECTION_NUM / 2 ) ) * SELECTION_WIDTH - SELECTION_WIDTH * 1.5f;
				float y = -200f - ( i / ( SELECTION_NUM / 2 ) ) * SELECTION_HEIGHT;
				m_selectionCharas[i].transform.localPosition = new Vector3( x, y, -10f );

				// A slot's position in correctPosList chooses which lost character and blank
				// position it carries.
				int index = correctPosList.IndexOf( i );
				if( index >= 0 ) {
					m_selectionCharas[i].Init( m_lostCharas[index], true, m_blankPositions[index], i, new OnCharaTapComp( OnCharaTapComplete ) );
				} else {
					// Dummy characters cycle by slot index, so answer[1] must not be empty.
					m_selectionCharas[i].Init( m_dummyWords[i % m_dummyWords.Length], false, -1, i, new OnCharaTapComp( OnCharaTapComplete ) );
				}
				m_selectionCharas[i].Reset();
			}
		}

		private void SetTapEnable( bool isEnable ) {
			// Does nothing until EnterAnswers has created the choices.
			if( m_selectionCharas == null ) {
				return;
			}
			foreach( SelectionChara selectionChara in m_selectionCharas ) {
				if( isEnable ) {
					selectionChara.EnableTap();
				} else {
					selectionChara.DisableTap();
				}
			}
		}
	}
}
