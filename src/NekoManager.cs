/*
 * Singleton that switches a scene between a multi-part cat figure and a human sprite, and supplies
 * the speech text for the cat's window. The mode comes from IsModeNeko, which is true once the
 * player's tutorial id reaches EVENT_WIZ_CAT; Start applies it. The show and hide helpers toggle
 * renderers, the window and the hit collider as a group. setNekoMessage shows the caller's message
 * in cat mode and otherwise asks getTutorialText. That method picks randomized or staged lines by
 * quest progress and remembers the last one, so calls between stages repeat it.
 */
using UnityEngine;

public class NekoManager : EL_Singleton<NekoManager>
{
	// Cat Object
	public GameObject Cat;
	public GameObject Cat_Parts1;
	public GameObject Cat_Parts2;
	public GameObject Cat_Parts3;
	public GameObject Cat_Parts4;
	public GameObject Cat_Parts5;
	public GameObject Cat_Parts6;
	public GameObject Cat_Parts7;
	public GameObject Cat_Parts8;
	public GameObject Cat_Parts9;
	public GameObject ase1;
	public GameObject ase2;
	public GameObject ase3;
	public GameObject Tail;

	public exSprite WizHuman; 
	public SysFontText CatsTalk;
	public exSpriteBorder NekoWindow;

	/// <summary>
	/// The collider's GameObject is toggled together with the window, so taps reach it only while
	/// the window is shown.
	/// </summary>
	public Collider Cat_Hit;

	/// <summary>
	/// Keeps the middle-stage pick so the final-stage pick can come from the other half of the
	/// range.
	/// </summary>
	private int rand_num_1;
	/// <summary>
	/// Records which progress stage has produced a line: 0 before the start line, 1 after it, 2
	/// after the 30 line, 3 after the 70 line. It returns to 0 only on a call made outside a quest.
	/// </summary>
	private int MessageStep;

	/// <summary>
	/// The last chosen line; getTutorialText returns it, so a call that picks nothing new repeats
	/// it.
	/// </summary>
	string DumpStr = string.Empty;

	/// <summary>
	/// 初期化前にコールされる
	/// </summary>
	protected override void Initialize() { }


	// Use this for initialization
	void Start()
	{
		WizModeCheck();

	    if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
	    {
	        // Only the human sprite moves down 30 units on 16:9 Android screens.
	        WizHuman.transform.Translate(Vector3.down * 30);
	    }
	}

	
	// Update is called once per frame
	void Update()
	{

	}

	private void Init()
	{

	}

	/// <summary>
	/// 猫とウィッチの描画モードチェック.
	/// </summary>
	private void WizModeCheck()
	{
		if( IsModeNeko() == true ){
			WizToNeko();
		}else{
			NekoToWiz();
		}
	}

	/// <summary>
	/// 猫描画オブジェクトを消して、ウィッチに変更します.
	/// </summary>
	public void NekoToWiz()
	{
		Cat.renderer.enabled = false;
		Cat_Parts1.renderer.enabled = false;
		Cat_Parts2.renderer.enabled = false;
		Cat_Parts3.renderer.enabled = false;
		Cat_Parts4.renderer.enabled = false;
		Cat_Parts5.renderer.enabled = false;
		Cat_Parts6.renderer.enabled = false;
		Cat_Parts7.renderer.enabled = false;
		Cat_Parts8.renderer.enabled = false;
		Cat_Parts9.renderer.enabled = false;
		ase1.renderer.enabled = false;
		ase2.renderer.enabled = false;
		ase3.renderer.enabled = false;
		Tail.renderer.enabled = false;
		WizHuman.enabled = true;
		WizHuman.Commit();
	}

	/// <summary>
	/// ウィッチ描画オブジェクトを消して、猫に変更します.
	/// </summary>
	public void WizToNeko()
	{
		Cat.renderer.enabled = true;
		Cat_Parts1.renderer.enabled = true;
		Cat_Parts2.renderer.enabled = true;
		Cat_Parts3.renderer.enabled = true;
		Cat_Parts4.renderer.enabled = true;
		Cat_Parts5.renderer.enabled = true;
		Cat_Parts6.renderer.enabled = true;
		Cat_Parts7.renderer.enabled = true;
		Cat_Parts8.renderer.enabled = true;
		Cat_Parts9.renderer.enabled = true;
		ase1.renderer.enabled = true;
		ase2.renderer.enabled = true;
		ase3.renderer.enabled = true;
		Tail.renderer.enabled = true;
		WizHuman.enabled = false;
		WizHuman.Commit();
	}

