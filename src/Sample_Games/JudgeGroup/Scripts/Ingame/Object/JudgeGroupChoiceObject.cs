/*
 * Drives one draggable choice tile that the player slides between the left, center and right
 * positions. The press, move and release handlers each first pass IsEnableTouch, which combines
 * game-mode and quiz-state checks with the lock queries on the owning JudgeGroupPrefabs. A tap
 * beside the tile or a drag decides a target x, and MoveChoiceObject classifies that x as "L", "C"
 * or "R", reports it to JudgeGroupPrefabs and tweens the tile there. The tween's completion
 * callback clears the move guard, shows arrows for the directions still open and snaps the tile to
 * its row height. SetJudgeGroupPrefabs must be called before any touch arrives.
 */
using UnityEngine;

public class JudgeGroupChoiceObject : MonoBehaviour
{
    /// <summary>
    /// An x at or beyond ±45 counts as a side; anything between is the center band.
    /// </summary>
    private const float LEFT_THRESHOLD = -45.0f;
    private const float RIGHT_THRESHOLD = 45.0f;
    /// <summary>
    /// Half-width used to tell tap sides apart; the press bounds use 2.3 times it, that is 115 on
    /// each side of the tile's x.
    /// </summary>
    private const float BUTTON_PADDING = 50.0f;
    /// <summary>
    /// Resting x positions for the three slots; drags are clamped to the outer two.
    /// </summary>
    private const float LEFT_POSITION = -95.5f;
    private const float CENTER_POSITION = 0.0f;
    private const float RIGHT_POSITION = 95.5f;

    [SerializeField]
    private int m_ChoiceNumber = 0;

    [SerializeField]
    private GameObject m_arrowL = null;

    [SerializeField]
    private GameObject m_arrowR = null;

    /// <summary>
    /// Mirrors this tile's entry in the data's status array, and only MoveChoiceObject updates it.
    /// </summary>
    private string m_positionIdentifier = "C";
    private JudgeGroupPrefabs m_judgeGroupPrefabs = null;
    /// <summary>
    /// m_isMove means a move tween is running, m_isMoving means a drag is in progress, and
    /// m_isTouchPanel means the current press began inside the tile's bounds.
    /// </summary>
    private bool m_isMove = false;
    private bool m_isMoving = false;
    private bool m_isTouchPanel = false;

    private Vector3 m_beforeTouchPosition = Vector3.zero;

    /// <summary>
    /// キャッシュトランスフォーム
    /// </summary>
    private Transform thisTransform = null;

    /// <summary>
    /// プレイヤーの選択番号
    /// </summary>
    public int choiceNumber { get { return m_ChoiceNumber; } }

    /// <summary>
    /// 選択肢をドラッグ移動中かどうか
    /// </summary>
    public bool isMoving { get { return m_isMoving; } }

    /// <summary>
    /// キャッシュトランスフォーム取得します。
    /// </summary>
    private void Awake()
    {
        thisTransform = transform;
    }

    /// <summary>
    /// タッチパネルが押されたときに呼び出されます。
    /// </summary>
    /// <param name="pos">タップした座標</param>
    private void OnChoicePressed(Vector3 pos)
    {
        if (!this.IsEnableTouch())
        {
            return;
        }
        // The select scale-up plays before the bounds check, so a press outside the tile still
        // enlarges it; the release animation scales it back.
        this.PlaySelectAnimetion();

        // アイテム画像外をタップしても反応しない
        if ((pos.x < transform.position.x - BUTTON_PADDING * 2.3) || (transform.position.x + BUTTON_PADDING * 2.3 < pos.x))
        {
            return;
        }

        m_isTouchPanel = true;
        m_beforeTouchPosition = pos;
    }

    /// <summary>
    /// タッチパネルを押してドラッグしているときに呼ばれます。
    /// </summary>
    /// <param name="pos">タップした座標</param>
    private void OnChoiceMoved(Vector3 pos)
    {
        if (!this.IsEnableTouch())
        {
            return;
        }

        // Set even when the press began outside the tile, so the release is handled as the end of
        // a drag rather than a tap.
        m_isMoving = true;

        if (m_isTouchPanel)
        {
            // Follows the finger by the change since the last event, not by the absolute touch x,
            // clamped to -95.5..95.5.
            float xOffset = pos.x - m_beforeTouchPosition.x;
            Vector3 itemImagePos = transform.position;
            itemImagePos.x += xOffset;

            if (itemImagePos.x < LEFT_POSITION)
            {
                itemImagePos.x = LEFT_POSITION;
            }
            else if (itemImagePos.x > RIGHT_POSITION)
            {
                itemImagePos.x = RIGHT_POSITION;
            }

            transform.position = itemImagePos;
            m_beforeTouchPosition = pos;
        }
    }

