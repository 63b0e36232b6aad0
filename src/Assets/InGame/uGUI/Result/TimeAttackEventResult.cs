/*
 * Runs the result screen for a time-attack event: SetupInfo loads the reward card images and
 * builds the card grid, then loads the event icon and rank textures and fades the screen in. From
 * there a chain of iTween callbacks moves through the STATE values: the root panel opens, the
 * total time counts up, the rank badge spins in, the magic circle starts looping, the reward cards
 * animate and any result message dialog appears. iTween finds its callback methods by name on this
 * gameObject, so renaming one of them stops the chain. OnSkipPressed jumps to the end of the
 * current stage, and OnOKPressed hands control back to ResultManager once exit is allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeAttackEventResult : MonoBehaviour
{
    [SerializeField] GameObject m_bg;
    [SerializeField] GameObject m_root;
    [SerializeField] Renderer m_battleRank; // 称号
    [SerializeField] Renderer m_mahoujin;	// 魔法陣
    [SerializeField] Renderer m_eventIconRenderer; // イベントロゴ
    [SerializeField] GameObject m_rewardCardRoot;

	[SerializeField] GameObject m_totalTimeScore;
	[SerializeField] exSpriteFont m_totalTimeScoreFont;
    
    [SerializeField] exSprite m_windowBottom;
    [SerializeField] GameObject m_buttomOK;

    private enum STATE { INIT, START, COUNT_TOTAL_POINT, DISPLAY_TOTAL_RANK, SHOW_REWARD_CARD, SHOW_RESULT_DIALOG };

    /// <summary>
    /// Both texture arrays are kept only so that OnDestroy can release them.
    /// </summary>
    private Texture2D[] m_rewardTexList = null;
    private Texture2D[] m_uiTexList		= null;

    private ResultManager m_manager;

    /// <summary>
    /// Read by OnSkipPressed to decide which animation to cut short; each stage's callback moves it
    /// forward.
    /// </summary>
    private STATE currentState = STATE.INIT;

    private ActScoreQuestData m_actScoreQuestData = null;

    /// <summary>
    /// Gates OnOKPressed; CheckDialog sets it.
    /// </summary>
    private bool isAllowExit = false;

    /// <summary>
    /// Becomes true only when the time count finishes, so skip input is ignored before the rank
    /// stage.
    /// </summary>
    private bool m_allowSkip;

    private RewardCard[] m_rewardCardArray;

    public void SetupInfo(ResultManager manager)
    {
        m_manager = manager;

        m_actScoreQuestData = GameManager.GetInstance().GetActScoreQuestData();

        m_rewardCardRoot.SetActive(true);

        // Paths are collected only for items that have a smallImg, so the returned textures line
        // up with those items and not with the full item list.
        List<ActScoreQuestItemData> itemDataList = m_actScoreQuestData.itemDataList;
        List<string> paths = new List<string>();
        if (itemDataList.Count > 0)
        {
            foreach (var item in itemDataList)
            {
                if (!string.IsNullOrEmpty(item.cardData.smallImg))
                {
                    paths.Add(Cards.GetImagePath(item.cardData.smallImg));
                }
            }
        }

        if (paths != null && paths.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(paths, (result1, rewardTex) =>
            {
                // A failed request returns here, so OnCompleteRequestItemImage is never called and
                // the result sequence does not start.
                if (result1 < 0)
                {
                    return;
                }
                UnityEngine.Object rewardCardObject = Resources.Load("Prefabs/Result/RewardCard");
                // The first card gets x += 85 before it is placed, so the cards sit at x = 35,
                // 120, 205, 290 and 375.
                Vector3 pos = new Vector3(-50, 0, -10);
                int texIndex = 0;
                m_rewardCardArray = new RewardCard[itemDataList.Count];
                for (int i = 0; i < itemDataList.Count; i++)
                {
                    var cardData = itemDataList[i].cardData;

                    if (cardData == null)
                    {
                        break;
                    }
                    pos.x += 85;
                    // The sixth card starts a second row: x is reset to 35 and y drops by 65,
                    // giving five cards per row.
                    if (i == 5)
                    {
                        pos.x = 35;
                        pos.y -= 65;
                    }

                    m_rewardCardArray[i] = ((GameObject)GameObject.Instantiate(rewardCardObject)).GetComponent<RewardCard>();
                    m_rewardCardArray[i].IsTreasure = false;

                    if (!string.IsNullOrEmpty(cardData.smallImg))
                    {
                        // texIndex advances only for cards that have an image, which matches the
                        // order of the paths sent in the request.
                        cardData.smallTexture             = rewardTex[texIndex++];
                    }
                    m_rewardCardArray[i].SetCardData(cardData);
                    m_rewardCardArray[i].transform.parent = m_rewardCardRoot.transform;
                    m_rewardCardArray[i].transform.localScale    = Vector3.one;
                    m_rewardCardArray[i].transform.localPosition = pos;

                    // Keeps the downloaded textures so that OnDestroy can release them.
                    this.m_rewardTexList = rewardTex;
                }
                OnCompleteRequestItemImage();
            });
        }
        else
        {
            OnCompleteRequestItemImage();
        }
    }

    private void OnCompleteRequestItemImage()
    {
        // The order matters: index 0 is read as the event icon and index 1 as the rank badge.
        List<string> imagePathList = new List<string>
        {
            m_actScoreQuestData.topIconImg,
            m_actScoreQuestData.clearGrade
        };

        NetworkRequestManager.GetInstance().requestImagesByPath(imagePathList, (result2, texList) =>
        {
            if (result2 < 0)
            {
                return;
            }

            if (texList.Length > 0)
            {
                m_eventIconRenderer.material.mainTexture = (m_actScoreQuestData.topIconTexture   = texList[0]);
                m_eventIconRenderer.material.mainTexture.wrapMode                      = TextureWrapMode.Clamp;
                // The icon is sized from its pixel size, e.g. a 300x120 texture gives a scale of 3
                // x 1.2.
                float xScale = m_actScoreQuestData.topIconTexture.width / 100.0f;
                float yScale = m_actScoreQuestData.topIconTexture.height / 100.0f;
                m_eventIconRenderer.transform.localScale = new Vector3(xScale, yScale, 1.0f);

                m_battleRank.material.mainTexture = (m_actScoreQuestData.clearGradeTexture = texList[1]);
                m_battleRank.material.mainTexture.wrapMode                      = TextureWrapMode.Clamp;
                m_uiTexList                                                  = texList;
            }
            m_bg.SetActive(true);
            // ロード画面でフェードアウト開始している
            FaderManager.GetInstance().FadeIn_Master(OpenScorePanel);
        });
    }

    void OnDestroy()
    {
        // Releases the textures that were downloaded in SetupInfo and OnCompleteRequestItemImage.
        Utils.DestroyTexture(ref this.m_rewardTexList);
        Utils.DestroyTexture(ref this.m_uiTexList);
    }

    private void OpenScorePanel()
    {
        currentState = STATE.START;

        // Scales the root to a y scale of 1 over 0.4 seconds, then iTween calls OnOpenedScorePanel
        // by name on this gameObject.
        iTween.ScaleTo(m_root, iTween.Hash("y", 1.0f,
                                                "time", 0.4f,
                                                "oncomplete", "OnOpenedScorePanel",
                                                "oncompletetarget", this.gameObject));
    }

    private void OnOpenedScorePanel()
    {
        currentState             = STATE.COUNT_TOTAL_POINT;
        // The count always starts at 0 and runs up to the quest's total time.
        var toValue = m_actScoreQuestData.totalTime;
        StartCountAnimationTimeScore(0, toValue);

    }

    // スコアのカウント開始
    private void StartCountAnimationTimeScore(float fromValue, float toValue)
    {
        // The duration grows with the value but is capped, e.g. 600 gives 1.2 seconds, and 900 or
        // more gives 1.8 seconds.
        float time  = Mathf.Min(toValue * 0.002f, 1.8f);
        m_totalTimeScore.SetActive(true);
        // The tween runs on this gameObject, which is why the skip handler stops it with
        // iTween.Stop(this.gameObject).
        iTween.ValueTo(gameObject, iTween.Hash("from", fromValue,
                                               "to", toValue,
                                               "time", time,
                                               "delay", 0.2f,
                                               "onupdate", "UpdateCountTimeAnimation",
                                               "onupdatetarget", this.gameObject,
                                               "oncomplete", "FinishCountAnimation",
                                               "oncompletetarget", this.gameObject));
    }

    private void UpdateCountTimeAnimation(float _val)
    {
        m_totalTimeScoreFont.text   = TimeUtils.FloatTimeToMMSSxx(_val);
        m_totalTimeScoreFont.Commit();
    }

    private void FinishCountAnimation()
    {
        // Writes the exact final time, because the tween may have been stopped part way by a skip.
        UpdateCountTimeAnimation(m_actScoreQuestData.totalTime);
        currentState         = STATE.DISPLAY_TOTAL_RANK;
        m_allowSkip = true;
        StartRankScaleAnimation();
    }

    /// <summary>
    /// 称号アニメーション
    /// </summary>
    private void StartRankScaleAnimation()
    {
        // The badge starts at three times its size and shrinks to 0.9 while it spins.
        m_battleRank.gameObject.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
        m_battleRank.gameObject.SetActive(true);

        iTween.ScaleTo(m_battleRank.gameObject, iTween.Hash("scale", new Vector3(0.9f, 0.9f, 1.0f),
                                                    "easetype", iTween.EaseType.easeInQuint,
                                                    "time", 0.7f));
        
        // The spin and the shrink take the same 0.7 seconds, and only the spin's completion moves
        // on to FinishedRankScaleAnimation.
        iTween.RotateAdd(m_battleRank.gameObject, iTween.Hash("z", 720.0f,
                                                   "time", 0.7f,
                                                   "easetype", iTween.EaseType.easeOutQuint,
                                                   "oncomplete", "FinishedRankScaleAnimation",
                                                   "oncompletetarget", this.gameObject));

        SoundManager.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    private void FinishedRankScaleAnimation()
    {
        // 魔法陣
        if (null != m_mahoujin)
        {
            // Stops any earlier tween on the circle so that a second call does not stack looping
            // tweens.
            iTween.Stop(m_mahoujin.gameObject);
            // Loops a 0-to-1 ratio every 40 seconds, which OnUpdateMahoujin turns into one full
            // turn.
            iTween.ValueTo(m_mahoujin.gameObject, iTween.Hash("from", 0.0f,
                                                              "to", 1.0f,
                                                              "time", 40.0f,
                                                              "onupdate", "OnUpdateMahoujin",
                                                              "onupdatetarget", this.gameObject,
                                                              "looptype", iTween.LoopType.loop));
        }

        currentState = STATE.SHOW_REWARD_CARD;
        StartShowRewordCard();
    }

    private void StartShowRewordCard()
    {
        if (this.m_rewardCardArray != null)
        {
            for (int i = 0; i < m_rewardCardArray.Length; i++)
            { 
                // Staggers the cards, e.g. card 3 starts 0.6 seconds after card 0.
                m_rewardCardArray[i].SetAnim((float)(i *0.2));
            }

        }


        // CheckDialog is called at once rather than after the cards finish, so the state moves on
        // within this same call.
        CheckDialog();
    }

    private void FinishShowRewordCard()
    {
        if (this.m_rewardCardArray != null)
        {
            for (int i = 0; i < m_rewardCardArray.Length; i++)
            {
                // SetFix is called on every card when the card animation is skipped.
                m_rewardCardArray[i].SetFix();
            }
        }

        CheckDialog();

    }

    private void OnUpdateMahoujin(float ratio)
    {
        if (null == m_mahoujin) return;

        // A ratio of 0.25 gives a z rotation of 90 degrees.
        m_mahoujin.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 360.0f * ratio);
    }

    private void CheckDialog()
    {
         // クエストのクリア時のメッセージがある場合
        if (!string.IsNullOrEmpty(m_actScoreQuestData.resultMessage))
        {
            // The dialog prefab is instantiated here, then configured through the DialogManager
            // singleton.
            UnityEngine.GameObject dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
            DialogManager.GetInstance().SetDialogInfo((int)DialogManager.DialogType.OK, null, m_actScoreQuestData.resultMessage);
            DialogManager.GetInstance().SetAutoDestroy(true);
            DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
            {
                isAllowExit = true;
            });
            
            SoundManager.GetInstance().PlaySE(SoundManager.SE.ItemGet2, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
        else
        {
            isAllowExit = true;
        }

        // Final state; OnSkipPressed does nothing in it.
        currentState = STATE.SHOW_RESULT_DIALOG;
        isAllowExit = true;
    }

    //=========================================================================================
    // ユーザーの操作
    //=========================================================================================
    /// <summary>
    /// OKボタン押下時
    /// </summary>
    /// <param name="button"></param>
    private void OnOKPressed(EX2D_Button button)
    {
        if (!this.isAllowExit)
        {
            return;
        }

        if (m_manager != null)
        {
            // Control returns to ResultManager only after isAllowExit is set and only if a manager
            // was given to SetupInfo.
            m_manager.shownScoreDialog();
        }
    }

    /// <summary>
    /// スキップボタン押下時
    /// 現在のアニメーションをすべて終了して次の遷移に移る
    /// </summary>
    /// <param name="button"></param>
    private void OnSkipPressed(EX2D_Button button)
    {
        if (!m_allowSkip)
        { 
            return;
        }
        switch (currentState)
        {
            // Stops the count tween and runs its completion step directly, because a stopped tween
            // does not call its oncomplete.
            case STATE.COUNT_TOTAL_POINT:
                iTween.Stop(this.gameObject);
                FinishCountAnimation();
                break;
            case STATE.DISPLAY_TOTAL_RANK:
                // This stops both the shrink and the spin tweens on the badge, which is why the
                // final scale and rotation are set by hand before the next step runs.
                iTween.Stop(m_battleRank.gameObject);
                m_battleRank.transform.localScale    = new Vector3(0.9f, 0.9f, 1.0f);
                // A rotation of zero is where the 720-degree spin ends anyway.
                m_battleRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
                FinishedRankScaleAnimation();
                break;
            case STATE.SHOW_REWARD_CARD:
                FinishShowRewordCard();
                break;
            case STATE.SHOW_RESULT_DIALOG:
                break;
            default:
                break;
        }
    }
}
