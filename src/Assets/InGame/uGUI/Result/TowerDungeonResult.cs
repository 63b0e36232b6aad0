/// <summary>
/// ポイント制クエストのリザルト演出
/// </summary>
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 蜃気楼の塔のリザルト
/// </summary>
public class TowerDungeonResult : PointResultBase
{
    /// <summary>
    /// Root of the points breakdown; during the combo-ratio step it is the object slid in by
    /// MoveAnimation and snapped to x = 0 by a skip.
    /// </summary>
    [SerializeField] GameObject m_dropPointArea;
    [SerializeField] GameObject m_comboRatio;
    [SerializeField] exSpriteFont m_comboRatioCount;

    [SerializeField] GameObject m_clearBounes;
    [SerializeField] exSpriteFont m_clearBounesCount;

    [SerializeField] exSpriteFont m_totalPointCount;
    
    /// <summary>
    /// Every animation and skip callback branches on this value, so it must be set before the
    /// animation that will report back is started.
    /// </summary>
    private STATE m_currentState = STATE.STATE_INIT;
    
    /// <summary>
    /// The presentation runs in this order: MOVE_CLEAR_BOUNES, COUNT_CLEAR_BOUNES,
    /// MOVE_COMBO_RATIO, COUNT_COMBO_RATIO, COUNT_GET_POINT, COUNT_TOTAL_POINT, then MOVE_GETITEM
    /// after the result dialog closes; INIT lasts until OnStartComplete.
    /// </summary>
    private enum STATE
    { 
        STATE_INIT,
        STATE_MOVE_CLEAR_BOUNES,
        STATE_COUNT_CLEAR_BOUNES,
        STATE_MOVE_COMBO_RATIO,
        STATE_COUNT_COMBO_RATIO,
        STATE_COUNT_GET_POINT,
        STATE_COUNT_TOTAL_POINT,
        STATE_MOVE_GETITEM,
    };

    /// <summary>
    /// Works out the total before this run and starts the image download whose callbacks lead on to
    /// the opening or the score panel.
    /// </summary>
    protected override void Prepare()
    {
        m_getPoint.SetActive(false);

        // Worked example: totalPoint 1500 and getPoint 300 give 1200, which is shown now and
        // counted up to 1500 in the total step.
        m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
        m_totalPointCount.text = m_preTotalPoint.ToString();
        
        List<string> paths;
        List<string> path = new List<string>
        {
            m_actScoreQuestData.topIconImg
        };

        // paths and path are the same list, so the ad images are appended after the top icon, and
        // only the ones with a non-empty name.
        paths = path;
        if (m_actScoreQuestData.actAdData != null)
        {
            if (!string.IsNullOrEmpty(m_actScoreQuestData.actAdData.popupImg))
            {
                paths.Add(m_actScoreQuestData.actAdData.popupImg);
            }
            if (!string.IsNullOrEmpty(m_actScoreQuestData.actAdData.closeImg))
            {
                paths.Add(m_actScoreQuestData.actAdData.closeImg);
            }
            if (!string.IsNullOrEmpty(m_actScoreQuestData.actAdData.buttonImg))
            {
                paths.Add(m_actScoreQuestData.actAdData.buttonImg);
            }
        }
        // Callback chain: OnDownloadTextureCompleted, then SetupItemGetParts, then
        // OnSetupItemCompleted, then DownOpeningAssetBundle, then OnDownloadAssetsCompleted.
        DownloadImg(paths, OnDownloadTextureCompleted);
    }
    private void OnDownloadTextureCompleted()
    {
        // イベントロゴを設定
        SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg);