    /// <summary>
    /// タッチパネルを離したときに呼ばれます。
    /// </summary>
    /// <param name="pos">タップした座標</param>
    private void OnChoiceReleased(Vector3 pos)
    {
        if (!this.IsEnableTouch())
        {
            return;
        }

        Vector3 itemImagePos = transform.position;

        if (!m_isMoving)
        {
            // Tap without a drag: a release more than 50 left of the tile's x sends it left and
            // more than 50 right sends it right, unless it is already there. Otherwise
            // itemImagePos keeps the current x, and the move below reclassifies the tile where it
            // stands.
            if (transform.position.x - BUTTON_PADDING > pos.x)
            {
                if (m_positionIdentifier != "L")
                {
                    itemImagePos.x = LEFT_POSITION;
                }
            }
            else if (transform.position.x + BUTTON_PADDING < pos.x)
            {
                if (m_positionIdentifier != "R")
                {
                    itemImagePos.x = RIGHT_POSITION;
                }
            }
        }
        else
        {
            if (m_isTouchPanel)
            {
                m_isMoving = false;

                float xOffset = pos.x - m_beforeTouchPosition.x;
                itemImagePos.x += xOffset;
                transform.position = itemImagePos;

                // End of a drag: past a threshold the tile lands on that side. Inside the band the
                // result depends on where the tile started: from center it returns to center, and
                // from a side it crosses to the opposite side. Example: starting at L (-95.5), a
                // drag of +60 ends at -35.5, inside the band, so the tile goes to RIGHT_POSITION.
                if (itemImagePos.x <= LEFT_THRESHOLD)
                {
                    itemImagePos.x = LEFT_POSITION;
                }
                else if (itemImagePos.x >= RIGHT_THRESHOLD)
                {
                    itemImagePos.x = RIGHT_POSITION;
                }
                else
                {
                    if (m_positionIdentifier == "C")
                    {
                        itemImagePos.x = CENTER_POSITION;
                    }
                    else if (m_positionIdentifier == "L")
                    {
                        itemImagePos.x = RIGHT_POSITION;
                    }
                    else if (m_positionIdentifier == "R")
                    {
                        itemImagePos.x = LEFT_POSITION;
                    }
                }
            }
        }

        // Both flags are cleared on every path, including a drag whose press began outside the
        // tile.
        m_isMoving = false;
        m_isTouchPanel = false;

        this.MoveChoiceObject(itemImagePos);
        this.PlayReleaseAnimation();
    }

