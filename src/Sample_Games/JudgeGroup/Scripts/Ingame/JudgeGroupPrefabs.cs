/*
 * Serialized scene-side controller for the group-sorting quiz. It holds inspector-assigned arrays
 * of choice objects, their text components, border sprites and correct-cover objects, all indexed
 * by choice number, and connects them to a JudgeGroupData. SetJudgeGroupData must come first: it
 * stores the data, gives each choice object a back-reference to this controller and hides slots
 * beyond the choice count. Choice objects report their moves back through NotifyPosition and ask
 * CanMove and CanForceMoveAndCannotTouch before accepting touches. Quiz-flow code drives setup,
 * the entry animations, forced placements, locks and the random ordering of choices to act on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class JudgeGroupPrefabs
{
    /// <summary>
    /// 選択肢の最初のオブジェクトの高さ
    /// </summary>
    public const int CHOICEOBJ_TOP_POS_Y = 66;

    /// <summary>
    /// 選択肢オブジェクト間の高さの間隔
    /// </summary>
    public const int CHOICEOBJ_INTERVAL_POS_Y = -56;

    /// <summary>
    /// インアニメーションのFROM-X座標
    /// </summary>
    private const float IN_ANIMATION_FROM_X = 400f;

    /// <summary>
    /// 普段の選択肢テキストのフォントサイズ
    /// </summary>
    public const int DEFAULT_FONT_SIZE = 24;

    /// <summary>
    /// シェイクの時の移動距離
    /// </summary>
    private const float SHAKE_DISTANCE = 20f;

    // ------------------------------------- -------------------------------------
    // === メンバ変数 ===
    // ------------------------------------- -------------------------------------

    [SerializeField]
    private GameObject m_titleRoot = null;

    /// <summary>
    /// Index i of this array and of the arrays below refers to the same choice slot; Setup and the
    /// animation loops run over this array's length and index the others with it.
    /// </summary>
    [SerializeField]
    private GameObject[] m_choiceGameObjects = null;

    [SerializeField]
    private JudgeGroupChoiceObject[] m_judgeGroupChoiceObjects = null;

    [SerializeField]
    private SysFontText[] m_groupLabelSysFontText = null;

    [SerializeField]
    private SysFontText[] m_choiceSysFontText = null;

    [SerializeField]
    private exSpriteBorder[] m_choiceSpriteBorder = null;

    [SerializeField]
    private GameObject[] m_correctCoverObject = null;

    private JudgeGroupData m_judgeGroupData = null;
    /// <summary>
    /// Orange marks a choice shown as correct or forced into place; blue marks an incorrect one.
    /// </summary>
    private readonly Color COLOR_ORANGE = new Color(1.0f, 0.804f, 0.345f, 1f);
    private readonly Color COLOR_BLUE = new Color(0.392f, 0.475f, 0.906f, 1f);
    /// <summary>
    /// Hidden starting pose for the title, with x scale 0 and y at the first choice row;
    /// InTitleObjectAnimation grows it back to scale 1 and moves it to y 0.
    /// </summary>
    private readonly Vector3 TITLEROOT_ESCAPE_POSITION = new Vector3(0, CHOICEOBJ_TOP_POS_Y, 7);
    private readonly Vector3 TITLEROOT_ESCAPE_SCALE = new Vector3(0, 1, 1);

    /// <summary>
    /// Quizデータを取得して内部適用。
    /// choiceobjのactiveを判別する。
    /// </summary>
    /// <param name="judgeGroupData"></param>
    public void SetJudgeGroupData(JudgeGroupData judgeGroupData)
    {
        // Every choice object gets the back-reference even when its slot is hidden, because choice
        // objects call CanMove and NotifyPosition on this instance.
        m_judgeGroupData = judgeGroupData;
        int num = m_judgeGroupData.GetNum();

        for (int i = 0; i < this.m_judgeGroupChoiceObjects.Length; i++)
        {
            m_judgeGroupChoiceObjects[i].SetJudgeGroupPrefabs(this);

            if (i >= num)
            {
                m_choiceGameObjects[i].SetActive(false);
            }
        }
    }

    public void Setup()
    {
        // タイトルは最初非表示。シーン遷移時に表示する。
        m_titleRoot.SetActive(false);
        m_titleRoot.transform.localPosition = TITLEROOT_ESCAPE_POSITION;
        m_titleRoot.transform.localScale = TITLEROOT_ESCAPE_SCALE;

        for (int i = 0; i < m_choiceGameObjects.Length; i++)
        {
            m_choiceSpriteBorder[i].color = Color.white;
            m_correctCoverObject[i].SetActive(false);
        }
    }
    
    // グループラベルと選択肢のテキストを設定する
    public void SetupChoiceAndGroupText()
    {
        string[] labelStr = m_judgeGroupData.GetGroupLabelText();
        // The label line needs at least two underscore-separated parts, one for each group label
        // text.
        this.m_groupLabelSysFontText[0].Text = labelStr[0];
        this.m_groupLabelSysFontText[1].Text = labelStr[1];

        string[] choiceStr = m_judgeGroupData.GetChoiceText();

        for (int i = 0; i < choiceStr.Length; i++)
        {
            this.m_choiceSysFontText[i].Text = choiceStr[i];
            // The font shrinks 2 points per character beyond six: a 9-character choice gets 24 - 2
            // * 3 = 18, while six characters or fewer keep 24.
            this.m_choiceSysFontText[i].FontSize = this.GetFontSize(choiceStr[i]);
        }
    }
    /// <summary>
    /// 6文字以上の選択肢のフォントサイズを小さくする
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private int GetFontSize(string text)
    {
        // 6文字以上の場合は小さくする
        return DEFAULT_FONT_SIZE - 2 * (Mathf.Max(0, text.Length - 6));
    }

    /// <summary>
    /// JudgeGroupPrefabs以外のJudgeGroupScript系列のクラスから呼び出す
    /// </summary>
    /// <param name="no"></param>
    /// <param name="positionIdentifier"></param>
    public void NotifyPosition(int no, string positionIdentifier)
    {
        // Writes the identifier straight into the data, which is where scoring reads positions
        // from.
        m_judgeGroupData.SetIdentifier(no, positionIdentifier);
    }

    /// <summary>
    /// 指定した番号の選択肢が移動可能か判定する
    /// </summary>
    /// <param name="no"></param>
    /// <returns></returns>
    public bool CanMove(int no)
    {
        // Only the hard lock blocks movement here; the soft lock is checked separately through
        // CanForceMoveAndCannotTouch.
        if (m_judgeGroupData.IsLoskPosition(no))
            return false;

        return true;
    }

    /// <summary>
    /// 選択肢に指定の位置に一度置いたらロックするやつ
    /// </summary>
    /// <param name="no"></param>
    /// <returns></returns>
    public bool CanForceMoveAndCannotTouch(int no)
    {
        if (m_judgeGroupData.IsSoftLockPosition(no))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Positionを受け取り、選択肢を強制的に移動させてロックします。
    /// </summary>
    /// <param name="pos"></param>
    public void SetForceMove(int no, string pos)
    {
        // Order matters: the choice object's move tween ends in a callback that checks CanMove.
        // The lock, set right after the move starts, is already in place by then, so the arrows
        // stay hidden.
        SetCorrectColorChoiceObj(no);
        m_judgeGroupChoiceObjects[no].ForceMoveObject(pos, isNotCallByAnswerCut: false);
        m_judgeGroupData.SetPositionLocked(no);

        // 矢印を非アクティブにする
        SetActiveChoiceObjArrow(no, false);
    }

    /// <summary>
    /// 指定の位置に置かれる選択肢でその場の位置から動かせないようにする演出です。
    /// </summary>
    /// <param name="no"></param>
    public void SetSoftPositionLocked(int no)
    {
        // A soft lock only flags the data; the choice stays where it is but stops taking touches.
        m_judgeGroupData.SetSoftPositionLocked(no);
    }

    /// <summary>
    /// 選択肢が無効な移動をしたときに、揺らす。
    /// </summary>
    /// <param name="no"></param>
    public void InvalidMove_Shake(int no)
    {
        // After the 0.3 s shake, OnCompleteShake on the choice object snaps it back to the x for
        // its identifier and the y for its row.
        iTween.ShakePosition(m_judgeGroupChoiceObjects[no].gameObject,
                             iTween.Hash("x", SHAKE_DISTANCE, "time", 0.3f, "isLocal", true,
                                         "oncomplete", "OnCompleteShake", "oncompletetarget", m_judgeGroupChoiceObjects[no].gameObject));
    }

    /// <summary>
    /// 選択肢のオブジェクトを返します。
    /// </summary>
    /// <param name="num">選択肢番号</param>
    /// <returns>選択肢のゲームオブジェクト</returns>
    public GameObject GetChoiceObject(int num)
    {
        return m_choiceGameObjects[num];
    }

    /// <summary>
    /// 表示中の選択肢数を返します。
    /// </summary>
    /// <returns></returns>
    public int GetActiveChoiceObjectNum()
    {
        int num = 0;
        for (int i = 0; i < m_choiceGameObjects.Length; i++)
        {
            // Counts activeInHierarchy, so a slot under an inactive parent is not counted even
            // when the slot itself is active.
            if (m_choiceGameObjects[i].activeInHierarchy == true) { ++num; };
        }
        return num;
    }

    /// <summary>
    /// アクティブな選択肢を無作為に並べる。
    /// 不正解位置の選択肢を先に、中央の選択肢を後ろに並べる。
    /// </summary>
    /// <returns></returns>
    public List<GameObject> GetChoiceObjectList()
    {
        // Result order is misplaced choices first, then unplaced ones, each group shuffled; when
        // no choice qualifies the method returns null instead of an empty list.
        List<GameObject> objectList = new List<GameObject>();

        int num = m_judgeGroupData.GetNum();

        // 1 表示中のオブジェクトをリスト化
        for (int i = 0; i < num; ++i)
        {
            // The first pass keeps only choices that are shown, not hard-locked, placed on a side
            // and not matching their answer, that is, misplaced ones.
            if (!m_choiceGameObjects[i].activeInHierarchy) continue;
            if (m_judgeGroupData.IsLoskPosition(i)) continue;
            if (m_judgeGroupData.IsCenter(i)) continue;
            if (m_judgeGroupData.IsCorrect(i)) continue;

            objectList.Add(m_choiceGameObjects[i]);
        }

        // 2 リスト内をシャッフルする
        if (objectList.Count > 1)
        {
            // Fisher–Yates from the end, with k drawn from 0..n inclusive. It uses System.Random,
            // not Unity's seeded generator, so the quiz seed does not reproduce this order.
            System.Random rnd = new System.Random();
            int n = objectList.Count;
            while (n > 1)
            {
                n--;
                int k = rnd.Next(n + 1);
                GameObject work = objectList[k];
                objectList[k] = objectList[n];
                objectList[n] = work;
            }
        }

        // センターはランダムの最後に使用する。
        var centerObjectList = new List<GameObject>();

        // The second pass takes shown, unlocked choices that are still at center.
        for (int i = 0; i < num; i++)
        {
            if (!m_choiceGameObjects[i].activeInHierarchy) continue;
            if (m_judgeGroupData.IsLoskPosition(i)) continue;
            if (!m_judgeGroupData.IsCenter(i)) continue;
            if (objectList.Contains(m_choiceGameObjects[i])) continue;

            centerObjectList.Add(m_choiceGameObjects[i]);

        }

        if (centerObjectList.Count > 1)
        {
            System.Random rnd = new System.Random();
            int n = centerObjectList.Count;
            while (n > 1)
            {
                n--;
                int k = rnd.Next(n + 1);
                GameObject work = centerObjectList[k];
                centerObjectList[k] = centerObjectList[n];
                centerObjectList[n] = work;
            }
        }

        // 3 センター選択肢を後ろに足す。

        objectList.AddRange(centerObjectList);

        // 4 一つでも対象があれば返す
        return objectList.Count >= 1 ? objectList : null;
    }

    public void SetCorrectColorChoiceObj(int no)
    {
        // 移動終わったらアイテムオーレンジとそうでないのと色を分ける
        if (m_choiceSpriteBorder[no] != null)
        {
            m_choiceSpriteBorder[no].color = COLOR_ORANGE;
        }

        // カバー絵を貼る(最初から表示されていた場合を考慮してActiveチェックをする)
        if (!m_correctCoverObject[no].activeInHierarchy)
        {
            m_correctCoverObject[no].SetActive(true);
        }
    }

    /// <summary>
    /// 指定の番号の選択肢の矢印のアクティブ状態を設定します。
    /// </summary>
    /// <param name="no">番号</param>
    /// <param name="isActive">アクティブかどうか</param>
    public void SetActiveChoiceObjArrow(int no, bool isActive)
    {
        // 指定の選択肢の矢印の表示を切り替える
        m_judgeGroupChoiceObjects[no].SetActiveArrow(isActive);
    }

    /// <summary>
    /// Sets only the blue border; no cover object is shown, unlike SetCorrectColorChoiceObj.
    /// </summary>
    public void SetIncorrectChoiceObj(int no)
    {
        // 移動終わったらアイテムオーレンジとそうでないのと色を分ける
        if (m_choiceSpriteBorder[no] != null)
        {
            m_choiceSpriteBorder[no].color = COLOR_BLUE;
        }
    }

    /// <summary>
    /// タイトルオブジェクトアニメーションを再生します。
    /// </summary>
    public void InTitleObjectAnimation(float delay)
    {
        // タイトル表示おん
        m_titleRoot.SetActive(true);
        // タイトル拡大
        iTween.ScaleTo(m_titleRoot, iTween.Hash("x", 1f, "time", 0.2f, "islocal", true, "delay", delay));
        // タイトル上に移動
        iTween.MoveTo(m_titleRoot, iTween.Hash("y", 0, "time", 0.2f, "islocal", true, "delay", delay + 0.2f));
    }

    /// <summary>
    /// 選択肢オブジェクトたちのインアニメーションを再生します。
    /// </summary>
    public void InChoiceObjectAnimation()
    {
        // Direction alternates per slot: even slots slide in from x -400 and odd ones from +400,
        // each starting 0.05 s after the one before; hidden slots are included in the loop.
        int isMovefromx = -1; //最初は左から

        // 選択肢の移動
        for (int i = 0; i < m_choiceGameObjects.Length; i++)
        {
            iTween.MoveFrom(m_choiceGameObjects[i].gameObject, iTween.Hash(
                "x", isMovefromx * IN_ANIMATION_FROM_X, "time", 0.3f, "delay", 0.1f + i * 0.05f,
                "easetype", iTween.EaseType.easeInOutQuart));
            isMovefromx *= -1;
        }

        // The title delay scales with the slot count: with 5 slots it starts scaling after 0.5 s
        // over 0.2 s, then moves up after a further 0.2 s.
        InTitleObjectAnimation(m_choiceGameObjects.Length / 10f);
    }

    /// <summary>
    /// ポーズボタンを押したときの処理を行います。
    /// </summary>
    public void OnMenuButtonPressed()
    {
        // Only choices in the middle of a drag are snapped back to the position stored in the
        // data, so a drag cut short by the pause menu does not leave the object between positions.
        int num = m_judgeGroupData.GetNum();

        // すべての選択肢をスワイプ中ならもとの場所に一度だけもどす。
        for (int i = 0; i < num; i++)
        {
            if (m_judgeGroupChoiceObjects[i].isMoving)
            {
                m_judgeGroupChoiceObjects[i].ForceMoveObject(m_judgeGroupData.GetCurrentState(i), isNotCallByAnswerCut: true);
            }
        }
    }

    /// <summary>
    /// 指定の選択肢の位置をロックします。
    /// </summary>
    /// <param name="_posIndex">変更したい場所  ０～３</param>
    public void ForceLockPosition(int _posIndex)
    {
        // Hard lock only; unlike SetForceMove, the object is not moved or recolored and its arrows
        // stay as they are.
        m_judgeGroupData.SetPositionLocked(_posIndex);
    }

    /// <summary>
    /// 全ての選択肢オブジェクトをデフォルトの大きさに戻します。
    /// </summary>
    public void ResetChoiceObjScale()
    {
        // Loops over the data's choice count, so hidden slots are not touched.
        int num = m_judgeGroupData.GetNum();
        // すべての選択肢をデフォルトの大きさに戻す
        for (int i = 0; i < num; i++)
        {
            m_judgeGroupChoiceObjects[i].ResetScale();
        }
    }
}