        SetupItemGetParts(OnSetupItemCompleted);
    }

    // アイテムのセットアップ完了時
    private void OnSetupItemCompleted()
    {
        // 外部アセットのDL
        DownOpeningAssetBundle(OnDownloadAssetsCompleted);
    }

    private void OnDownloadAssetsCompleted()
    {
        // With opening effects loaded the opening plays first; without them the background is
        // shown, the screen fades in and the score panel opens at once.
        if (m_openingEffectDict != null)
        {
            Show();
        }
        else
        {
            m_Bg.SetActive(true);
            FaderManager.I.FadeIn_Master();
            OpenScorePanel();
        }
    }

    /// <summary>
    /// Entry point of the breakdown sequence; skipping is allowed only from here on.
    /// </summary>
    protected override void OnStartComplete()
    {
        m_currentState = STATE.STATE_MOVE_CLEAR_BOUNES;
        m_allowSkip = true;
        MoveAnimation(m_clearBounes, 0, "OnMoveAnimationFinish");
    }

    /// <summary>
    /// Shared end handler for every slide-in; the current state tells which panel has arrived and
    /// which counter to start next.
    /// </summary>
    private void OnMoveAnimationFinish()
    {
        int _val = 0;
        float _tempMax = 0.0f;
        switch (m_currentState)
        {

            case STATE.STATE_MOVE_COMBO_RATIO:
                m_currentState = STATE.STATE_COUNT_COMBO_RATIO;

                // The ratio counts up from 1.0, so a ptRatio of 1.5 runs from 1.00 to 1.50.
                _tempMax = m_actScoreQuestData.ptRatio;
                CountAnimationFloat(1.0f, _tempMax, 0.3f, 1.0f);
                break;            
            case STATE.STATE_MOVE_CLEAR_BOUNES:
                m_currentState = STATE.STATE_COUNT_CLEAR_BOUNES;

                // The clear bonus goes through GetDisplayLimiteValue before counting, so the label
                // ends on the limited value rather than the raw clearPoint.
                _val = GetDisplayLimiteValue(m_actScoreQuestData.clearPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                CountAnimation(0, _val, 0.3f, 1.0f);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Called for each counter tick; the state picks the label that receives the value.
    /// </summary>
    protected override void OnCountAnimationUpdate(int _val)
    {
        m_isCounting = true;
        switch (m_currentState)
        {

            case STATE.STATE_COUNT_CLEAR_BOUNES:
                m_clearBounesCount.text = _val + "";
                m_clearBounesCount.Commit();
                break;
            case STATE.STATE_COUNT_GET_POINT:
                m_getPointText.text = _val + "";
                m_getPointText.Commit();
                break;
            case STATE.STATE_COUNT_TOTAL_POINT:
                m_totalPointCount.text = _val + "";
                m_totalPointCount.Commit();
                break;
            default:
                break;
        }
    }
    protected override void OnCountAnimationFloatUpdate(float _val)
    {
        m_isCounting = true;
        switch (m_currentState)
        {
            case STATE.STATE_COUNT_COMBO_RATIO:
                // Two decimals, so 1.5 shows as "1.50".
                m_comboRatioCount.text = string.Format("{0:f2}", _val);
                m_comboRatioCount.Commit();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Advances the state machine once a count ends, whether it ended naturally or was forced by a
    /// skip.
    /// </summary>
    protected override void OnCountAnimationFinish()
    {
        m_isCounting = false;
        int _val = 0;
        switch (m_currentState)
        {
            case STATE.STATE_COUNT_COMBO_RATIO:
                m_currentState = STATE.STATE_COUNT_GET_POINT;
                // The earned-points area stays hidden from Prepare until the ratio count has
                // finished.
                m_getPointArea.SetActive(true);
                m_getPoint.SetActive(true);
                _val = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                CountAnimation(0, _val, 0.3f, 1.0f);
                break;
            case STATE.STATE_COUNT_CLEAR_BOUNES:
                m_currentState = STATE.STATE_MOVE_COMBO_RATIO;
                MoveAnimation(m_dropPointArea, 0, "OnMoveAnimationFinish");
                break;
            case STATE.STATE_COUNT_GET_POINT:
                m_currentState = STATE.STATE_COUNT_TOTAL_POINT;
                // The total runs from the pre-run total worked out in Prepare up to the limited
                // totalPoint.
                int _val2 = GetDisplayLimiteValue(m_actScoreQuestData.totalPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                CountAnimation(m_preTotalPoint, _val2, 0.3f, 1.0f);
                break;
            case STATE.STATE_COUNT_TOTAL_POINT:
                // The last count hands control to CheckDialog; the item phase starts only when
                // that dialog is closed.
                CheckDialog(OnResultMesaageDialogClosed);
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Moves into the item phase, where skips are passed to SkipGetItem instead of forcing a count.
    /// </summary>
    private void OnResultMesaageDialogClosed()
    {
        m_currentState = STATE.STATE_MOVE_GETITEM;
        m_black.SetActive(true);
        ActiveAllSkipButton(true);
        UpdateGetItem();
    }

    /// <summary>
    /// Does nothing until m_isAllowExit is set; when ad data exists, the ad dialog is shown before
    /// the retry dialog.
    /// </summary>
    protected override void OnRetryButtonPressed(EX2D_Button button)
    { 
        if(!m_isAllowExit){
            return;
        }
        CheckADDialog(() =>
        {
            GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
            var dialog = obj.GetComponent<RetryDialog>();
            obj.transform.parent = this.gameObject.transform;
            obj.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
            dialog.Request();
        });
    }

    /// <summary>
    /// Same gate as retry, and the manager is told to show the score dialog only after any ad
    /// dialog has finished.
    /// </summary>
    protected override void OnOKPressed(EX2D_Button button)
    {
        if (!m_isAllowExit)
        {
            return;
        }
        CheckADDialog(() =>
        {
            if (m_manager != null)
            {
                m_manager.shownScoreDialog();
            }
        });
    }

    /// <summary>
    /// With ad data, the callback is handed to the ad dialog to run later; without it, the callback
    /// runs immediately.
    /// </summary>
    private void CheckADDialog(Action callback)
    {
        if (m_actScoreQuestData.actAdData != null)
        {
            // アイテムを引いた後に広告表示
            var dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
            dialogObj.transform.parent = this.transform;
            dialogObj.transform.localPosition = new Vector3(0, 0, -300);
            SoundManager.I.PlaySE(SoundManager.SE.Greeting);

            // The textures are looked up by the same names that Prepare put in the download list.
            var resultAddDialog = dialogObj.GetComponent<ResultAdDialog>();
            resultAddDialog.Initialize(GetTextureByName(m_actScoreQuestData.actAdData.popupImg),
                GetTextureByName(m_actScoreQuestData.actAdData.buttonImg),
                GetTextureByName(m_actScoreQuestData.actAdData.closeImg),
                m_actScoreQuestData.actAdData.storeUrl,
                m_actScoreQuestData.actAdData.isSendGA,
                m_actScoreQuestData.actAdData.ID,
                () =>
                { 
                    if (callback != null)
                    {
                        callback();
                    }
                }
                );
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Each press finishes only the current step and then calls the matching finish handler, which
    /// starts the next step, so a full skip takes one press per state.
    /// </summary>
    protected override void OnSkipPressed(EX2D_Button button)
    {
        if (!m_allowSkip)
        {
            return;
        }
        Vector3     _pos;
        int _val = 0;
        switch (m_currentState)
        {
            case STATE.STATE_MOVE_COMBO_RATIO:
                iTween.Stop(m_dropPointArea);
                _pos = m_dropPointArea.transform.localPosition;
                // Snaps the panel to x = 0, keeping its y and z, just as the slide-in would have
                // left it.
                m_dropPointArea.transform.localPosition = new Vector3(0, _pos.y, _pos.z);
                OnMoveAnimationFinish();
                break;
            case STATE.STATE_COUNT_COMBO_RATIO:
                // The counters tween on this object, so stopping it halts the number, and the
                // exact final value is written before moving on.
                iTween.Stop(this.gameObject);
                m_comboRatioCount.text = string.Format("{0:f2}", m_actScoreQuestData.ptRatio);
                m_comboRatioCount.Commit();
                OnCountAnimationFinish();
                break;
            case STATE.STATE_MOVE_CLEAR_BOUNES:
                iTween.Stop(m_clearBounes);
                _pos = m_clearBounes.transform.localPosition;
                m_clearBounes.transform.localPosition = new Vector3(0, _pos.y, _pos.z);
                OnMoveAnimationFinish();
                break;
            case STATE.STATE_COUNT_CLEAR_BOUNES:
                iTween.Stop(this.gameObject);
                // The same limited value that the finished count would have shown.
                _val = GetDisplayLimiteValue(m_actScoreQuestData.clearPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                m_clearBounesCount.text = _val + "";
                m_clearBounesCount.Commit();
                OnCountAnimationFinish();
                break;
            case STATE.STATE_COUNT_GET_POINT:
                iTween.Stop(this.gameObject);
                _val = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                m_getPointText.text = _val + "";
                m_getPointText.Commit();
                OnCountAnimationFinish();
                break;
            case STATE.STATE_COUNT_TOTAL_POINT:
                iTween.Stop(this.gameObject);
                _val = GetDisplayLimiteValue(m_actScoreQuestData.totalPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                m_totalPointCount.text = _val + "";
                m_totalPointCount.Commit();
                OnCountAnimationFinish();
                break;
            case STATE.STATE_MOVE_GETITEM:
                SkipGetItem();
                break; 
            default:
                break;
        }
    }
}
