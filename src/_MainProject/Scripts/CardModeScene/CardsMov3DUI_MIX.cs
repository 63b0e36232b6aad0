/*
 * Plays the stat-change animation after cards are mixed. Open reads the before and after card data
 * from the MixCardScene singleton and slides the stat window and the gauge window into view. The
 * window tween's completion starts one of two paths. One is a chain of LevelUP_FirstAction and
 * LevelUP_Next steps, one per level in the level-up data. The other is LevelUP_Not, which also
 * plays the last partial level. Each step starts iTween value tweens that count HP, ATK, plus
 * status, EXP and the level gauge, and the gauge tween's oncomplete names the next step.
 * LevelUP_Finalize spawns the MAX effect and dialogs, then sets the CardsMov_Gousei step to 3 and,
 * after a wait, to 4. The CardsMov_Gousei skip flag is checked every frame and at each step, and
 * SkipAction writes the final values directly.
 */
using System;
using UnityEngine;
using System.Collections;

public class CardsMov3DUI_MIX : MonoBehaviour
{
#region 定数.
	/// <summary>
	/// パラメータタイプ.
	/// </summary>
	private enum PARAM_TYPE
	{
		/// <summary>
		/// Each value picks the pair of after-value texts that ChangeTextColor recolors: HP and ATK
		/// pick the plain and plus-window versions of that stat, and PLUS picks the plus status and
		/// plus limit texts.
		/// </summary>
		HP,
		ATK,
		PLUS,
	}

	/// <summary>
	/// 色定数.
	/// /// </summary>
	//ステータスダウン色.
	private readonly Color COLOR_DIS_TEXT_TOP	 	= new Color(198f/255f, 237f/255f, 255f/255f);
	/// <summary>
	/// Together with the top color, these give the gradient and outline that ChangeTextColor
	/// applies when a value drops.
	/// </summary>
	private readonly Color COLOR_DIS_TEXT_BOT		= new Color(147f/255f, 179f/255f, 245f/255f);
	private readonly Color COLOR_DIS_TEXT_OUTLINE	= new Color( 25f/255f,  41f/255f, 140f/255f);

	//ステータスアップ色.
	private readonly Color COLOR_UP_TEXT_TOP		= new Color(189f/255f, 242f/255f, 242f/255f);
	/// <summary>
	/// Together with the top color, these give the gradient and outline that ChangeTextColor
	/// applies when a value rises.
	/// </summary>
	private readonly Color COLOR_UP_TEXT_BOT		= new Color(193f/255f, 234f/255f, 186f/255f);
	private readonly Color COLOR_UP_TEXT_OUTLINE	= new Color(  0f/255f,  46f/255f,  13f/255f);
	
	//ゲージ変動時間初期設定.
	private const float	GaugeTimeDefault = 0.5f;
#endregion
#region プレファブ変数.
	// 画面UI	
    public exSpriteFont exText_LV = null;
    public exSpriteFont exText_EXP = null;
    public exSpriteFont exText_NextEXP = null;
	
    /// <summary>
    /// The plain before texts are written only when hasPlusStatus is false; otherwise the
    /// plus-window texts below are used instead.
    /// </summary>
    public exSpriteFont exText_beforeHP = null;
    public exSpriteFont exText_beforeATK = null;
    
	public exSpriteFont exText_afterHP = null;
	public exSpriteFont exText_afterATK = null;
    
	//プラスステータスウィンドウ用.
	public exSpriteFont exText_plus_beforeHP			= null;
	/// <summary>
	/// The before texts in the plus window are set once in UIFirstAction, and the after texts are
	/// rewritten by the OnUpdate callbacks on every tween frame.
	/// </summary>
	public exSpriteFont exText_plus_beforeATK			= null;
	public exSpriteFont exText_plus_afterHP				= null;
	public exSpriteFont exText_plus_afterATK			= null;
	public exSpriteFont exText_plus_beforePlusStatus	= null;
	public exSpriteFont exText_plus_afterPlusStatus		= null;
	public exSpriteFont exText_plus_beforePlusLimit		= null;
	public exSpriteFont exText_plus_afterPlusLimit		= null;

    /// <summary>
    /// Each LevelUpText prefab spawned during a level step is placed at this object's position.
    /// </summary>
    public GameObject LevelUpTextPos;

    /// <summary>
    /// The x scale of this border's child exSpriteBorder, from 0 to 1, shows how far EXP has
    /// progressed inside the current level.
    /// </summary>
    public exSpriteBorder gaugeIn = null;
	public exSprite Window = null;
	public exSprite plusStatusWindow = null;
    public exSpriteBorder GaugeWindow = null;
    /// <summary>
    /// These three digit sprites show the level as hundreds, tens and ones through SetLvNum; they
    /// are disabled together with the L and V sprites when the MAX effect appears.
    /// </summary>
    public exSpriteAnimation font0 = null;
    public exSpriteAnimation font1 = null;
    public exSpriteAnimation font2 = null;

    public exSprite exSprite_L = null;
    public exSprite exSprite_V = null;
    /// <summary>
    /// Parent and spawn position of the UI_MAX effect.
    /// </summary>
    public GameObject PT_point = null;
#endregion
#region 変数

	// カード編集前 カード情報	
	private int beforeHP;
	private int beforeATK;
	private int beforeLV;
	private int beforeEXP;
	/// <summary>
	/// These two values bound the current level: the gauge fraction is (EXP - NowLvEXP) / (NextEXP
	/// - NowLvEXP), and NextEXP - EXP is the remainder shown as NextEXP.
	/// </summary>
	private int beforeNowLvEXP;
	private int beforeNextEXP;
	// 最大レベル
	private int MaxLVs;
	// カード編集後 カード情報
	private int AfterHP;
	private int AfterATK;
	private int AfterLV;
	private int AfterEXP;
	private int AfterNowLvEXP;
	private int AfterNextEXP;
	
	/// <summary>
	/// Set in Open when any mixed card after index 0 has resetType 2; it takes precedence over the
	/// skill-up dialog when there is no EX awake.
	/// </summary>
	private bool isAwakeReset;		// 覚醒スキルレベルリセットフラグ
	private bool isAwakeSkillUp;	// 覚醒スキルレベルアップフラグ
	private int oldAwakeSkillLevel;	// 変更前の覚醒レベル
	private int newAwakeSkillLevel;	// 変更後の覚醒レベル
	
