/*
 * Runs the 2D card evolution presentation as a step machine kept in CardsMovSteps, which taps
 * (OnButtonReleased) and outside calls move forward. Start creates the event camera and
 * CardEvolUI. UiOpen shows the result name, and after a 0.5 s tween GoNextOk moves to END_WAIT. A
 * tap there calls ShowInfo, which either ends at once or first opens the Ex awake supporter
 * dialog, whose close callback ends the flow. EndMov restores the BGM and the UI camera, notifies
 * the scenes and destroys the camera and this object, and OnDestroy sets Time.timeScale back to 1.
 */
using UnityEngine;
using System;


/*
 * カード進化2D制御
 * 
 * 
 */
public class CardsMov_Evol : EL_Singleton<CardsMov_Evol>
{
    /****************************************
     * システム（元データ非参照）
    *****************************************/
    public enum MOV_STEP
    {
        INIT = 0,
        START = 1,
        RESULT_START = 2,
        END = 3,
        END_WAIT = 4,
        GO_NEXT = 5,
    }

	GameObject obj_UI;		//-------画像
    GameObject obj_camera;	//-------画像
    /// <summary>
    /// Set by ShowInfo: whether the current result needs the Ex awake supporter dialog before
    /// leaving.
    /// </summary>
    bool m_needOpenDialog;
    /// <summary>
    /// Set true only by the dialog's close callback, so a tap at GO_NEXT can tell an open dialog
    /// from a closed one.
    /// </summary>
    bool m_dialogClosed;

    /// <summary>
    /// Holds a MOV_STEP value as an int, and OnButtonReleased compares it numerically, so the order
    /// of the enum values matters.
    /// </summary>
    private int CardsMovSteps = 0;  //時間計測用ステップ
    private bool IsSkip = false;  //スキップ制御用

    protected override void Initialize() { }

    //----------システム
    public int getCardsMovSteps()
    {
        return CardsMovSteps;
    }

    //----------システム
    public void setCardsMovSteps(int _step)
    {
        CardsMovSteps = _step;
    }

    //---処理依存せず、トリガー
    public bool getCardsMovIsSkip()
    { return IsSkip; }
    public void setCardsMovIsSkip(bool _IsSkip){ IsSkip = _IsSkip; }

