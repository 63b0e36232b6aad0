/*
 * Extends the status screen with a row of exceed awake skill balls placed beside the breed panel.
 * The awake overrides for create, destroy and show call the base first and then handle this row.
 * The row is hidden in legend mode or when there are no slots. After each change, the upper column
 * is re-centered using whichever of the row and the breed panel are active. Evolution balls are
 * never created in this layout. Attach routes both awake buttons' callbacks to the parent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 【ステータス画面】新デザイン 特殊形態用
/// </summary>
public class StatusAwakeExAwakeUI : StatusNewUI
{
    #region -- Sirialize Variable --
    [SerializeField] protected GameObject m_exAwakeRootObj;
    [SerializeField] protected exSpriteBorder m_exAwakeBase;
    [SerializeField] protected exSprite m_exAwakeTitle;
    [SerializeField] EX2D_Button m_ex2D_Button_ExAwake;
    [SerializeField] EX2D_Button m_ex2D_Button_Awake;
    #endregion

    #region -- Variable --
    protected List<CardAwakeBall> ballList = new List<CardAwakeBall>();
    #endregion

    #region -- Public Functions --
    public override void Attach(GameObject _parent)
    {
        if (m_ex2D_Button_ExAwake != null)
        {
            m_ex2D_Button_ExAwake.CallBackClass = _parent;
        }
        if (m_ex2D_Button_Awake != null)                
        {
            m_ex2D_Button_Awake.CallBackClass = _parent;
        }
    }
    #endregion

    #region -- Properties --
    public override bool IsEnabledButtonCollider
    {
        get
        {
            return base.IsEnabledButtonCollider;
        }
        set
        {
            base.IsEnabledButtonCollider = value;
            // -Attach 後に初期化される
            if (m_ex2D_Button_ExAwake != null && m_ex2D_Button_ExAwake.enabled)
            {
                // Only buttons whose component is enabled get their collider changed; a disabled
                // button keeps its collider state.
                m_ex2D_Button_ExAwake.collider.enabled = value;
            }
            if (m_ex2D_Button_Awake != null && m_ex2D_Button_Awake.enabled)
            {
                m_ex2D_Button_Awake.collider.enabled = value;
            }
        }
    }
    #endregion

    #region -- Private Functions --
    /// <summary>
    /// 上の段の並びを設定
    /// </summary>
    protected void CenteringUpperColumn()
    {
        List<GameObject> lisObj = new List<GameObject>();
        List<float> lisWidthTbl = new List<float>();
        
        // Uses activeSelf, the object's own flag, so a hidden parent does not remove an entry from
        // the centering.
        if (m_exAwakeRootObj.activeSelf) {
            lisObj.Add(m_exAwakeRootObj);
            lisWidthTbl.Add(m_exAwakeBase.width);
        }
        if (m_Breed.activeSelf) {
            lisObj.Add(m_Breed);
            lisWidthTbl.Add(m_BreedBase.width);
        }

        CenteringObjects(lisObj.ToArray(), lisWidthTbl.ToArray(), 0);
    }

    #endregion

    #region -- Overrides Functions --
    /// <summary>
    /// 進化素材ボールの生成
    /// </summary>
    public override void createEvolBalls(int elemType, int evolNum, int evolMax)
    {
        // Creates no evolution balls and only clears the base references.
        m_EvolBall = null;
        m_EvolBase = null;
        m_EvolCtrl = null;
        m_EvolText = null;
    }
    public override void SetActiveBreedAndEvol(bool flag)
    {
        m_Breed.SetActive(flag);
        CenteringUpperColumn();
    }
    #endregion

    #region -- Override Functions --
    /// <summary>
    /// 通常覚醒スキルまとめて破棄
    /// </summary>
    protected void DestroyExAwakeBalls()
    {
        // Destroys each ball's GameObject and empties the list, so the next CreateExAwakeBalls
        // builds the row again.
        if (ballList == null)
        {
            return;
        }
        for (int i = 0; i < ballList.Count; i++)
        {
            Destroy(ballList[i].gameObject);
        }
        ballList.Clear();
    }

    /// <summary>
    /// 通常覚醒スキルの生成
    /// </summary>
    protected void CreateExAwakeBalls(SetupInfo info)
    {
        // Returns at once when there are neither exceed skills nor slots.
        if (info == null || (info.exceedAwakeSkills == null && info.exceedAwakeSkillSlotNum <= 0))
        {
            return;
        }

        SkillData[] awakeSkills = info.exceedAwakeSkills;

        Vector3 pos = m_exAwakeTitle.transform.localPosition;
        // The title is moved to x -135 before the existing-balls check, so this happens even when
        // no balls are built.
        pos.x = -135f;
        m_exAwakeTitle.transform.localPosition = pos;
        

        List<GameObject> lisObj = new List<GameObject>();
        List<float> lisWidthTbl = new List<float>();
        float widthTotal = 0.0f;
        
        lisObj.Add(m_exAwakeTitle.gameObject);
        lisWidthTbl.Add(m_exAwakeTitle.width);
        widthTotal += m_exAwakeTitle.width;
        
        // If balls already exist the method stops here, so a second call without
        // DestroyExAwakeBalls keeps the old balls.
        if (ballList != null && ballList.Count > 0)
        {
            return;
        }
        
        for (int i = 0; i < info.exceedAwakeSkillSlotNum; i++)
        {
            // Slot i is open and filled when i is within the skill array. For example, 3 slots
            // with 1 skill give one filled ball and two empty, closed ones.
            bool isOpen = (awakeSkills != null) ? i < awakeSkills.Length : false;
            CardAwakeBall ball = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/CardAwakeBall"))).GetComponent<CardAwakeBall>();
            if (awakeSkills != null && i < awakeSkills.Length)
            {
                SkillData skill = awakeSkills[i];
                ball.SetBall(skill, isOpen);
            }
            else
            {
                ball.SetBall(null, false);
            }
            ball.transform.parent = m_exAwakeBase.transform;
            ball.transform.localPosition = new Vector3(0, 0, -1);
            
            lisObj.Add(ball.gameObject);
            // Each ball takes a fixed width of 27 in the centering and in the total.
            lisWidthTbl.Add(27);
            widthTotal += 27;
            
            if (ballList == null)
            {
                ballList = new List<CardAwakeBall>();
            }
            ballList.Add(ball);
        }
        
        CenteringObjects(lisObj.ToArray(), lisWidthTbl.ToArray(), 0);

        // The base width is the title width plus 27 per ball plus 15; for example, a title of 60
        // with 3 balls gives 60 + 81 + 15 = 156.
        m_exAwakeBase.width = widthTotal + 15;
        m_exAwakeBase.Commit();
    }

    protected void SetActiveExAwake(bool flag)
    {
        m_exAwakeRootObj.SetActive(flag);
    }

    public override void DestroyAwakeBalls()
    {
        base.DestroyAwakeBalls();
        DestroyExAwakeBalls();
    }

    public override void CreateAwakeBalls(SetupInfo info, bool isLegendMode = false)
    {
        base.CreateAwakeBalls(info, isLegendMode);

        // The row is hidden in legend mode or when there are no slots, and no balls are built in
        // those cases.
        if (info.exceedAwakeSkillSlotNum <= 0 || isLegendMode)
        {
            //限界解放モード中は通常覚醒スキルを非表示にする。
            SetActiveExAwake(false);
        }
        else
        {
            SetActiveExAwake(true);
            CreateExAwakeBalls(info);
        }
        CenteringUpperColumn();
    }

    /// <summary>
    /// Awake表示の制御
    /// </summary>
    public override void SetActiveAwake(bool flag)
    {
        base.SetActiveAwake(flag);

        // The exceed awake row follows the flag whatever its slot count, and the upper column is
        // then re-centered.
        SetActiveExAwake(flag);
        
        CenteringUpperColumn();
    }
    #endregion
}