	private bool isPlusStatusUp;		// プラスステータスアップフラグ.
	private int oldPlusStatus;			// 変更前のプラスステータス.
	private int newPlusStatus;			// 変更後のプラスステータス.
	private bool isPlusLimitUp;			// プラスステータス上限アップフラグ.
	private int oldPlusLimit;			// 変更前の上限.
	private int newPlusLimit;			// 変更後の上限.
	
	private bool			isExAwake			= false;	// EX覚醒フラグ
	private SkillData[] 	composedExAwakes	= null;		// 合成で取得したEX覚醒のデータ

	/// <summary>
	/// True when total EXP did not drop. It decides whether the gauge fills from 0 to 1 or drains
	/// from 1 to 0, and whether the shown level counts up or down.
	/// </summary>
	private bool			isProgress		= true;			// ゲージが進行(達成ゲージ)方向と退行(不足ゲージ)方向のフラグ
	/// <summary>
	/// An ArrayList of LevelUpInfoData, one entry per level step; its Count becomes
	/// LevelUpCountMax.
	/// </summary>
	private ArrayList 	AfterlevelData  	= null;
	/// <summary>
	/// Duration of the gauge tween. The number tweens run 0.05 seconds shorter, so they finish just
	/// before the gauge's oncomplete starts the next step. Each LevelUP_Next shortens it by 0.02,
	/// down to a floor of 0.3.
	/// </summary>
	private float		GaugeTime			= GaugeTimeDefault;
	/// <summary>
	/// Chooses both the visible window and which set of texts the update callbacks write.
	/// </summary>
	private bool		hasPlusStatus		= false;			//現在の状態.
	private exSprite	currentWindow		= null;				//現在のウィンドウ.
	private Vector3 	Default_WindowPosition;					// 戻る位置
	private Vector3 	Default_GaugeWindowPosition;
	/// <summary>
	/// Gauge x scales at the start and end of the animation, from 0 to 1; both stay 0 unless a
	/// nonzero percentage is computed.
	/// </summary>
	private float 		StartScale;
	private float 		LastScale;
	/// <summary>
	/// Created once, sized to AfterLV, on the first LevelUP_Next. It is indexed by LevelUpCountNow,
	/// which starts at 1 there, so slot 0 is never filled.
	/// </summary>
	private GameObject[]	levelupText; 
	private bool IsSetLVUPOBJ = false;
	
	/// <summary>
	/// Makes LevelUP_Finalize run its work once. The normal chain and SkipAction can both schedule
	/// it, and while the skip flag is set, Update calls SkipAction every frame.
	/// </summary>
	private bool IsFinalized = false;
	
	//MAXLVのエフェクト再生を１回にする為の処理
	private bool IsMaxObj = false;
	/// <summary>
	/// Holds the single UI_MAX effect; IsMaxObj keeps a second one from being spawned.
	/// </summary>
	private GameObject max_obj = null;
	
	/// <summary>
	/// LevelUpCountNow is raised in LevelUP_Next before use, so step n reads table entry n and
	/// compares it with entry n-1.
	/// </summary>
	private int LevelUpCountMax	= 0;			//	レベルアップするカウント.
	private int LevelUpCountNow = 0;			//	レベルアップカウント.
	/// <summary>
	/// Sized LevelUpCountMax+1. Entries 0 to Count-1 come from AfterlevelData, and the trailing
	/// entry is never written, so it stays 0.
	/// </summary>
	private int[] LevelUpInfo_Lv		= null;
	private int[] LevelUpInfo_Exp		= null;
	private int[] LevelUpInfo_Hp		= null;
	private int[] LevelUpInfo_ATK		= null;
	private int[] LevelUpInfo_PlusStatus= null;		// 合成イベント毎のプラスステータス増加分.
	private int[] LevelUpInfo_PlusLimit	= null;		// 合成イベント毎の上限変動分.
#endregion

	/// <summary>
	/// Runs the whole setup once, when the component starts.
	/// </summary>
	private void Start()
	{
		Open(); 
	}
	
	/// <summary>
	/// While skipping, SkipAction runs every frame, rewriting the final values and starting new
	/// tweens; IsFinalized keeps the ending work from repeating.
	/// </summary>
	private void Update () {
		//スキップ.
		if(EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip() == true)
		{
			SkipAction();
		}


	}

