/*
 * One letter tile in the answer row, either a fixed letter or a blank that the player fills. init
 * resets all per-round state and picks the background from whether the tile starts blank: blank
 * tiles show bg_on and fixed ones show bg_off_fix. FillBlank marks a blank as filled, Restart
 * empties it again and tells the tap handler, and DisableButton stops any further emptying. The
 * other methods drive visuals: the pulse that marks the next blank, the grey and white tints, and
 * the sweep and particle effects for a correct answer.
 */
using UnityEngine;

public class TargetChara : MonoBehaviour {
	
	[ SerializeField ]
	private exSpriteFont text;
	[ SerializeField ]
	private SysFontText m_Text;

	[ SerializeField ]
	private exSprite bg_off;
	[SerializeField]
	private BoxCollider bg_off_collider;
	[ SerializeField ]
	private exSprite bg_on;
	[ SerializeField ]
	private exSprite bg_off_fix;
	[ SerializeField ]
	private exSpriteAnimation sweep;
	[ SerializeField ]
	private GameObject particle;
	
	private bool tapEnable = true;	//タップ1回ok
	
	/// <summary>
	/// -1 means no selection tile is recorded; init puts it back to -1.
	/// </summary>
	private int selectCharaId = -1;	// 選ばれた選択肢のid
	
	private bool isBlank;
	private int myPosition;
	/// <summary>
	/// Unlike isBlank, which FillBlank and Restart toggle, this keeps the value from init, so
	/// Restart can tell which tiles the player is allowed to empty.
	/// </summary>
	private bool isBlankAtFirst;
	
	private bool isSettedCorrectAnswer;	// キューブカプセルの答えの要素か
	
	private Quiz.ChangeChara.OnTargetCharaTapComp OnTargetCharaTapComp;
	
	private QuizManager quizMan;

	public bool GetBlank(){
		return isBlank;
	}
	
	public int GetMyPosition(){
		return myPosition;
	}
	
	public bool GetBlankAtFirst(){
		return isBlankAtFirst;
	}
	
	/// <summary>
	/// 中身を設定されているか
	/// </summary>
	/// <value><c>true</c> if this instance is set text; otherwise, <c>false</c>.</value>
	public bool IsCorrectAnswerSetted{
		get{
			return this.isSettedCorrectAnswer;
		}
	}

	public int GetSelectCharaId(){
		return this.selectCharaId;
	}

	public void SetSelectCharaId( int id ){
		this.selectCharaId = id;
	}

	// アイテムクエスト用
	public void init( string _ch , bool _isBlank , int _myPosition){
		isBlank = _isBlank;
		isBlankAtFirst = _isBlank;
		myPosition = _myPosition;
		isSettedCorrectAnswer = false;
		tapEnable = true;
		this.selectCharaId = -1;
		SetTextStr( _ch );
		this.OnTargetCharaTapComp = null;
		
		this.sweep.gameObject.SetActive(false);
		this.particle.SetActive( false );
		
		if( _isBlank ){
			this.bg_off_fix.gameObject.SetActive(false);
			this.bg_on.gameObject.SetActive( true );
			this.bg_off.gameObject.SetActive( false );
			
		}else{
				this.bg_off_fix.gameObject.SetActive( true );
				this.bg_off.gameObject.SetActive( false );
			this.bg_on.gameObject.SetActive( false );
			
		}
		
		quizMan = EL_Singleton<QuizManager>.GetInstance();
	}
	
	
	//アイテムクエスト用
	public void init( string _ch , bool _isBlank , int _myPosition , Quiz.ChangeChara.OnTargetCharaTapComp onComp){
		// The base init clears the handler, so it has to run before the new handler is stored.
		this.init( _ch , _isBlank , _myPosition );
		if(onComp != null){
			this.OnTargetCharaTapComp = onComp;
		}
	} 
	
	
	//	リトライするとき
	public void Restart(){
		if( this.quizMan != null && !this.quizMan.IsQuizButtonEnableState() ){
			return;
		}
			
		if( isBlankAtFirst && tapEnable) {
			
			// The handler is told only when the tile actually held an answer. The flags are reset
			// before it runs, so it sees an empty tile.
			if( this.OnTargetCharaTapComp != null && !this.isBlank){
				this.isBlank = true;
				this.isSettedCorrectAnswer = false;
				this.OnTargetCharaTapComp.Invoke( this );
			}
			
			this.isBlank = true;
			
			// The letter is not cleared, only scaled away; SetTextStr restores the 50 by 60 scale
			// when the next text is set.
			PlayTextDisappearAnimation();
			this.bg_on.gameObject.SetActive( true );
			this.bg_off.gameObject.SetActive( false );
			this.particle.SetActive(false);
		}
	}
	
