/*
 * Runs one timed fill-in-the-blank character quiz, driven as a state machine stepped once per
 * frame in Update. SetQuizData must run before play reaches the WAIT state: it picks which
 * characters of the answer are hidden and hands them to the target and selection areas. Taps come
 * back through OnCharaTapComplete, which fills the next blank and grades the answer once every
 * blank is filled. A timeout or a final answer moves the state through CORRECT or INCORRECT, then
 * DROP, then NEXT, with the result left in isCollect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeCharaQuizManager : TresureQuizBase {

	/// <summary>
	/// Seconds allowed to answer; the time bar's x scale is the remaining time divided by this,
	/// times 18.75.
	/// </summary>
	private const float LIMIT = 20.0f;

	private enum STATE {
		DEFAULT		= STATE_INIT,
		INVOKE		= STATE_INVOKE,
		PLAY		= STATE_QUIZ,
		WAIT		= STATE_PRE,
		CORRECT		= STATE_COLLECT,
		INCORRECT	= STATE_INCOLLECT,
		DROP		= STATE_OUT,
		NEXT		= STATE_FINISH,
		CONFIRM		= STATE_MENU,
		RETIRED		= STATE_RETIRE,
		STOP		= STATE_MOVING,
	}
	
	public GameObject panel;
	public SysFontText questionText;

	public GameObject window;
	public GameObject seikai;
	public GameObject fuseikai;

	public GameObject timeBar;
	public SysFontText timeDidit;
	[SerializeField]
	private TargetArea targetArea;
	[SerializeField]
	private SelectionCharaArea selectionCharaArea;
	private TargetChara[] targetCharas;

	private int selectionNum;

	private char[] lostCharas;
	private int[] blankPositions;

	private QuizData quizData;
	private float time;
	private float timeSpawn;
	
	private exSprite timeBarExSprite;
	private int tapCounter;

	/// <summary>
	/// Number of hidden characters; Init resets it to 2 because SetQuizData can raise or lower it
	/// per question.
	/// </summary>
	private int blankNum = 2;

	/// <summary>
	/// Starts true and is cleared by any wrongly placed character, so the answer counts as correct
	/// only if every placement matched.
	/// </summary>
	private bool tmpIsCorrect = true;

	private void Awake(){
		timeBarExSprite = timeBar.GetComponent<exSprite>();
	}
	
	
	//一回だけ呼ばれる
	public void FirstInit(){
		targetArea.initTargetCharas();
		selectionCharaArea.initSelectionCharas();
	}
	
	public override void Init(){
		panel.SetActive(false);
		window.SetActive(false);
		seikai.SetActive(false);
		fuseikai.SetActive(false);
		state = (int)STATE.DEFAULT;
		
		questionText.Text = string.Empty;

		targetCharas = null;
		this.blankNum = 2;
		this.lostCharas = null;
		this.blankPositions = null;

		tmpIsCorrect = true;
		tapCounter = 0;
	}
	
	
	void Update () {
		switch(state){
		case (int)STATE.DEFAULT:
			// Restores the time bar to full length, which is an x scale of 18.75, before the
			// question appears.
			timeBarExSprite.width = 16.0f;	//リセット
			timeBar.transform.localScale = new Vector3(
				(float)18.75 , 1.0f , 1.0f );
			state = (int)STATE.INVOKE;
			break;
		case (int)STATE.INVOKE:
			Invoke();		
			timeSpawn = 0.5f;
			state = (int)STATE.WAIT;
			break;
		case (int)STATE.WAIT:
			timeSpawn -= Time.deltaTime;
			if( timeSpawn < 0f ){
				// Reveals the question one character at a time, at 0.05 s per character: a
				// 40-character question takes 2 s, with OnTextUpdate receiving the count to show.
				iTween.ValueTo( gameObject , iTween.Hash( "from" , 0 , "to",  quizData.text.Length , "time", quizData.text.Length * 0.05f, "easetype", iTween.EaseType.linear, "onupdate", "OnTextUpdate" ));
				time = LIMIT;
				state = (int)STATE.PLAY;
				selectionCharaArea.OnCancelPressed();
			}
			break;
		
		case (int)STATE.PLAY:
			quizTime();
			break;
		
		case (int)STATE.STOP:
			
			quizTime();
			break;
			
		case (int)STATE.CORRECT:
			timeSpawn -= Time.deltaTime;
			if( timeSpawn < 0f ){
				state = (int)STATE.DROP;
				// timeSpawn is already below zero here, so DROP advances to NEXT on the following
				// frame; the INCORRECT path instead sets 0.5 s for DROP.
				panel.animation.Play("Out");
				window.SetActive(false);

				isCollect = true;
			}
			break;
			
		case (int)STATE.INCORRECT:
			timeSpawn -= Time.deltaTime;
			if( timeSpawn < 0f ){
				timeSpawn = 0.5f;
				state = (int)STATE.DROP;
				panel.animation.Play("Out");
				window.SetActive(false);
				targetArea.gameObject.SetActive(false);
				selectionCharaArea.gameObject.SetActive(false);

				isCollect = false;
			}
			break;

		case (int)STATE.DROP:
			timeSpawn -= Time.deltaTime;
			if( timeSpawn < 0f ){
				state = (int)STATE.NEXT;
			}
			break;
			
		case (int)STATE.CONFIRM:
			// While the menu is open, the clock keeps running if the quiz was in play, so a
			// timeout can still end the question behind the menu.
			if(state_bk == (int)STATE.PLAY){
				quizTime();
			}

			var questMenu = m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu;
			if(questMenu != null && questMenu.CheckRetired()) {
				state = (int)STATE.RETIRED;
				EL_Singleton<QuestManager>.GetInstance().DestroyTreasureBox();

				// ゲームシーンへ
				EL_Singleton<GameManager>.GetInstance().ChangeScene( EL_Singleton<GameManager>.GetInstance().IsTournament() ? GameManager.SceneState.TournamentQuestMap : GameManager.SceneState.QUEST_MAP);
			} else if(questMenu != null && questMenu.CheckCancelRetired()) {
				// Cancelling the retire returns to the state saved before the menu opened.
				state = state_bk;
				Destroy(m_QuestMenu);
				m_QuestMenu = null;
			}
			break;
		}
	}
	
	private void quizTime(){	//questionを解くための制限時間
		// Unscaled time keeps the countdown running even when the time scale is changed, for
		// example while the menu is open.
		time -= Time.unscaledDeltaTime;
		
		// The timeout is skipped while a tap is being handled in STOP. The display lines below
		// still run in every case.
		if( time <= 0f && state != (int)STATE.STOP ){
			time = 0f;
			
			timeDidit.Text =  time.ToString("f2");
			timeBarExSprite.width = 16.0f;	//リセット
			timeBar.transform.localScale = new Vector3(
				time / LIMIT * 18.75f , 1.0f , 1.0f );
			
			state = (int)STATE.INCORRECT;
			
			// Passing zero shows the wrong-answer effect at once, unlike the 1.5 s delay after a
			// submitted answer.
			StartCoroutine( PlayIncollect( 0 ) );
			
			targetArea.DeactivateAllTargetEff();
			
			timeSpawn = 2.0f;
	
			selectionCharaArea.Finish();
			
			// CSに成績を送る変数に一問分入れる
			QuizLogData ql = new QuizLogData(AbstractNetworkAction.userId, quizData.id, quizData.type, quizData.genreId, 0);
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(ql);
			
			// 宝箱開けたよdata入れる
			TreasureResultData tl = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep-1, 0);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(tl);

			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
			
			// スリープメニューが開いていたら強制的に閉じる
			if(m_QuestMenu != null && EL_Singleton<DialogManager>.GetInstance() != null && EL_Singleton<DialogManager>.GetInstance().GetDialog() != null) {
				EL_Singleton<DialogManager>.GetInstance().GetDialog().ForceClose();
			}
		}
		
		timeDidit.Text =  time.ToString("f2");
		timeBarExSprite.width = 16.0f;	//リセット
		timeBar.transform.localScale = new Vector3(
			time / LIMIT * 18.75f , 1.0f , 1.0f );
	}
	
	
	
	private void OnTextUpdate( float val ){
		questionText.Text = quizData.text.Substring(0 , (int)val  );
	}
	
	


	public override void SetQuizData( List<QuizData> quizDataList ){	//QuizDataListを成形して表示
		if(quizDataList == null || quizDataList.Count == 0) {
			return;
		}
		this.quizData = quizDataList[0];

		this.quizData.text = quizData.text.Replace("@@", "\n");

		// answer[0] is the word to complete; answer[1] goes to the selection area as its extra
		// characters.
		char[] tarWords = quizData.answer[0].ToCharArray();
		char[] outWords = quizData.answer[1].ToCharArray();

		// 正解文字が5文字以上なら虫くいを3にする
		if(tarWords.Length > 4) {
			this.blankNum = 3;
		}
		// Each blank must hold a different character, so the count is capped by the distinct
		// characters. For example, "aaaaa" first gets 3 blanks and is then cut to 1; otherwise the
		// loop in SetQuizInfo could never finish.
		this.blankNum = Mathf.Min( this.blankNum, new HashSet<char>( tarWords ).Count );

		//	穴あき文字と、そのポジションを格納するための配列を初期化
		lostCharas = new char[ this.blankNum ];
		blankPositions = new int[ this.blankNum ];
		
		SetQuizInfo( tarWords );

		targetArea.init( tarWords , blankPositions , null );

		selectionCharaArea.init( lostCharas , blankPositions , OnCharaTapComplete , outWords );
		
		this.targetCharas = targetArea.GetTargetCharas();
	}
	
	

	private void SetQuizInfo( char[] tarWords ){
		// Clearing positions to -1 keeps the default 0 from looking like an already chosen
		// position.
		for( int i=0 ; i<blankPositions.Length ; i++ ){
			blankPositions[i] = -1;
		}
		for( int i=0 ; i<this.blankNum ; i++ ){
			int tempPos = Random.Range( 0 , tarWords.Length );
			
			while( true ){
				// Draws again until the position is unused and its character differs from every
				// blank chosen so far.
				if( IsContainBlankPos( tempPos ) || IsContainLostCharas( tarWords[tempPos ] ) ){
					tempPos = Random.Range( 0 , tarWords.Length );
				}else{
					break;
				}
			}
			
			blankPositions[i] = tempPos;
			lostCharas[i] = tarWords[tempPos];
			
		}
	}
	
	private bool IsContainBlankPos( int tm ){
		for( int i=0 , iLen=blankPositions.Length ; i<iLen ; i++ ){
			if( tm == blankPositions[i] ){
				return true;
			}
		}
		return false;
	}
	
	private bool IsContainLostCharas( char ch ){
		for( int i=0 , iLen=lostCharas.Length ; i<iLen  ; i++ ){
			if( lostCharas[i] == ch ){
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// A tap only counts during play. The state is set to STOP while the tap is handled, and the
	/// first still-blank target, in array order, receives the character.
	/// </summary>
	private void OnCharaTapComplete( SelectionChara selectionChara ){
		
		if( state == (int)STATE.PLAY || state == (int)STATE.STOP ){
			state = (int)STATE.STOP;
			foreach( TargetChara targetChara in targetCharas){
				if( targetChara.GetBlank() ){
					targetChara.FillBlank();
					
					Hashtable chPair = new Hashtable();
					chPair["selection"] = selectionChara;
					chPair["target"] = targetChara;
					
					tapCounter++;
					OnCharaAnimeComplete( chPair );
					// When the last blank is filled, the selection area is closed so no further
					// characters can be tapped.
					if(tapCounter == blankNum){
						selectionCharaArea.Finish();
					}
					break;
				}
			}
		}
	}
	
	
	private void OnCharaAnimeComplete( Hashtable chPair ){
		TargetChara targetChara = chPair["target"] as TargetChara;
		SelectionChara selectionChara = chPair["selection"] as SelectionChara;
		// The tapped character is written into the target.
		targetChara.SetTextStr(selectionChara.GetText());
		
		targetChara.TurnOffButton();
		
		// The placement is correct only when the selection character's original position equals
		// this target's position.
		if( targetChara.GetMyPosition() != selectionChara.GetOriginPosition() ){
			tmpIsCorrect = false;
		}
		
		if(tapCounter == blankNum){
			CheckCorrect();
		}else{
			targetArea.ActivateNextTargetEff();
			// More blanks remain, so the highlight moves to the next one and play resumes from
			// STOP.
			state = (int)STATE.PLAY;
		}
	}
	
	
	private void CheckCorrect(){
		float col_w = 1.5f;
		
		// If a timeout has already marked the question incorrect, it stays incorrect even when
		// every placement matched.
		if( tmpIsCorrect && state != (int)STATE.INCORRECT ){
			state = (int)STATE.CORRECT;
			timeSpawn = 2.5f;
			targetArea.ScaleUp();
			// The correct or incorrect effect waits 1.5 s, and the state machine waits 2.5 s
			// before dropping the panel.
			StartCoroutine( PlayCollect( col_w ) );
		}else{
			state = (int)STATE.INCORRECT;
			timeSpawn = 2.5f;
			targetArea.ScaleUp();
			StartCoroutine( PlayIncollect( col_w ));
		}
	}
	
	IEnumerator PlayCollect( float waTime ){
		yield return new WaitForSeconds( waTime );
		seikai.SetActive(true);
		seikai.animation.Play();
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.OK_1 , -1 , false, false ,false ,OneShotSE.SE_TYPE.NORMAL );
		targetArea.PlayCorrect();
	}
	
	IEnumerator PlayIncollect( float waTime ){
		yield return new WaitForSeconds( waTime );
		fuseikai.SetActive(true);
		fuseikai.animation.Play();
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.NG, -1 , false, false ,false ,OneShotSE.SE_TYPE.NORMAL );
		targetArea.PlayIncorrect();
	}

	private void Invoke() {
		panel.SetActive(true);
		panel.animation.Play("In");

		window.SetActive(true);
		targetArea.gameObject.SetActive(true);
		selectionCharaArea.gameObject.SetActive(true);

		// Starts the window flattened vertically so that it grows to full height over 0.5 s.
		window.transform.localScale = new Vector3(1 , 0 , 1);
		iTween.ScaleTo( window.gameObject , iTween.Hash( "y" , 1.0f , "time" , 0.5f ));
	}

	private void OnCancelPressed(){
		// Cancelling only works during play. It refills the targets that started blank and resets
		// the tap count and correctness, so the player can re-enter every blank.
		if(state != (int)STATE.PLAY) return;
		foreach(TargetChara targetChara in this.targetCharas){
			if(targetChara.GetBlankAtFirst() && !targetChara.GetBlank()){
				targetChara.Restart();
				targetArea.DeactivateAllTargetEff();
			}
		}
		this.tapCounter = 0;
		this.tmpIsCorrect = true;
		targetArea.ActivateNextTargetEff();
		selectionCharaArea.OnCancelPressed();
	}
}