	/// <summary>
	/// ネコのテキストを設定します.
	/// </summary>
	public void setNekoMessage(string message, int _quest_progress = 0, int _id = 0 )
    {
        string msg_Str = string.Empty;

        if (IsModeNeko() == true)
        {
            msg_Str   = Utils.ReplaceReturnCodeToLocal(message);
        } 
        else 
        {
	        // In human mode the message argument is ignored, and the text comes from tutorial
	        // lines chosen by progress and id.
	        msg_Str = getTutorialText(_quest_progress,_id);
        }

		// The text is assigned only when it differs from what is already shown.
		if(msg_Str != CatsTalk.Text){
			CatsTalk.Text = msg_Str;
		}
    }

	/// <summary>
	/// ネコ一面表示オブジェクトを削除します.
	/// </summary>
	public void NekoDestroy()
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// ネコ一面表示オブジェクトを非表示にします.
	/// 次回呼び出しまで生成はそのままです。
	/// </summary>
	public void HideNekoAll()
	{
		HideNekoWindow();
		HideNekoTalk();
		Cat.renderer.enabled = false;
		Cat_Parts1.renderer.enabled = false;
		Cat_Parts2.renderer.enabled = false;
		Cat_Parts3.renderer.enabled = false;
		Cat_Parts4.renderer.enabled = false;
		Cat_Parts5.renderer.enabled = false;
		Cat_Parts6.renderer.enabled = false;
		Cat_Parts7.renderer.enabled = false;
		Cat_Parts8.renderer.enabled = false;
		Cat_Parts9.renderer.enabled = false;
		ase1.renderer.enabled = false;
		ase2.renderer.enabled = false;
		ase3.renderer.enabled = false;
		Tail.renderer.enabled = false;
		WizHuman.enabled = false;
		WizHuman.Commit();
	}

	/// <summary>
	/// ネコのメッセージと枠を非表示にします
	/// </summary>
	private void HideNekoMessage()
	{
		HideNekoWindow();
		HideNekoTalk();
	}

    /// <summary>
    /// ネコのメッセージと枠を表示します
    /// </summary>
    public void ShowNekoMessage() {
        ShowNekoWindow();
        ShowNekoTalk();
    }


	/// <summary>
	/// ネコ表示枠を非表示にします
	/// </summary>
	private void HideNekoWindow()
	{
		NekoWindow.enabled = false;
		NekoWindow.Commit();
		Cat_Hit.gameObject.SetActive(false);
	}

	/// <summary>
	/// ネコ表示枠を表示します
	/// </summary>
	private void ShowNekoWindow()
	{
		NekoWindow.enabled = true;
		NekoWindow.Commit();
		Cat_Hit.gameObject.SetActive(true);
	}

	/// <summary>
	/// ネコメッセージを非表示にします
	/// </summary>
	private void HideNekoTalk()
	{
		CatsTalk.enabled = false;
		CatsTalk.renderer.enabled = false;
	}

	/// <summary>
	/// ネコメッセージを表示します
	/// </summary>
	private void ShowNekoTalk()
	{
		CatsTalk.enabled = true;
		CatsTalk.renderer.enabled = true;
	}




	/// <summary>
	/// Determines whether this instance is ModeNeko.
	/// </summary>
	/// <returns><c>true</c> if this instance is mode neko; otherwise, <c>false</c>.</returns>
	public bool IsModeNeko()
	{
		//１条件：チュートリアルID
        PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
        // A missing PlayersStatus counts as human mode here, while the animation controllers treat
        // a missing NekoManager as cat mode.
        if (status != null && status.GetTutorialId() >= Consts.TUTORIAL_ID.EVENT_WIZ_CAT)
        {
            return true;
        }
        return false;
	}