	/// <summary>
	/// 開く
	/// </summary>
	private void Open()
	{
		// Step 2 marks this animation as running; LevelUP_Finalize later sets step 3 and GoNextOk
		// sets step 4.
		EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(2);
        MixCardScene Scene = EL_Singleton<MixCardScene>.GetInstance();

        EditCardInfo BeforeDispCard = Scene.GetBeforeMixBase();
		beforeHP 			= BeforeDispCard.nowHp; 
		beforeATK 			= BeforeDispCard.attack; 
		beforeLV 			= BeforeDispCard.nowLv;
		beforeEXP 			= BeforeDispCard.totalExp; 
		beforeNowLvEXP 		= BeforeDispCard.nowExp;
		beforeNextEXP 		= BeforeDispCard.nextExp;

        EditCardInfo AfterDispCard = Scene.GetAfterMixBase();
		AfterHP 			= AfterDispCard.nowHp; 
		AfterATK 			= AfterDispCard.attack; 
		AfterLV 			= AfterDispCard.nowLv;
		AfterEXP 			= AfterDispCard.totalExp; 
		AfterNowLvEXP 		= AfterDispCard.nowExp;
		AfterNextEXP 		= AfterDispCard.nextExp;
		
		// Equal EXP counts as progress, so the gauge fills rather than drains.
		isProgress = beforeEXP <= AfterEXP;
		
		int max_count = Scene.GetMixCount(); 		// 使用されたカード個数
		
		EditCardInfo[] CardInfo_Array = Scene.GetMixInfo();
		// Index 0 is not checked, null entries are passed over, and the first entry with resetType
		// 2 sets the flag and ends the scan.
		for(int mix_no = 1 ; mix_no < max_count ; mix_no++)
		{
			EditCardInfo CardInfo = CardInfo_Array[mix_no];
			
			if(CardInfo != null)
			{
                //リセットチェック
				if(CardInfo.resetType == 2)
				{
					isAwakeReset = true;
					break;
				}
			}
		}
		
		// 最大Lv
		MaxLVs = AfterDispCard.maxLv;

		// レベルアップ情報を取得
		AfterlevelData = Scene.GetAfterLevelData();
		
		// 覚醒スキルレベルアップ情報を取得
		MixCardScene.AwakeLevelUpInfo AwakeLevelUp_Info = Scene.GetAwakeLevelUpInfo();
		// The old and new levels are kept only to compute the level gain shown in the awake
		// dialog.
		isAwakeSkillUp = AwakeLevelUp_Info.isAwakeSkillUp;
		oldAwakeSkillLevel = AwakeLevelUp_Info.oldAwakeSkillLevel;
		newAwakeSkillLevel = AwakeLevelUp_Info.newAwakeSkillLevel;

		MixCardScene.PlusStatusResultInfo PlusStatusResult = Scene.PlusStatusResult;
		oldPlusStatus = PlusStatusResult.oldPlusStatus;
		newPlusStatus = PlusStatusResult.newPlusStatus;
		oldPlusLimit = PlusStatusResult.oldPlusLimit;
		newPlusLimit = PlusStatusResult.newPlusLimit;

		isPlusStatusUp = PlusStatusResult.IsPlusStatusUp();
		isPlusLimitUp = PlusStatusResult.IsPlusLimitUp();

		// ExAwakeData may be null, in which case isExAwake stays false and no EX awake dialog is
		// shown.
		CardCompoAction.ComposedExAwakeData composedExAwakeData = Scene.ExAwakeData;
		if(composedExAwakeData != null)
		{
			isExAwake = composedExAwakeData.composedNum > 0;
			composedExAwakes = composedExAwakeData.composedExAwakes;
		}
			
		
		// 達成率割合を計算
		int GaugeWidth = beforeNextEXP - beforeNowLvEXP;				// LVゲージ全体数
		// Example: NowLvEXP 100, NextEXP 200 and EXP 150 give a width of 100 and progress of 50,
		// so perCulc returns 50 and StartScale becomes 0.5. If either value is 0, StartScale keeps
		// its default of 0.
		int CulcGaugefloat = beforeEXP - beforeNowLvEXP;				// 現EXP - 現LVEXP // 赤ゲージ割合
		if(GaugeWidth != 0 && CulcGaugefloat != 0)
		{
			int getPercent = perCulc(CulcGaugefloat, GaugeWidth);		// 赤ゲージ //白ゲージの基準
			// perCulc rounds up, so any small positive fraction gives at least 1 percent; only a
			// zero or negative result takes the zero branch.
			if(getPercent > 0)
			{
				StartScale = (float)getPercent*0.01f;
				gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2( StartScale, 1);
				gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
			}
			else
			{
				StartScale = 0;			
				gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2( StartScale, 1);
				gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
			}
		}
		// The plus window is used when the new plus status is positive or the limit rose, even
		// when the plus status itself did not change.
		hasPlusStatus = newPlusStatus > 0 || newPlusLimit > oldPlusLimit;
		Window.gameObject.SetActive(!hasPlusStatus);
		plusStatusWindow.gameObject.SetActive(hasPlusStatus);

		// AfterlevelData must be non-null here, because Count is read without a check.
		LevelUpCountMax	= AfterlevelData.Count;
		if(LevelUpCountMax > 0)	//レベルアップする？
		{
			LevelUpInfoData LoopTable = new LevelUpInfoData();
			// All six tables get one extra slot, so the index LevelUpCountMax used later stays in
			// range.
			LevelUpInfo_Lv		= new int[LevelUpCountMax+1];
			LevelUpInfo_Exp		= new int[LevelUpCountMax+1];
			LevelUpInfo_Hp		= new int[LevelUpCountMax+1];
			LevelUpInfo_ATK		= new int[LevelUpCountMax+1];
			LevelUpInfo_PlusStatus = new int[LevelUpCountMax+1];
			LevelUpInfo_PlusLimit = new int[LevelUpCountMax+1];
		
			for(int j = 0; j < LevelUpCountMax; j++) 
			{
				LoopTable = (LevelUpInfoData) AfterlevelData[j];
				LevelUpInfo_Lv[j]	= LoopTable.lv;
				LevelUpInfo_Exp[j]	= LoopTable.exp;
				LevelUpInfo_Hp[j]	= LoopTable.hp;
				LevelUpInfo_ATK[j]	= LoopTable.attack;
				
				//プラスステータスの上昇分.
				float DifferPlusStatus = (float)newPlusStatus - (float)oldPlusStatus;
				// The plus values are spread linearly over the steps, using j/Count. Example: old
				// 0, new 10 and Count 4 give 0, 2, 5 and 8, because Mathf.RoundToInt rounds 2.5 to
				// 2 and 7.5 to 8. The exact new value is reached later in LevelUP_Not.
				float per = (float)j / (float)LevelUpCountMax;
				LevelUpInfo_PlusStatus[j] = oldPlusStatus + Mathf.RoundToInt(DifferPlusStatus * per);
				float DifferPlusLimit = (float)newPlusLimit - (float)oldPlusLimit;
				LevelUpInfo_PlusLimit[j] = oldPlusLimit + Mathf.RoundToInt(DifferPlusLimit * per);
			}						
		}
		
		// currentWindow is the window that slides in and whose arrival continues the sequence.
		currentWindow = Window;
		if(hasPlusStatus)
		{
			currentWindow = plusStatusWindow;
		}

		// The default positions are saved first, because UIFirstAction tweens back to them after
		// the windows are pushed 600 units down and 600 units right.
		Default_WindowPosition = currentWindow.gameObject.transform.position;
		currentWindow.gameObject.transform.position = new Vector3
															(currentWindow.gameObject.transform.position.x, 
															 currentWindow.gameObject.transform.position.y - 600,
															 currentWindow.gameObject.transform.position.z);
		
		Default_GaugeWindowPosition = GaugeWindow.gameObject.transform.position;
		GaugeWindow.gameObject.transform.position = new Vector3
															(GaugeWindow.gameObject.transform.position.x + 600,
															 GaugeWindow.gameObject.transform.position.y, 
															 GaugeWindow.gameObject.transform.position.z);
		
		// Starts the slide-in; everything after it is driven by tween callbacks.
		UIFirstAction();
	}
	
