/*
 * Drives the 2D Gousei presentation with the same int step machine: taps before END double
 * Time.timeScale and set the skip flag, and a tap at END_WAIT runs EndMov. EndMov tells
 * MixCardScene the animation is done, then either opens MixAfterEvolDialog and waits in
 * READY_FOR_EVOL or calls OnEnd directly. OnEnd enables the UI camera, restores the BGM for result
 * 0 and destroys this object.
 */
using UnityEngine;

public class CardsMov_Gousei : EL_Singleton<CardsMov_Gousei>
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
        READY_FOR_EVOL = 6,
    }
    
    private int CardsMovSteps = 0;  //時間計測用ステップ
    private bool IsSkip = false;  //スキップ制御用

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

	protected override void Initialize() {}

    void Start() //------画像
    {
        setCardsMovSteps((int)MOV_STEP.START);
    }

    private void OnDestroy()
    {
        Time.timeScale = 1.0f;
    }

    private void OnButtonReleased(Vector3 dest)
    {
        // READY_FOR_EVOL (6) matches none of these branches, so taps are ignored while the dialog
        // is open.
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
            EndMov();
        }
        else if (getCardsMovSteps() == (int)MOV_STEP.GO_NEXT)
        {
        }
    }

    private void EndMov()
    {
		MixCardScene mixCardScene = EL_Singleton<MixCardScene>.GetInstance();
        PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
        mixCardScene.OnCompleteMixAnimation();
        
        bool IsEx = false;
        CardCompoAction.ComposedExAwakeData data = EL_Singleton<MixCardScene>.GetInstance().ExAwakeData;
        //Exスキルが変更された場合はEXにしておく
        if(data != null)
        {
            // A composed Ex awake count above zero counts as an Ex change and suppresses the
            // dialog.
            IsEx = data.composedNum > 0;
        }
        EditCardInfo infoAfterMixBase = mixCardScene.GetAfterMixBase();
        // For example, mixAfterEvolStatus 1, a nonzero evolNextID, level 50 of max 50 and
        // composedNum 0 open the dialog; nowLv 49 or composedNum 2 goes straight to OnEnd(0).
        if (status.mixAfterEvolStatus == 1 && infoAfterMixBase.evolNextID != 0 && (infoAfterMixBase.maxLv == infoAfterMixBase.nowLv) && !IsEx)
        {
            var go = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Mix/MixAfterEvolDialog"));
            go.transform.parent = mixCardScene.transform;
            go.transform.localPosition = new Vector3(0f, 0f, -500f);
            var dialog = go.GetComponent<MixAfterEvolDialog>();
            if (dialog != null)
            {
                // The dialog gets OnEnd as its callback, so its result decides whether the BGM is
                // restored.
                dialog.Initialize(infoAfterMixBase, OnEnd);
                this.setCardsMovSteps((int)MOV_STEP.READY_FOR_EVOL);
                return;
            }
        }

        // Also reached when the prefab has no MixAfterEvolDialog component.
        OnEnd(0);
    }

    void OnEnd(int result)
    {
        setCardsMovSteps((int)MOV_STEP.GO_NEXT);

        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        // Only a result of 0 restores the area BGM, while the UI camera is enabled again in every
        // case.
        if (result == 0)
        {
            gm.PlayLastAreaBgm();	//-------MainGameBGM   
        }
        gm.UICamera.enabled = true;		//-------画像非表示 

        Destroy(this.gameObject);	//---------画像
    }
}