    /// <summary>
    /// チュートリアルのメッセージを返す
    /// </summary>
    /// <returns>The tutorial text.</returns>
    /// <param name="_progress">Progress.</param>
    private string getTutorialText(int _progress = 0, int _id = 0)
    {
		string tutText = string.Empty;
          
        // A negative progress is treated as being outside a quest.
        if(_progress < 0 ) // クエストに居ない場合
        {
	        int rand_num = 99;
	        
	        // Range on ints excludes the upper bound: 0–6 once EX_2_OPEN is reached, otherwise
	        // 0–4. Lines AREA_05 and AREA_06 therefore appear only from EX_2_OPEN on.
	        if(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= Consts.TUTORIAL_ID.EX_2_OPEN )
	        {
		        rand_num = UnityEngine.Random.Range(0, 7);
	        } else {
				rand_num = UnityEngine.Random.Range(0, 5);
	        }
	        
			if (rand_num == 0){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_00" );
			}else if (rand_num == 1){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_01" );
			}else if (rand_num == 2){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_02" );
			}else if (rand_num == 3){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_03" );
			}else if (rand_num == 4){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_04" );
			}else if (rand_num == 5){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_05" );
			}else if (rand_num == 6){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_06" );
			}else if (rand_num == 7){
				tutText = GameString.GetString( "TUTO_WIZTALK_AREA_07" );
			}
			DumpStr = tutText;
			// Resetting the step means the next quest begins again from its start line.
			MessageStep = 0;

        } else if(_id >= 10 && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= Consts.TUTORIAL_ID.EX_3_OPEN )
        {//チャプター３ステージ０４
	        if(_progress < 30 )
	        {
				if (MessageStep == 0 ){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_3_4_START" );
					DumpStr = tutText;
					MessageStep = 1;
				}
			} else if(_progress >= 30 && _progress < 70 )
			{
				if (MessageStep == 1 ){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_3_4_30" );
					DumpStr = tutText;
					MessageStep = 2;
				}
			} else if(_progress >= 70 )
			{
				if (MessageStep == 2 ){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_3_4_70" );
					DumpStr = tutText;
					MessageStep = 3;
				}
			}
        }else{
	        int rand_num = 99;
	        bool rand_b = false;

	        if (_progress < 30)
	        {
				if (MessageStep == 0 ){
					// Values 0–33 (34 values) give START_00, 34–65 (32 values) START_01, and 66–99
					// (34 values) START_02.
					int rand_num2 = UnityEngine.Random.Range(0, 100);
					if (rand_num2 <= 33 ){
						tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_START_00" );
					}else if (rand_num2 > 33 && rand_num2 < 66 ){
						tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_START_01" );
					}else if (rand_num2 >= 66 ){
						tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_START_02" );
					}
					DumpStr = tutText;
					// 99 matches no STEP key, so the block below keeps the start line in tutText
					// and stores it again.
					rand_num = 99;
					MessageStep = 1;
					rand_b = true;
				}
	        }else
	        if (_progress >= 30 && _progress < 70)
	        {
				if (MessageStep == 1 ){
					// The middle stage picks 0–9 and remembers the pick for the final stage.
					rand_num = UnityEngine.Random.Range(0, 10);
					rand_num_1 = rand_num;
					DumpStr = tutText;
					MessageStep = 2;
					rand_b = true;
				}
	        }else
	        if (_progress >= 70 )
	        {
				if (MessageStep == 2 ){
					int rand_num_min = 0;
					int rand_num_max = 10;

					// Example: a middle pick of 7 leads to Range(0,4), so 0–3; a middle pick of 2
					// leads to Range(5,10), so 5–9. The final line therefore never repeats the
					// middle one.
					if (rand_num_1 < 5 ){
						rand_num_min = 5;
						rand_num_max = 10;
					}

					if (rand_num_1 >= 5 ){
						rand_num_min = 0;
						rand_num_max = 4;
					}

					rand_num = UnityEngine.Random.Range(rand_num_min, rand_num_max);
					MessageStep = 3;
					rand_b = true;
				}
			}else
	        {
				rand_num = 99;
			}
			
			// Maps rand_num 0–10 to a STEP key; any other value leaves tutText unchanged. The
			// result then becomes the remembered line.
			if (rand_b == true){
				if (rand_num == 0){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_00" );
				}else if (rand_num == 1){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_01" );
				}else if (rand_num == 2){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_02" );
				}else if (rand_num == 3){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_03" );
				}else if (rand_num == 4){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_04" );
				}else if (rand_num == 5){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_05" );
				}else if (rand_num == 6){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_06" );
				}else if (rand_num == 7){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_07" );
				}else if (rand_num == 8){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_08" );
				}else if (rand_num == 9){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_09" );
				}else if (rand_num == 10){
					tutText = GameString.GetString( "TUTO_WIZTALK_QUEST_STEP_10" );
				}
				
				DumpStr = tutText;
				rand_b = false;
			}
        }

        // The remembered line is converted on every call, including calls that chose nothing new.
        return Utils.ReplaceReturnCodeToLocal(DumpStr);
    }
	
	
}