	/// <summary>
	/// 色変更.
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="before">変更前.</param>
	/// <param name="after">変更後.</param>
	private void ChangeTextColor(PARAM_TYPE type, int before, int after)
	{
		//ターゲットスプライトフォント.
		exSpriteFont[] targetSpriteFont	= null;
		
		//タイプに応じて処理分け.
		switch(type)
		{
		case PARAM_TYPE.HP:
			targetSpriteFont = new exSpriteFont[]
								{
									exText_afterHP,
									exText_plus_afterHP
								};
			break;
		case PARAM_TYPE.ATK:
			targetSpriteFont = new exSpriteFont[]
								{
									exText_afterATK,
									exText_plus_afterATK
								};
			break;
		case PARAM_TYPE.PLUS:
			targetSpriteFont = new exSpriteFont[]
								{
									exText_plus_afterPlusStatus,
									exText_plus_afterPlusLimit
								};
			break;
		}
		
		//アップかダウンか.
		if(before < after)
		{
			// Rising values get the up colors and falling values the down colors; equal values
			// leave the current colors as they are. Both texts of the pair are recolored,
			// whichever window is visible.
			foreach(exSpriteFont font in targetSpriteFont)
			{
				Utils.SetSpriteFontColor(font, COLOR_UP_TEXT_TOP, COLOR_UP_TEXT_BOT, COLOR_UP_TEXT_OUTLINE, true);
			}
		}
		else if(before > after)
		{
			foreach(exSpriteFont font in targetSpriteFont)
			{
				Utils.SetSpriteFontColor(font, COLOR_DIS_TEXT_TOP, COLOR_DIS_TEXT_BOT, COLOR_DIS_TEXT_OUTLINE, true);
			}
		}
	}
	
#region "演出関数"
	/// <summary>
	/// 初動ウィンドウIN.
	/// </summary>
	private void UIFirstAction()
	{
		// The gauge is set again here, because Open touches it only when both EXP terms are
		// nonzero.
		gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2( StartScale, 1);
		gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
		
		SetLvNum(beforeLV);
		
		exText_EXP.GetComponentInChildren<exSpriteFont>().text = beforeEXP.ToString();
		exText_EXP.GetComponentInChildren<exSpriteFont>().Commit();
		
		// NextEXP stays blank until the first NextEXP tween writes it.
		exText_NextEXP.GetComponentInChildren<exSpriteFont>().text = string.Empty;
		exText_NextEXP.GetComponentInChildren<exSpriteFont>().Commit();
		
		// The gauge window arrives in 0.2 seconds and the stat window in 0.3 seconds. Only the
		// stat window's completion calls UIFirstActionEnd, so the sequence waits for the slower
		// one.
		iTween.MoveTo(GaugeWindow.gameObject, iTween.Hash(new object[]
																				{
																					"x"			, Default_GaugeWindowPosition.x,
																					"time"		, 0.2f,
																					"easeType"	, iTween.EaseType.easeOutCirc
																				}));
		
		iTween.MoveTo(currentWindow.gameObject, iTween.Hash(new object[]
																				{
																					"y"			, Default_WindowPosition.y,
																					"time"		, 0.3f,
																					"easeType"	, iTween.EaseType.easeOutCirc,
																					"oncomplete", "UIFirstActionEnd",
																					"oncompletetarget", this.gameObject
																				}));
		
		// Before values below 1 are shown as 1 by AdjustZeroAndLessToOne, and the after callbacks
		// do the same, except for ATK in the plus window.
		if(hasPlusStatus)
		{
			exText_plus_beforeHP.text = Utils.AdjustZeroAndLessToOne(beforeHP).ToString();
			exText_plus_beforeHP.Commit();
			
			exText_plus_beforeATK.text = Utils.AdjustZeroAndLessToOne(beforeATK).ToString();
			exText_plus_beforeATK.Commit();
			
			exText_plus_beforePlusStatus.text = string.Format(GameString.GetString("CARD_PLUS_STATUS"), oldPlusStatus);
			exText_plus_beforePlusStatus.Commit();
			
			exText_plus_beforePlusLimit.text = "/" + oldPlusLimit.ToString();
			exText_plus_beforePlusLimit.Commit();
		}
		else
		{
			exText_beforeHP.GetComponentInChildren<exSpriteFont>().text = Utils.AdjustZeroAndLessToOne(beforeHP).ToString();
			exText_beforeHP.GetComponentInChildren<exSpriteFont>().Commit();
			
			exText_beforeATK.GetComponentInChildren<exSpriteFont>().text = Utils.AdjustZeroAndLessToOne(beforeATK).ToString();
			exText_beforeATK.GetComponentInChildren<exSpriteFont>().Commit();
		}
	}
	
	/// <summary>
	/// ウィンドウIN後、演出.
	/// </summary>
	private void UIFirstActionEnd()
	{
		// With no level steps, the whole change is played inside one level by LevelUP_Not.
		if(EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip() == false)
		{
			if(LevelUpCountMax > 0)
			{
				LevelUP_FirstAction("LevelUP_Next");
			}
			else
			{
				LevelUP_Not();                
			}
		}
		else
		{
			SkipAction();
		}
	}


