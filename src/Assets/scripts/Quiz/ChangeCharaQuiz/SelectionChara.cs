/*
 * One lettered tile that the player taps to pick a character for a blank in the quiz. Init puts
 * the letter into both the visible and the dummy text and stores whether it is a correct answer,
 * its source position and its slot id. Init also picks one of two tap handlers. A tap calls the
 * handler and turns canTap off, and SwitchBG sets the background and the text height from canTap.
 * EnableTap, DisableTap, Restart and Reset therefore control both tapping and how the tile looks.
 */
using UnityEngine;

public class SelectionChara : MonoBehaviour {
	
	/// <summary>
	/// Local Y of the label. The lower value is used with the pressed (on) background and the
	/// higher value with the unpressed (off) background.
	/// </summary>
	private const float TEXT_POS_Y_ON = 1.0f;
	private const float TEXT_POS_Y_OFF = 15.0f;
	
	[ SerializeField ]
	private SysFontText m_Text;
	[ SerializeField ]
	private exSprite BG_off;
	[ SerializeField ]
	private exSprite BG_on;
	[ SerializeField ]
	private GameObject dummyBox;
	[ SerializeField ]
	private SysFontText m_DummyText;
	
	
	
	private bool	IsCorrectSelection;

	private Vector3 initialPosition;
	
	private bool canTap;
	
	private SelectionCharaArea.OnCharaTapComp onCharaTapComp;	// アイテムクエスト用
	private Quiz.ChangeChara.OnCharaTapComp OnCharaTapComplete;	//	宝箱クエスト用
	
	
	/// <summary>
	/// For a correct tile this is the entry from the area's originPos array; dummy tiles get -1.
	/// </summary>
	private int	originPosition;

	private int id;
	
	private QuizManager quizMan;

	public GameObject GetDummyBox(){
		return this.dummyBox;
	}

	public void SetCorrect( bool IsCorrect ){
		IsCorrectSelection = IsCorrect;
	}
	
	public bool GetCorrect(){
		return IsCorrectSelection;
	}
	
	public Vector3 GetInitialPosition(){
		return initialPosition;
	}
	
	public bool CanTap(){
		return canTap;
	}
	
	public int GetOriginPosition(){
		return originPosition;
	}

	public int GetId(){
		return this.id;
	}
	
	public void Init( char ch , bool isCorrect ,　int oriPos , int id, SelectionCharaArea.OnCharaTapComp handler ){
		
		SetText( ch );
		IsCorrectSelection = isCorrect;
		originPosition = oriPos;
		this.id = id;
		onCharaTapComp = handler;
		OnCharaTapComplete = null;
		// Taken after SelectionCharaArea has set localPosition, so it records the laid-out world
		// position.
		initialPosition = transform.position;
		
		quizMan = EL_Singleton<QuizManager>.GetInstance();
	}
	
	public void Init( char ch , bool isCorrect ,　int oriPos , int id, Quiz.ChangeChara.OnCharaTapComp handler ){
		
		SetText( ch );
		IsCorrectSelection = isCorrect;
		originPosition = oriPos;
		this.id = id;
		OnCharaTapComplete = handler;
		onCharaTapComp = null;
		initialPosition = transform.position;
		
		quizMan = EL_Singleton<QuizManager>.GetInstance();
	}
	
	
	public void SetText( char ch ){
		m_Text.Text = ch.ToString();
		m_DummyText.Text = ch.ToString();
	}
	
	public void SetText( string tex ){
		m_Text.Text = tex;
		m_DummyText.Text = tex;
	}
	
	public string GetText(){
		return m_Text.Text;
	}
	
	private void OnCharaTaped( EX2D_Button button ){
		// When the QuizManager reports buttons disabled, the press scale effect is switched off
		// and nothing else happens. A missing QuizManager lets the tap through.
		if( this.quizMan != null && !this.quizMan.IsQuizButtonEnableState() ){
			button.ButtonScaleAction = false;
			return;
		}
		button.ButtonScaleAction = true;	//選択肢は押下できたらスケール
		// On the first tap the tile notifies whichever handler Init set, then locks itself and
		// shows its on background. A locked tile still reports again to the treasure-quest
		// handler, but not to the item-quest one.
		if( canTap ){
			if(this.OnCharaTapComplete != null)
				this.OnCharaTapComplete(this);
			if(this.onCharaTapComp != null)
				this.onCharaTapComp(this);
			
			canTap = false;
			
			SwitchBG();
		}else{
			if(OnCharaTapComplete != null){
				OnCharaTapComplete(this);
			}
		}
	
	}
	
	public void SwitchBG(){
		if( !canTap ){
			BG_on.gameObject.SetActive( true );
			BG_off.gameObject.SetActive( false );
			m_Text.transform.localPosition = new Vector3( 0 , TEXT_POS_Y_ON , -1 );
		}else{		
			BG_on.gameObject.SetActive( false );
			BG_off.gameObject.SetActive( true );
			m_Text.gameObject.SetActive( true );
			m_Text.transform.localPosition = new Vector3( 0 , TEXT_POS_Y_OFF , -1 );
		}
	}
	
	public void EnableTap(){
		this.canTap = true;
	}
	
	public void DisableTap(){
		this.canTap = false;
	}
	
	// リトライのときに使用
	public void Restart(){
		canTap = true;
		SwitchBG();
	}
	
	// 選択肢の入れ替えのとき使用
	public void Reset(){
		// Draws the off look by briefly setting canTap, then leaves the tile locked until
		// EnableTap is called.
		this.canTap = true;
		SwitchBG();
		this.canTap = false;
	}
	
}