    private bool IsEnableTouch()
    {
        // Both singletons are needed; without either one, touches are refused.
        var quizManager = EL_Singleton<QuizManager>.GetInstance();
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

        if (quizManager == null
            || gameManager == null)
        {
            return false;
        }

        // Defender and 2P co-op follow the same pattern: refuse while a member-skill wait disables
        // selection, allow only the Quiz state or that mode's skill-wait state, and refuse once
        // the selector is shown. Other modes defer to IsQuizButtonEnableState.
        if (gameManager.IsDefender())
        {
            if (quizManager.GetState() == QuizManager.State.RaidMemberSkillWait
                && quizManager.IsDisabledSelectAnswerBySS())
            {
                return false;
            }
            if (quizManager.GetState() != QuizManager.State.Quiz
                && quizManager.GetState() != QuizManager.State.RaidMemberSkillWait)
            {
                return false;
            }
            if (quizManager.IsAllReadyShowSelector())
            {
                return false;
            }
        }
        else if (gameManager.IsCoop2P())
        {
            if (quizManager.GetState() == QuizManager.State.Coop2PMemberSkillWait
                && quizManager.IsDisabledSelectAnswerBySS())
            {
                return false;
            }
            if (quizManager.GetState() != QuizManager.State.Quiz
                && quizManager.GetState() != QuizManager.State.Coop2PMemberSkillWait)
            {
                return false;
            }
            if (quizManager.IsAllReadyShowSelector())
            {
                return false;
            }
        }
        else
        {
            if (!quizManager.IsQuizButtonEnableState())
            {
                return false;
            }
        }

        // Once the mode checks pass, a soft lock or a hard lock still refuses the touch.
        if (m_judgeGroupPrefabs.CanForceMoveAndCannotTouch(m_ChoiceNumber))
        {
            return false;
        }

        if (!m_judgeGroupPrefabs.CanMove(m_ChoiceNumber))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 選択肢を強制動かす
    /// </summary>
    public void ForceMoveObject(string positionIdentifier, bool isNotCallByAnswerCut)
    {
        Vector3 itemImagePos = transform.position;

        // An unknown identifier leaves the tile in place, but its scale is still reset and any
        // drag is still ended.
        switch (positionIdentifier)
        {
            case "C":
                itemImagePos.x = CENTER_POSITION;
                MoveChoiceObject(itemImagePos);
                break;
            case "L":
                itemImagePos.x = LEFT_POSITION;
                MoveChoiceObject(itemImagePos);
                break;
            case "R":
                itemImagePos.x = RIGHT_POSITION;
                MoveChoiceObject(itemImagePos);
                break;
            default:
                break;
        }

        // 移動したら大きさも元に戻す
        ResetScale();

        // 移動中だった場合は強制的に終了する
        if (m_isMoving)
        {
            m_isMoving = false;
        }
    }

    /// <summary>
    /// 選択肢のゲームオブジェクトを移動させます。
    /// </summary>
    /// <param name="pos">移動させたい座標</param>
    private void MoveChoiceObject(Vector3 pos)
    {
        // While a previous move tween is running, any new move, forced ones included, is dropped.
        if (m_isMove)
        {
            return;
        }

        m_isMove = true;

        // The identifier comes from the target x, not from the requested slot, using the same ±45
        // thresholds.
        if (pos.x <= LEFT_THRESHOLD)
        {
            m_positionIdentifier = "L";
        }
        else if (pos.x >= RIGHT_THRESHOLD)
        {
            m_positionIdentifier = "R";
        }
        else
        {
            m_positionIdentifier = "C";
        }

        // JudgeGroupPrefabsに通知する
        m_judgeGroupPrefabs.NotifyPosition(m_ChoiceNumber, m_positionIdentifier);

        SetActiveArrow(false);

        // The identifier is passed to the completion callback as its parameter; the tween takes
        // 0.1 s.
        iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "time", 0.1f, "oncomplete", "OnCompleteMoveChoiceObject", "oncompleteparams", m_positionIdentifier));
    }

    private void PlaySelectAnimetion()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.1f));
    }

    private void PlayReleaseAnimation()
    {
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Select, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.1f));
    }

    /// <summary>
    /// 選択肢の移動処理終了時に呼ばれます。
    /// </summary>
    /// <param name="positionIdentifer">移動させた位置</param>
    private void OnCompleteMoveChoiceObject(string positionIdentifer)
    {
        m_isMove = false;

        // 強制移動して動かせないかどうかをチェック
        if (!m_judgeGroupPrefabs.CanMove(m_ChoiceNumber) || m_judgeGroupPrefabs.CanForceMoveAndCannotTouch(m_ChoiceNumber))
        {
            // Locked or soft-locked tiles keep their arrows hidden and skip the row snap below.
            SetActiveArrow(false);
            return;
        }

        // Arrows show the directions still open: at R only the left arrow, at L only the right
        // arrow, at center both.
        switch (positionIdentifer)
        {
            case "R":
                m_arrowL.SetActive(true);
                m_arrowR.SetActive(false);
                break;
            case "L":
                m_arrowL.SetActive(false);
                m_arrowR.SetActive(true);
                break;
            case "C":
                m_arrowL.SetActive(true);
                m_arrowR.SetActive(true);
                break;
            default:
                break;
        }

        // The row height snaps back to 66 + n * -56, so choice 2 lands at y -46, whatever y it
        // held before.
        Vector3 localPos = thisTransform.localPosition;
        localPos.y = GetCorrectPosY();
        thisTransform.localPosition = localPos;
    }

    /// <summary>
    /// 選択肢の正しい場所を取得
    /// </summary>
    private float GetCorrectPosY()
    {
        return JudgeGroupPrefabs.CHOICEOBJ_TOP_POS_Y + m_ChoiceNumber * JudgeGroupPrefabs.CHOICEOBJ_INTERVAL_POS_Y;
    }

    /// <summary>
    /// シェイク完了時に呼び出します。
    /// </summary>
    public void OnCompleteShake()
    {
        Vector3 expectedPos = thisTransform.localPosition;
        // After a shake, restores x in local space from the stored identifier, together with the
        // row y.
        expectedPos.x = (m_positionIdentifier == "L") ? LEFT_POSITION : ((m_positionIdentifier == "R") ? RIGHT_POSITION : CENTER_POSITION);
        expectedPos.y = GetCorrectPosY();
        thisTransform.localPosition = expectedPos;
    }

    /// <summary>
    /// 選択肢の矢印の表示のオン/オフをします。
    /// </summary>
    /// <param name="isActive">オン/オフのセット値</param>
    public void SetActiveArrow(bool isActive)
    {
        m_arrowL.SetActive(isActive);
        m_arrowR.SetActive(isActive);
    }

    public void SetJudgeGroupPrefabs(JudgeGroupPrefabs judgeGroupPrefabs)
    {
        m_judgeGroupPrefabs = judgeGroupPrefabs;
    }


    /// <summary>
    /// 大きさを元に戻す。
    /// </summary>
    public void ResetScale()
    {
        // ForceMoveObject also calls this, so a forced move does not leave the tile at the 1.2
        // press scale.
        transform.localScale = Vector3.one;
    }
}