	//レベルアップアクション.
	private void LevelUP_FirstAction(string in_handle)
	{       
		if(EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip() == false)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn); 
			// When EXP dropped and the bar is already empty, there is nothing to drain in this
			// level. The EXP tween starts and LevelUP_Next is called at once, without the gauge
			// tween or the stat tweens.
			if(!isProgress && StartScale == 0)
			{
				iTweenEXPAction(beforeEXP, LevelUpInfo_Exp[LevelUpCountNow]);
				LevelUP_Next();
			}
			else
			{
				// The duration is reset to the default before the first step. The gauge then runs
				// from StartScale to 1 when filling, or to 0 when draining, and its completion
				// calls in_handle, normally LevelUP_Next.
				GaugeTime = GaugeTimeDefault;
                iTweenHPAction(beforeHP,  LevelUpInfo_Hp[LevelUpCountNow]);
                ChangeTextColor(PARAM_TYPE.HP, beforeHP, LevelUpInfo_Hp[LevelUpCountNow]);
                iTweenATKAction(beforeATK, LevelUpInfo_ATK[LevelUpCountNow]);
                ChangeTextColor(PARAM_TYPE.ATK, beforeATK, LevelUpInfo_ATK[LevelUpCountNow]);
				iTweenPlusStatusAction(oldPlusStatus, LevelUpInfo_PlusStatus[LevelUpCountNow]);
				iTweenPlusLimitAction(oldPlusLimit, LevelUpInfo_PlusLimit[LevelUpCountNow]);
                ChangeTextColor(PARAM_TYPE.PLUS, oldPlusStatus, LevelUpInfo_PlusStatus[LevelUpCountNow]);

				//NextEXPは固定値！！ for文時の初回時は固定.EXP,NextEXP,Lvゲージの飛び率計算は正常.
				int RemainEXP = beforeNextEXP - beforeEXP;
				// Example: NextEXP 200 and EXP 150 make NextEXP count down from 50 to 0 while the
				// gauge fills.
				iTweenNEXPAction(RemainEXP, 0);
				//EXPは可変値. for文中では毎回計算.
				iTweenEXPAction(beforeEXP, LevelUpInfo_Exp[LevelUpCountNow]);
				
				//Lvゲージ値飛び(初動は百分率で全体を進める)
				iTweengaugeAction(StartScale, isProgress ? 1 : 0, in_handle);
			}
		}
		else
		{
			SkipAction();
		}
	}
	/// <summary>
	/// 必要経験値ゲージのカウント開始用のみ
	/// </summary>
	private void LevelUP_Next()
	{
		// The sound plays on every call, including calls made while skipping.
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		if(!IsSetLVUPOBJ)
		{
			IsSetLVUPOBJ = true;
			// The array is sized to AfterLV, so LevelUpCountNow must stay below AfterLV when a
			// LevelUpText is stored.
			levelupText = new GameObject[AfterLV];
		}
		
		if(EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip() == false)
		{
			// The counter is raised first, so entry LevelUpCountNow-1 is the value reached by the
			// previous step.
			LevelUpCountNow++; //レベルアップ回数
			
			//レベルアップしたエフェクトマークが消えちゃうのでゲームオブジェクトでやっときます
			if(isProgress == true)
			{
				levelupText[LevelUpCountNow] = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/LevelUpText"));
				levelupText[LevelUpCountNow].transform.parent = this.gameObject.transform;
				levelupText[LevelUpCountNow].transform.position = LevelUpTextPos.transform.position;
			}
			int LV = 0;
			if(isProgress == true)
			{
				// Example: with beforeLV 5, the third call shows level 8. When counting down, a
				// level list of one entry or fewer shows 1; otherwise beforeLV minus the count is
				// shown.
				LV = beforeLV + LevelUpCountNow;
			}
			else
			{
				LV = AfterlevelData.Count <= 1 ? 1 : beforeLV - LevelUpCountNow;
			}
			
			SetLvNum(LV);
			
			// Example: 0.5 becomes 0.48, then 0.46, and so on, until the 0.3 floor is reached
			// after ten steps, so long level chains speed up.
			GaugeTime -= 0.02f;
			if (GaugeTime <= 0.3f) GaugeTime = 0.3f;
			
			string handle = string.Empty;
			// While steps remain, another step is chained with the LevelUP_Next handle. At the
			// last step, LevelUP_Not plays the final partial level instead.
			if(LevelUpCountNow < LevelUpCountMax)
			{
				handle = "LevelUP_Next";
				
                // Stat tweens run between consecutive table entries, but colors are always
                // compared with the original before values, so they show the total change so far.
                iTweenHPAction(LevelUpInfo_Hp[(LevelUpCountNow- 1)],  LevelUpInfo_Hp[LevelUpCountNow]);
                ChangeTextColor(PARAM_TYPE.HP, beforeHP, LevelUpInfo_Hp[LevelUpCountNow]);
                iTweenATKAction(LevelUpInfo_ATK[(LevelUpCountNow- 1)],  LevelUpInfo_ATK[LevelUpCountNow]);
                ChangeTextColor(PARAM_TYPE.ATK, beforeATK, LevelUpInfo_ATK[LevelUpCountNow]);
				iTweenPlusStatusAction(LevelUpInfo_PlusStatus[(LevelUpCountNow)-1], LevelUpInfo_PlusStatus[LevelUpCountNow]);
				iTweenPlusLimitAction(LevelUpInfo_PlusLimit[(LevelUpCountNow)-1], LevelUpInfo_PlusLimit[LevelUpCountNow]);
                ChangeTextColor(PARAM_TYPE.PLUS, oldPlusStatus, LevelUpInfo_PlusStatus[LevelUpCountNow]);
                // カード経験値配布
                if(isProgress == true)
					{
					// When filling, EXP counts from the previous table entry to the current one,
					// and NextEXP counts down from their difference to 0.
					iTweenEXPAction(LevelUpInfo_Exp[(LevelUpCountNow - 1)], LevelUpInfo_Exp[LevelUpCountNow]);
                	iTweenNEXPAction(LevelUpInfo_Exp[LevelUpCountNow]-LevelUpInfo_Exp[(LevelUpCountNow - 1)], 0);
				}
				else
				{
					// When draining, the first step starts from beforeEXP; later steps start two
					// entries back and end one entry back, and NextEXP counts up from 0 by that
					// difference.
					float _in_start = (LevelUpCountNow < 2) ? beforeEXP : LevelUpInfo_Exp[(LevelUpCountNow - 2)];
					float _in_end =  LevelUpInfo_Exp[(LevelUpCountNow - 1)];
					iTweenEXPAction(_in_start, _in_end);
					iTweenNEXPAction(0, (_in_start - _in_end));
				}
				
				//経験値ゲージ値飛び
				if(isProgress == true)
				{
					// The gauge refills from empty, or drains from full, for every whole level
					// step.
					iTweengaugeAction(0,1, handle);
				}
				else
				{
					iTweengaugeAction(1,0, handle);
				}
			}
			else
			{
				LevelUP_Not();
			}
		}
		else
		{
			SkipAction();
		}
	}
	/// <summary>
	/// レベルアップ無しの場合
	/// </summary>
	private void LevelUP_Not()
	{
		// There are two paths: after level steps it plays the last level from the table's final
		// entry, and with no steps it tweens from the before values to the after values inside one
		// level.
		if(EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip() == false)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn); 
			
            //最終目的ゲージを取得.
			float GaugeWidth = AfterNextEXP - AfterNowLvEXP;
			// Example: AfterNowLvEXP 300, AfterNextEXP 400 and AfterEXP 325 give 25 percent, so
			// LastScale is 0.25. A zero width or zero progress leaves LastScale at its earlier
			// value.
			float CulcGaugefloat =  AfterEXP - AfterNowLvEXP;
			if(GaugeWidth != 0 && CulcGaugefloat != 0)
			{
				int getPercent = perCulc(CulcGaugefloat, GaugeWidth);
				if(getPercent != 0)
				{
					LastScale = (float)getPercent*0.01f;
					// The final fill gets the full default duration again, however much the level
					// steps shortened it.
					GaugeTime = 0.5f;
				}
				else
				{
					LastScale = 0;
				}
			}
	
		if(LevelUpCountMax > 0)
		{
		// At or above the max level, the numbers are set directly and the gauge is left empty by
		// MaxLVAction.
		if(AfterLV >= MaxLVs) {
                MaxLVAction();
			}
		else
		{		
                // Here LevelUpCountNow equals LevelUpCountMax, so index LevelUpCountNow-1 is the
                // last table entry filled from the level data.
                iTweenHPAction(LevelUpInfo_Hp[(LevelUpCountNow - 1)], AfterHP);
            	ChangeTextColor(PARAM_TYPE.HP, beforeHP, AfterHP);
                iTweenATKAction(LevelUpInfo_ATK[(LevelUpCountNow - 1)], AfterATK);
            	ChangeTextColor(PARAM_TYPE.ATK, beforeATK, AfterATK);
				iTweenPlusStatusAction(LevelUpInfo_PlusStatus[(LevelUpCountNow)-1], newPlusStatus);
				iTweenPlusLimitAction(LevelUpInfo_PlusLimit[(LevelUpCountNow)-1], newPlusLimit);
                ChangeTextColor(PARAM_TYPE.PLUS, oldPlusStatus, newPlusStatus);

             	// LevelUpCountNow indexes the trailing table entry, which Open never writes, so it
             	// is 0 and SimNowEXP equals AfterNowLvEXP.
             	int SimNowEXP = AfterNowLvEXP - LevelUpInfo_Exp[LevelUpCountNow];
				int LvWidthEXP = AfterNextEXP - AfterNowLvEXP;
				int RemainEXP = AfterNextEXP - AfterEXP;
				// When filling, NextEXP counts down from the full level width to the remainder and
				// the gauge grows from 0 to LastScale; when draining, the gauge empties from 1 to
				// 0.
				if(isProgress == true)
				{
					iTweenNEXPAction(LvWidthEXP, RemainEXP);
					iTweenEXPAction(SimNowEXP, AfterEXP);
					iTweengaugeAction(0,LastScale, "LevelUP_Finalize");
				}
				else
				{
					iTweenNEXPAction(0, LvWidthEXP);
					iTweenEXPAction(LvWidthEXP, AfterEXP);
					iTweengaugeAction(1, 0, "LevelUP_Finalize");
				}
            }
        }
        else
        {
            //経験値ゲージ割合を計算
            float BeforeGaugeWidth = beforeNextEXP - beforeNowLvEXP;
            float Percent = beforeEXP - beforeNowLvEXP;
            int getPercent = perCulc(Percent, BeforeGaugeWidth);
         
            StartScale = (float)getPercent * 0.01f;
            
            iTweenHPAction(beforeHP, AfterHP);
        	ChangeTextColor(PARAM_TYPE.HP, beforeHP, AfterHP);
            iTweenATKAction(beforeATK, AfterATK);
        	ChangeTextColor(PARAM_TYPE.ATK, beforeATK, AfterATK);
			iTweenPlusStatusAction(oldPlusStatus, newPlusStatus);
			iTweenPlusLimitAction(oldPlusLimit, newPlusLimit);
            ChangeTextColor(PARAM_TYPE.PLUS, oldPlusStatus, newPlusStatus);

            // Example: a remainder of 50 before and 20 after makes NextEXP count from 50 to 20.
            int BeforeRemainEXP = beforeNextEXP - beforeEXP;
            int AfterRemainEXP = AfterNextEXP - AfterEXP;

            iTweenNEXPAction(BeforeRemainEXP, AfterRemainEXP);
            iTweenEXPAction(beforeEXP, AfterEXP);

            iTweengaugeAction(StartScale, LastScale, "LevelUP_Finalize");
        }
		}
		else
		{
			SkipAction();
		}
	}
	
	
	
	/// <summary>
	/// 演出全て終了して解放させるFunction.
	/// </summary>
	private void LevelUP_Finalize()
	{
		// Several tweens can end here, for example from repeated skipping, so only the first call
		// does the work.
		if(IsFinalized == false)
		{
			IsFinalized = true;
			// Time.timeScale is restored to normal speed before the following UI runs.
			Time.timeScale = 1;
			if(AfterLV >= MaxLVs)
			{
				if(IsMaxObj == false)
				{
					// The level digits and the L and V sprites are hidden, so the UI_MAX effect
					// shows in their place.
					exSprite_L.GetComponent<exSprite>().enabled = false;					
					exSprite_V.GetComponent<exSprite>().enabled = false;
					font0.GetComponent<exSprite>().enabled = false;					
					font1.GetComponent<exSprite>().enabled = false;
					font2.GetComponent<exSprite>().enabled = false;
																
					IsMaxObj = true;
					//エフェクトオブジェクト生成
					max_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/UI_MAX"));
					max_obj.transform.parent = PT_point.transform;
					max_obj.transform.position = PT_point.transform.position;
				}				
			}

			// Step 3 is set now, and iTweenEndWait sets step 4 half a second later.
			EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(3); // Step3:UI移動
            iTweenEndWait(); // 演出終了後のウェイト
			
			// With EX awake, the EX awake dialog is created and DialogManager gets either the
			// awake-up text or empty strings. Without it, the reset dialog wins over the skill-up
			// dialog, and both auto-destroy.
			if(isExAwake == true)
			{
				// EX覚醒取得ダイアログ
				GameObject obj = Instantiate(Resources.Load("Prefabs/EditCard/Decompo/ComposedExAwakeDialog")) as GameObject;
				if(obj != null)
				{
					ComposedExAwakeDialog exAwakeDialog = obj.GetComponent<ComposedExAwakeDialog>();
					exAwakeDialog.SetIsExAwake(isExAwake);
					exAwakeDialog.SetComposedExAwakes(composedExAwakes);
				}
				if(isAwakeSkillUp == true)
				{
					// The level gain is the difference between the new and old awake levels, for
					// example 3 - 1 gives 2.
					int upNum = newAwakeSkillLevel - oldAwakeSkillLevel;
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_AWAKE_DIALOG_TITLE"),
							 string.Format(GameString.GetString("CARD_AWAKE_DIALOG_DESCRIPTION"), upNum));
				}
				else
				{
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, string.Empty, string.Empty);
				}
			}
			else
			{
				if(isAwakeSkillUp == true && isAwakeReset == false)
				{
					// スキル覚醒レベルアップダイアログ
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					int upNum = newAwakeSkillLevel - oldAwakeSkillLevel;
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_AWAKE_DIALOG_TITLE"),
							 string.Format(GameString.GetString("CARD_AWAKE_DIALOG_DESCRIPTION"), upNum));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				}
				else if(isAwakeReset == true)
				{
					// スキル覚醒レベルリセットダイアログ
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_AWAKE_RESET_DIALOG_TITLE"),
						 GameString.GetString("CARD_AWAKE_RESET_DIALOG_DESCRIPTION"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				}
			}
		}
	}

	/// <summary>
	/// 演出終了待ち.
	/// </summary>
	private void iTweenEndWait()
	{
	    // A 0.5 second linear tween with an empty update callback acts only as a timer, whose
	    // completion calls GoNextOk.
	    iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, 1.0f,
			"to"			, 0.0f,
			"time"			, 0.5f,
			"onupdate"		, "OnUpdateWait",
            "easeType"		, iTween.EaseType.linear,
			"oncomplete"	, "GoNextOk",
			"oncompletetarget", this.gameObject
    	}));
	}
	/// <summary>
	/// 次のシーケンスへ進む.
	/// </summary>
	private void GoNextOk()
	{
		// Step 4 tells CardsMov_Gousei that this animation is done.
		EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(4);
	}
	/// <summary>
	/// 待機中の処理.
	/// </summary>
    private void OnUpdateWait(float param)
	{
	}
	
	// 演出終了後の表示
	private void MaxLVAction()
	{
		// All values are written at their final state and NextEXP shows 0. The 0-to-0 gauge tween
		// exists only to reach LevelUP_Finalize after GaugeTime.
		SetLvNum(AfterLV);
		OnUpdateAfterHPValue(AfterHP);
		ChangeTextColor(PARAM_TYPE.HP, beforeHP, AfterHP);
		OnUpdateAfterATKValue(AfterATK);
		ChangeTextColor(PARAM_TYPE.ATK, beforeATK, AfterATK);
		OnUpdateAfterNEXPValue(0);
		OnUpdateAfterEXPValue(AfterEXP);
		OnUpdateAfterPlusStatusValue(newPlusStatus);
		OnUpdateAfterPlusLimitValue(newPlusLimit);
		ChangeTextColor(PARAM_TYPE.PLUS, oldPlusStatus, newPlusStatus);
		iTweengaugeAction(0, 0, "LevelUP_Finalize");
	}
	
	/// <summary>
	/// スキップ.
	/// </summary>
	private void SkipAction()
	{
		// Skipping at max level uses the same direct display as reaching the max level normally.
		if(AfterLV >= MaxLVs)
		{
			MaxLVAction();
		}
		else
		{
			// The counter is set to the last step, so any chained step that still arrives sees no
			// steps remaining.
			LevelUpCountNow = LevelUpCountMax;
						
			//最終目的ゲージを取得.
			float GaugeWidth = AfterNextEXP - AfterNowLvEXP;
			float CulcGaugefloat =  AfterEXP - AfterNowLvEXP;
			int getPercent = perCulc(CulcGaugefloat, GaugeWidth);
			if(getPercent != 0)
			{
				LastScale = (float)getPercent*0.01f;
				GaugeTime = 0.5f;
			}
			else
			{
				LastScale = 0;			
			}
				
			SetLvNum(AfterLV);
			OnUpdateAfterHPValue(AfterHP);
			ChangeTextColor(PARAM_TYPE.HP, beforeHP, AfterHP);
			OnUpdateAfterATKValue(AfterATK);
			ChangeTextColor(PARAM_TYPE.ATK, beforeATK, AfterATK);
			// The final values are written immediately, so the display is correct before any tween
			// frame runs.
			OnUpdateAfterNEXPValue(AfterNextEXP);
			OnUpdateAfterEXPValue(AfterEXP);
			OnUpdateAfterPlusStatusValue(newPlusStatus);
			OnUpdateAfterPlusLimitValue(newPlusLimit);
			ChangeTextColor(PARAM_TYPE.PLUS, oldPlusStatus, newPlusStatus);

			int RemainEXP = AfterNextEXP - AfterEXP;
			// Tweens whose start and end are equal hold the texts at their final values, and the
			// gauge tween's completion reaches LevelUP_Finalize.
			iTweenNEXPAction(RemainEXP, RemainEXP);
			iTweenEXPAction(AfterEXP, AfterEXP);

			iTweengaugeAction(LastScale, LastScale, "LevelUP_Finalize");
		}
	}