    void Start() //------画像
    {
        setCardsMovSteps((int)MOV_STEP.START);
		//-------画像表示
		obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));	//-------画像
		obj_UI = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/CardEvolUI"));	//-------画像
        obj_UI.transform.parent = this.transform;
        obj_UI.transform.localPosition = Vector3.zero;
    }
    
    private void OnDestroy()
    {
        // Restores normal speed however the object is destroyed, since a skip tap may have left
        // timeScale at 2.
        Time.timeScale = 1.0f;
    }

    private void OnButtonReleased(Vector3 dest)
    {
        // Every step below END counts as still animating, so the tap doubles Time.timeScale and
        // raises the skip flag. For example, a tap during RESULT_START (2 < 3) sets the scale back
        // to 2 after UiOpen had reset it to 1.
        if (getCardsMovSteps() < (int)MOV_STEP.END)
        {
            Time.timeScale = 2.0f;
            setCardsMovIsSkip(true);
        }
        else if (getCardsMovSteps() == (int)MOV_STEP.END)
        {
        }
        else if (getCardsMovSteps() == (int)MOV_STEP.END_WAIT)
        {
            ShowInfo();
        }
        else if (getCardsMovSteps() == (int)MOV_STEP.GO_NEXT)
        {
            //m_needOpenDialog が True の場合、ダイアログを表示し、とじた時にこの条件分岐を通るのでそこで次の処理に進む。
            //m_needOpenDialog が False の場合、ダイアログを表示せずにここに入ってきた時に通る。
            //状態フラグの管理で分けるのは不本意だが、ここに入ってくるイベントが二つあるのでしかたない…
            if (!m_needOpenDialog)
                EndMov();
            else if (!m_dialogClosed)
                ShowInfo();
            else
                EndMov();
        }
    }

    /// <summary>
    /// True only in the EVOL category with a valid EvolCardScene whose base and result infos both
    /// exist, where the base has an evolCardRandomGroupId above zero and the result has an Ex awake
    /// supporter; if any of these is missing the result is false.
    /// </summary>
    private bool IsRandomEvolExAwakeSupporter()
    {
        if( EL_Singleton< EditCardManager >.GetInstance().CurrentCategory != EditCardManager.Category.EVOL
        ||  !EL_Singleton< EvolCardScene >.IsValid())
            return false;

        EvolCardScene scene = EL_Singleton< EvolCardScene >.GetInstance();
        EditCardInfo before = scene.GetBaseInfo();
        EditCardInfo after  = scene.GetResultInfo();

        if(before ==null || after ==null)
            return false;
        
        return ( before.evolCardRandomGroupId > 0 && after.HasExAwakeSupporter());
    }
    private void OpenExAwakeSuppoterDialog(System.Action onComplete)
    {
        EditCardInfo currentCardInfo = null;
        if( EL_Singleton< EditCardManager >.GetInstance().CurrentCategory == EditCardManager.Category.EVOL 
        &&  EL_Singleton< EvolCardScene >.IsValid())
        {
            EvolCardScene scene = EL_Singleton< EvolCardScene >.GetInstance();
            currentCardInfo = scene.GetResultInfo();
        }
        // With no result info or no supporter, the callback runs at once so the flow still reaches
        // EndMov.
        if( currentCardInfo == null || !currentCardInfo.HasExAwakeSupporter()) {
            onComplete?.Invoke(); //自身を終了処理時はnullになる為、確実に後続処理されるようにします
            return ;
        }
        
        //ダイアログの表示処理と、ダイアログが閉じられたときの処理を行う。
        string message = string.Empty;
        // Only the first awake skill's text is shown; a null or empty text skips the dialog in the
        // same way.
        if(currentCardInfo.awakeSkills[0] != null) {
            message = currentCardInfo.awakeSkills[0].text;
        }
        if(string.IsNullOrEmpty(message) ) {
            onComplete?.Invoke(); //自身を終了処理時はnullになる為、確実に後続処理されるようにします
            return ;
        }

        // Software reset stays disabled from here until the close delegate below enables it again.
        EL_Singleton< EX2D_GUIController >.I.DisableSoftwareReset();
        
        //< 目的 >
        //- カード進化と同時にExアウェイクスキル解放したら主張する。
        
        //- ダイアログ表示中はカード情報を改変し無いでくだされ。
        //- ソフトウェアリセット防止して下され。

        UnityEngine.Object.Instantiate (Resources.Load ("Prefabs/EditCard/Decompo/ExAwakeDialog"));
        EL_Singleton< DialogManager >.GetInstance().SetDialogInfo(
            _type : 1 ,
            _header : GameString.GetString("EX_AWAKE_SUPPORTER_EFFECT") ,
            _text : message
        );
        
        //onClose(int btnID)
        EL_Singleton< DialogManager >.GetInstance().SetOnCloseCompleteDelegate( (result) => {
            // Runs on close whatever the button result is: it enables reset again first, then
            // continues with onComplete.
            EL_Singleton< EX2D_GUIController >.I.EnableSoftwareReset();
            if(onComplete !=null) 
                onComplete();
        });
    }

    private void ShowInfo()
    {
        // Moving to GO_NEXT before the dialog opens sends later taps to the GO_NEXT branch instead
        // of the END_WAIT one.
        setCardsMovSteps((int)MOV_STEP.GO_NEXT);

        //ランダム進化かつ、進化後に解放されるEXサポートスキルが存在する
        m_needOpenDialog = IsRandomEvolExAwakeSupporter();
        if (m_needOpenDialog)
        {
            OpenExAwakeSuppoterDialog( ()=> {
                m_dialogClosed =true;
                //ダイアログ閉じられた後に画面切り替え処理
                EndMov();
            } );  
        }
        else
        {
            EndMov();
        }
    }

    private void EndMov()
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        gm.PlayLastAreaBgm();	//-------MainGameBGM   
        gm.UICamera.enabled=true;		//-------画像非表示 
        // EvolCardScene is notified only when its instance exists, and MixCardScene releases its
        // data only when present, so both scenes share this ending.
        if(EL_Singleton<EvolCardScene>.GetInstance() != null) {
            EL_Singleton<EvolCardScene>.GetInstance().OnCompleteEvolAnimation();
        } //演出終了通知
        MixCardScene mixCardScene = EL_Singleton<MixCardScene>.GetInstance();
        if(mixCardScene != null) {
            mixCardScene.ReleaseMixAfetrEvolData();
        }

        // The camera is not a child of this object, so it needs its own Destroy; destroying this
        // object also removes obj_UI, which is parented to it.
        Destroy(this.obj_camera);	//---------画像
        Destroy(this.gameObject);	//---------画像
    }

    /********************追加処理（ここから）**********************/

    private void iTweenEndWait() //------画像
    {   //-------エンドが表示されるまでのunityChanの表示時間
        // Tweens a dummy value from 1 to 0 over 0.5 s and uses it only as a timer; on completion
        // GoNextOk sets END_WAIT, and from then on a tap can finish the flow.
        iTween.ValueTo(this.gameObject,
            iTween.Hash(
                "from", 1.0F,
                "to", 0.0F,
                "time", 0.5f,
                "onupdate", "OnUpdateWait",
                "easeType", iTween.EaseType.linear,
                "oncomplete", "GoNextOk",
                "oncompletetarget", this.gameObject
            )
        );
    }

    private void GoNextOk() //------画像
    {
        setCardsMovSteps((int)MOV_STEP.END_WAIT);
    }
    
    private void OnUpdateWait(float param){ //------画像
        //------ダミー関数（インスペクタでエラーを削除）
    }

    /********FEP3FixEndToEvol用（ここから）*********/
    public void UiOpen() //------画像
    {
        // Entering RESULT_START with timeScale reset to 1 shows the result at normal speed even if
        // a skip tap had doubled it.
        setCardsMovSteps((int)MOV_STEP.RESULT_START);
        string strName = string.Empty;
        strName = GetAfterName();
        string str = GameString.GetString("CARD_EVOL");
        Time.timeScale = 1.0f;
        // The label is the evolved card's name followed by the localized CARD_EVOL string.
        obj_UI.GetComponent<CardEvolUI>().Open(strName + str);
        iTweenEndWait();
    }

    /// <summary>
    /// Uses the EvolCardScene result name when that scene exists, and otherwise the evolCardInfo
    /// name from MixCardScene.
    /// </summary>
    private string GetAfterName()
    {
        
        EvolCardScene scene = EL_Singleton<EvolCardScene>.GetInstance();
        if(scene != null)
        {
            //カード進化用
            return EL_Singleton<EvolCardScene>.GetInstance().GetResultInfo().name;
        }
        else
        {
            //カード限界突破用
            return EL_Singleton<MixCardScene>.GetInstance().evolCardInfo.name;
        }

        

    }
}
/********FEP3FixEndToEvol用（ここまで）*********/