	/// <summary>
	/// 回答文字が消えるアニメーション
	/// </summary>
	private void PlayTextDisappearAnimation()
	{
		float time = 0.05f;
		// Pops the label to 60 by 72 in 0.05 s, then the delayed second tween shrinks it to zero
		// over the next 0.05 s.
		iTween.ScaleTo( this.m_Text.gameObject , iTween.Hash(
			"x" , 60 , "y" , 72 , "z" , 1 , "time" , time , "easetype" , iTween.EaseType.easeOutSine
		));
		iTween.ScaleTo( this.m_Text.gameObject  , iTween.Hash(
			"x" , 0 , "y" , 0 , "z" , 1 , "time" , time , "delay" , time , "easetype" , iTween.EaseType.easeInSine
		));
	}
	
	
	public void TurnOffButton(){
		bg_off.gameObject.SetActive(true);
	}
	
	public void SetText( char ch ){
		m_Text.Text = ch.ToString();
	}
	
	
	public void SetTextStr( string _text ){
		// Stopping tweens first keeps a running disappear animation from shrinking the new text
		// after its scale has been restored.
		iTween.Stop( this.m_Text.gameObject );
		this.m_Text.Text = _text;
		this.m_Text.transform.localScale = new Vector3( 50 , 60 , 1 );
	}
	
	public string GetText(){
		return this.m_Text.Text;
	}
	
	
	
	public void PlayCorrect(){
		this.sweep.gameObject.SetActive(true);
		this.sweep.renderer.enabled = true;
		this.sweep.PlayDefault();
		
		particle.SetActive(false);
		particle.SetActive(true);
	}
	
	public void PlayCorrectAnimation(){
		this.PlayCorrect();
		
		this.bg_off_fix.gameObject.SetActive(true);
		this.bg_off.gameObject.SetActive(false);
		this.bg_on.gameObject.SetActive(false);
	}
	
	public void PlayIncorrect(){
		// All three backgrounds are greyed to half brightness so the tint shows on whichever one
		// is active; ResetColor sets them back to white.
		bg_off_fix.color = new Color( 0.5f,0.5f,0.5f);
		bg_off_fix.Commit();
		bg_off.color = new Color( 0.5f,0.5f,0.5f);
		bg_off.Commit();
		bg_on.color = new Color( 0.5f,0.5f,0.5f);
		bg_on.Commit();
	}
	
	public void ResetColor(){
		bg_off_fix.color = new Color( 1,1,1);
		bg_off_fix.Commit();
		bg_off.color = new Color( 1,1,1);
		bg_off.Commit();
		bg_on.color = new Color( 1,1,1);
		bg_on.Commit();
	}
	
	
	
	/// <summary>
	/// 回答が入力されたときか、回答が成功したときに呼ぶ
	/// </summary>
	public void FillBlank(){
		isBlank = false;
		DeactivateTargetEffect();
		particle.SetActive(true);
	}
	
	/// <summary>
	/// キューブカプセルの答えに使用されているか
	/// </summary>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	public void SetAnswer( bool flg ){
		this.isSettedCorrectAnswer = flg;
	}
	
	public void DisableButton(){
		this.tapEnable = false;
		if(this.bg_off_collider != null){
			this.bg_off_collider.enabled = false;
		}
	}
	
	public void ActivateTargetEffect(){		
		// Pulses the scale between the current size (0.9 after DeactivateTargetEffect) and 1.0
		// every half second, ignoring time scale. The tile is also pulled forward to z -2.
		iTween.ScaleTo( this.gameObject , iTween.Hash(
			"x" , 1.0f , "y" , 1.0f , "time" , 0.5f, "easetype" , iTween.EaseType.linear ,
			"looptype" , iTween.LoopType.pingPong,
			"ignoretimescale" , true
		));
		this.transform.localPosition = new Vector3( this.transform.localPosition.x , this.transform.localPosition.y , -2);
	}
	
	public void DeactivateTargetEffect(){
		// Undoes ActivateTargetEffect. iTween.Stop also ends any other tween running on this tile,
		// such as a ScaleUp step.
		this.gameObject.transform.localScale = new Vector3( 0.9f , 0.9f , 0.9f);
		this.transform.localPosition = new Vector3( this.transform.localPosition.x , this.transform.localPosition.y , -1);
		iTween.Stop( gameObject );
	}

	// for continue アイテムクエスト用
	public void ChangeBgFix(){
		this.bg_off_fix.gameObject.SetActive(true);
		this.bg_off.gameObject.SetActive(false);
		this.bg_on.gameObject.SetActive(false);
	}
}