#endregion

#region "値飛び関数"
	/// <summary>
	/// The gauge is eased with easeOutCirc over GaugeTime. Its oncomplete calls the named method on
	/// this object, which is how the animation steps chain.
	/// </summary>
	private void iTweengaugeAction(float in_Start_X, float in_End_X, string in_handle)
	{
	    iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, in_Start_X,
			"to"			, in_End_X,
			"time"			, GaugeTime,
			"onupdate"		, "OnUpdateGaugeWidth",
            "easeType"		, iTween.EaseType.easeOutCirc,
			"oncomplete"	, in_handle,
			"oncompletetarget", this.gameObject
    	}));
	}
	/// <summary>
	/// This and the following value tweens are linear, have no completion, and run 0.05 seconds
	/// shorter than the gauge tween.
	/// </summary>
	private void iTweenHPAction(float in_Start, float in_End)
	{
	    iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, in_Start,
			"to"			, in_End,
			"time"			, GaugeTime -0.05f,
			"onupdate"		, "OnUpdateAfterHPValue",
            "easeType"		, iTween.EaseType.linear
    	}));
	}
	private void iTweenATKAction(float in_Start, float in_End)
	{
	    iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, in_Start,
			"to"			, in_End,
			"time"			, GaugeTime -0.05f,
			"onupdate"		, "OnUpdateAfterATKValue",
            "easeType"		, iTween.EaseType.linear
    	}));
	}
	
	private void iTweenPlusStatusAction(float in_Start, float in_End)
	{
		iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, in_Start,
			"to"			, in_End,
			"time"			, GaugeTime -0.05f,
			"onupdate"		, "OnUpdateAfterPlusStatusValue",
            "easeType"		, iTween.EaseType.linear
    	}));
	}
	
	private void iTweenPlusLimitAction(float in_Start, float in_End)
	{
		iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, in_Start,
			"to"			, in_End,
			"time"			, GaugeTime -0.05f,
			"onupdate"		, "OnUpdateAfterPlusLimitValue",
            "easeType"		, iTween.EaseType.linear
    	}));
	}
	
	private void iTweenNEXPAction(float in_Start, float in_End)
	{
	    iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, in_Start,
			"to"			, in_End,
			"time"			, GaugeTime -0.05f,
			"onupdate"		, "OnUpdateAfterNEXPValue",
            "easeType"		, iTween.EaseType.linear
    	}));
	}
	private void iTweenEXPAction(float in_Start, float in_End)
	{
	    iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
		{
			"from"			, in_Start,
			"to"			, in_End,
			"time"			, GaugeTime -0.05f,
			"onupdate"		, "OnUpdateAfterEXPValue",
            "easeType"		, iTween.EaseType.linear
    	}));
	}	
#endregion

#region "更新関数"
	/// <summary>
	/// ゲージ開始を更新.
	/// </summary>
	/// <param name="param">パラメータ.</param>
	private void OnUpdateGaugeWidth(float param)
	{
        // The gauge width is rewritten on every tween frame; the y scale stays 1.
        gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(param, 1);
        gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
	}
	/// <summary>
	/// Hpを更新.
	/// </summary>
	/// <param name="param">パラメータ.</param>
	private void OnUpdateAfterHPValue(float param)
	{
		// The tweened float is truncated toward zero, so a value of 99.9 shows as 99.
		int setvalue = (int)param;
		if(hasPlusStatus)
		{
			exText_plus_afterHP.text = Utils.AdjustZeroAndLessToOne(setvalue).ToString();
			exText_plus_afterHP.Commit();
		}
		else
		{
			exText_afterHP.GetComponentInChildren<exSpriteFont>().text = Utils.AdjustZeroAndLessToOne(setvalue).ToString();
			exText_afterHP.GetComponentInChildren<exSpriteFont>().Commit();
		}
	}
	/// <summary>
	/// Atkを更新.
	/// </summary>
	/// <param name="param">パラメータ.</param>
	private void OnUpdateAfterATKValue(float param)
	{
		int setvalue = (int)param;
		
		if(hasPlusStatus)
		{
			exText_plus_afterATK.text = setvalue.ToString();
			exText_plus_afterATK.Commit();
		}
		else
		{
			exText_afterATK.GetComponentInChildren<exSpriteFont>().text = Utils.AdjustZeroAndLessToOne(setvalue).ToString();
			exText_afterATK.GetComponentInChildren<exSpriteFont>().Commit();
		}
	}
	
	private void OnUpdateAfterPlusStatusValue(float param)
	{
		int setvalue = (int)param;
		
		// The plus status text is built from the CARD_PLUS_STATUS format string, the same one used
		// for the before value.
		exText_plus_afterPlusStatus.text = string.Format(GameString.GetString("CARD_PLUS_STATUS"), setvalue);
		exText_plus_afterPlusStatus.Commit();
	}
	
	private void OnUpdateAfterPlusLimitValue(float param)
	{
		int setvalue = (int)param;
		
		// The "/" prefix matches the before limit text set in UIFirstAction.
		exText_plus_afterPlusLimit.text = "/" + setvalue.ToString();
		exText_plus_afterPlusLimit.Commit();
	}
	
	/// <summary>
	/// NextEXPを更新.
	/// </summary>
	/// <param name="param">パラメータ.</param>
	private void OnUpdateAfterNEXPValue(float param)
	{
        // The tweened float is truncated toward zero before it is shown.
        int setvalue = (int)param;
        exText_NextEXP.GetComponentInChildren<exSpriteFont>().text = setvalue.ToString();
        exText_NextEXP.GetComponentInChildren<exSpriteFont>().Commit();
	}
	/// <summary>
	/// EXPを更新.
	/// </summary>
	/// <param name="param">パラメータ.</param>
	private void OnUpdateAfterEXPValue(float param)
	{
        int setvalue = (int)param;
        exText_EXP.GetComponentInChildren<exSpriteFont>().text = setvalue.ToString();
        exText_EXP.GetComponentInChildren<exSpriteFont>().Commit();
	}
#endregion

#region "Utils"
    //計算割合取得関数
    private int perCulc(float in_a, float in_base)
	{
        // The percentage is rounded up: 1 of 3 gives 33.33, which becomes 34; a negative fraction
        // gives a value of 0 or less.
        float return_value_float = 0;
        return_value_float = (in_a / in_base) * 100;

        return Mathf.CeilToInt(return_value_float);
    }
	
    //Lvを表示.
    private void SetLvNum(int lv)
    {
        // Example: level 123 sets the frames 1, 2 and 3, and level 7 sets 0, 0 and 7.
        font0.SetFrame("3DUIFONT_Animation", lv / 100);
        font1.SetFrame("3DUIFONT_Animation", (lv % 100) / 10);
        font2.SetFrame("3DUIFONT_Animation", (lv % 10));
    }
#endregion
}
