/*
 * Holds the state of one group-sorting quiz. It parses the quiz answer strings into a pair of
 * group labels and a list of choices, each pairing an answer with display text. It also tracks
 * where each choice currently sits ("L", "C" or "R"), plus a hard and a soft lock flag per choice.
 * The constructor builds the choice list, sizes the status and lock arrays to the same length,
 * then shuffles the list with a seed stored back on the quiz data so a later rebuild reproduces
 * the order. Scene code writes positions through SetIdentifier and the lock setters, and scoring
 * compares each position string with that choice's answer string by index, so every per-choice
 * array shares the shuffled list's indexing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JudgeGroupData
{
    // ------------------------------------- -------------------------------------
    // === 定数・静的メンバ ===
    // ------------------------------------- -------------------------------------
    /// <summary>
    /// 選択状態の値用の列挙型
    /// </summary>
    public enum JudgeGroupPosValue
    {
        /// <summary>
        /// These values serve as bit weights in CalcValueFromCurrentSelectState;
        /// ParsePosition2Value only ever produces LEFT, RIGHT or CENTER.
        /// </summary>
        LEFT            = 0,
        RIGHT           = 1,
        CENTER          = 16,
        CENTER2         = 32,
        CENTER3         = 64,
        CENTER4         = 128,
    }

    /// <summary>
    /// 接続文字
    /// </summary>
    private const char SPLIT_CHARACTER = '_';

    // 位置を表す文字列。
    public const string RIGHT_IDENTIFIER = "R";
    public const string CENTER_IDENTIFIER = "C";
    public const string LEFT_IDENTIFIER = "L";

    /// <summary>
    /// The ordinal order matters because GetCorrectArray reports these states as 0, 1 and 2.
    /// </summary>
    public enum CORRECT_STATE
    {
        UnSelect,
        Correct,
        InCorrect
    }

    // ------------------------------------- -------------------------------------
    // === メンバ変数 ===
    // ------------------------------------- -------------------------------------
    private string[] m_groupLabelText               = null;
    private List<ChoiceWithAnswer> m_choiceWithAnswerArray = null;
    //  Left,Center,Rightで管理します。
    private string[] m_choiceStatus                 = null;
    private string  m_problem                       = null;
    /// <summary>
    /// Count of parsed non-empty choices, fixed at construction; the loops and the array sizes use
    /// it rather than the list count.
    /// </summary>
    private int m_answersArrayLength                = -1;

    //  No個目が相互移動不可能かどうか
    private bool[] m_isLockPosition                 = null;
    /// <summary>
    /// A soft lock is read only by JudgeGroupPrefabs to refuse touches, while the hard lock above
    /// also removes a choice from the answer-cut lookups and the target indexes.
    /// </summary>
    private bool[] m_isSoftLockPosition             = null;

    public JudgeGroupData(QuizData quizData)
    {
        // Element 0 is the underscore-separated group label line; elements from 1 on are
        // "answer_text" choices, and empty entries are skipped so they never become choices.
        string[] strings = quizData.answer;

        m_groupLabelText = strings[0].Split(SPLIT_CHARACTER);

        m_choiceWithAnswerArray = new List<ChoiceWithAnswer>();
        for (int i = 1; i < strings.Length; i++)
        {
            string rawString = strings[i];
            if (!String.IsNullOrEmpty(rawString))
            {
                m_choiceWithAnswerArray.Add(this.ParseAnswer(rawString));
            }
        }

        // Must be set before InitChoiceStatus, which sizes all three per-choice arrays from it.
        m_answersArrayLength = m_choiceWithAnswerArray.Count;

        this.InitChoiceStatus();

        // シャッフルする(シャッフル済みなら同じシードで並びを再現する)
        if (EL_Singleton<GameManager>.GetInstance() != null
            && !EL_Singleton<GameManager>.I.IsDefender())
        {
            // The shuffle runs only when a GameManager exists and this side is not the defender.
            // If the quiz was already shuffled, the stored seed replaces the current one, so the
            // same Fisher–Yates pass gives the same order; otherwise the current global seed is
            // recorded for next time. Unity's global seed stays changed for later random calls.
            var randomSeedBackup = UnityEngine.Random.seed;
            if (quizData.isDoneShuffle)
            {
                randomSeedBackup = quizData.shuffleSeed;
            }
            UnityEngine.Random.seed = randomSeedBackup;
            this.ShuffleChoiceWithAnswerArray();
            quizData.shuffleSeed = randomSeedBackup;
            quizData.isDoneShuffle = true;
        }
    }

    //選択肢の数を返す
    public int GetNum()
    {
        return m_choiceWithAnswerArray.Count;
    }

    //全体の選択が終わったら問題を終了できるようにする。
    public bool IsFinishAnswer()
    {
        // Finished means no choice is left at "C"; with zero choices the result is true at once.
        for (int i = 0; i < this.m_answersArrayLength; ++i)
        {
            if (m_choiceStatus[i] == JudgeGroupData.CENTER_IDENTIFIER)
            {
                return false;
            }
        }
        return true;
    }

    public string[] GetCorrectAnswer()
    {
        string[] results = new string[this.m_answersArrayLength];
        for (int i = 0; i < this.m_answersArrayLength; i++)
        {
            results[i] = this.m_choiceWithAnswerArray[i].GetAnswer();
        }
        return results;
    }

    public string GetCorrectAnswer(int num)
    {
        // num indexes the shuffled order, not the order in the quiz data.
        return this.m_choiceWithAnswerArray[num].GetAnswer();
    }

    /// <summary>
    /// string配列でグループのラベルを返します。
    /// </summary>
    /// <returns>A string[] value.</returns>
    public string[] GetGroupLabelText()
    {
        return m_groupLabelText;
    }

    /// <summary>
    /// 選択肢の表示用テキストを返す。
    /// </summary>
    /// <returns>A string[] value.</returns>
    public string[] GetChoiceText()
    {
        string[] results = new string[this.m_answersArrayLength];
        for (int i = 0; i < this.m_answersArrayLength; i++)
        {
            //	表示用の文字列を取得
            results[i] = this.m_choiceWithAnswerArray[i].GetChoiceText();
        }
        return results;
    }

    /// <summary>
    /// 指定の選択肢の正解を返す。ロック済みの選択肢はnullになる。
    /// </summary>
    /// <returns>A string[] value.</returns>
    public string[] GetSetCorrectAnswer(int[] indextbl) { 
        // Entry i is the answer for choice indextbl[i], or null when that choice is hard-locked.
        string[] results = new string[indextbl.Length];
        for (int i = 0; i < indextbl.Length; i++)
        {
            results[i] = GetCorrectAnswerForAnswerCut(indextbl[i]);
        }
        return results;
    }

    public int[] GetSSTargetAnswerIndex(int num)
    {
        // Collects the indexes of choices that are not hard-locked, in order, into an array of
        // length num. num should be at least that count, and any slots past it stay 0. Example:
        // with 4 choices, choice 1 locked and num 3, the result is {0, 2, 3}.
        int[] targetindextbl = new int[num];

        int cstrgidx = 0;
        for (int i = 0; i < m_answersArrayLength; i++)
        {
            if (! IsLoskPosition(i)){ 
                targetindextbl[cstrgidx] = i;
                ++cstrgidx;
            }
        }
        return targetindextbl;
    }

    /// <summary>
    /// 内部処理用
    /// </summary>
    private string GetCorrectAnswerForAnswerCut(int id)
    {
        if (!IsLoskPosition(id)) {
            return m_choiceWithAnswerArray[id].GetAnswer();
        }
        return null;
    }

    /// <summary>
    /// 全ての選択肢が正解の位置にあるかどうか。
    /// </summary>
    /// <returns><c>true</c> if this instance is correct answer; otherwise, <c>false</c>.</returns>
    public bool IsCorrectAnswer()
    {
        // Correctness is plain string equality between the current position identifier and the
        // answer part, so an answer matches only when it is written with the same "L"/"R"/"C"
        // letters.
        for (int i = 0; i < this.m_answersArrayLength; i++)
        {
            if (this.m_choiceStatus[i] != this.m_choiceWithAnswerArray[i].GetAnswer())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 選択肢それぞれが未選択・正解・不正解のどれかを 0,1,2で出す
    /// </summary>
    /// <returns>The correct array.</returns>
    public int[] GetCorrectArray()
    {
        int[] results = new int[this.m_answersArrayLength];
        for (int i = 0; i < results.Length; i++)
        {
            // Center is checked first, so an unplaced choice reports UnSelect even if its answer
            // were "C".
            if (this.m_choiceStatus[i] == JudgeGroupData.CENTER_IDENTIFIER)
            {
                //	何も入力がされていなかった
                results[i] = (int)CORRECT_STATE.UnSelect;
            }
            else if (this.m_choiceStatus[i] != this.m_choiceWithAnswerArray[i].GetAnswer())
            {
                //	間違っている場合
                results[i] = (int)CORRECT_STATE.InCorrect;
            }
            else
            {
                //	正解だったとき
                results[i] = (int)CORRECT_STATE.Correct;
            }
        }
        return results;
    }

    //正しいかどうかを返す
    public bool IsCorrect(int index)
    {
        return m_choiceStatus[index] == m_choiceWithAnswerArray[index].GetAnswer();
    }

    /// <summary>
    /// 中央かどうか判別する
    /// </summary>
    public bool IsCenter(int index)
    {
        return (m_choiceStatus[index] == CENTER_IDENTIFIER);
    }

    /// <summary>
    /// 現在の位置状態を返します。
    /// </summary>
    /// <returns>The current state.</returns>
    /// <param name="index">Index.</param>
    public string GetCurrentState(int index)
    {
        return m_choiceStatus[index];
    }

    //位置を設定する
    public void SetIdentifier(int no, string positionIdentifier)
    {
        m_choiceStatus[no] = positionIdentifier;
    }

    /// <summary>
    /// 触れれるかどうかの確認処理です。
    /// </summary>
    public bool IsLoskPosition(int no)
    {
        // Hard lock flag; it is set by SetPositionLocked and nothing here clears it.
        return m_isLockPosition[no];
    }

    /// <summary>
    /// 触れなくする
    /// </summary>
    /// <param name="no"></param>
    public void SetPositionLocked(int no)
    {
        m_isLockPosition[no] = true;
    }

    /// <summary>
    /// ソフトロックされているか確認する。
    /// </summary>
    public bool IsSoftLockPosition(int no)
    {
        return m_isSoftLockPosition[no];
    }

    /// <summary>
    /// 触れなくする指定
    /// </summary>
    /// <param name="no"></param>
    public void SetSoftPositionLocked(int no)
    {
        m_isSoftLockPosition[no] = true;
    }

    /// <summary>
    /// 現在の選択状態から値を算出します。
    /// </summary>
    /// <returns>The value from current select state.</returns>
    public int CalcValueFromCurrentSelectState()
    {
        // Sums one term per choice: "L" adds 0, "R" adds 2^index through CalcPow, and anything
        // else maps to CENTER (16) and adds 16 shifted left by index. Example with choices L, R,
        // C: 0 + 2^1 + (16 << 2) = 2 + 64 = 66.
        int _resultValue = 0;

        // グループ数をカウントしビットを立てる
        for (int _index = 0; _index < this.GetNum(); ++_index)
        {
            // 現在の選択状態を取得、値を決定
            var _position = m_choiceStatus[_index];
            var _value = ParsePosition2Value(_position);
            // ビットを立てる
            if (_value == (int)JudgeGroupPosValue.RIGHT)
            {
                // 右選択なら値を出した結果を足す
                _resultValue += CalcPow(2, _index * _value);
            }
            else if (_value == (int)JudgeGroupPosValue.LEFT)
            {
                _resultValue += _value;
            }
            else
            {
                // それ以外なら値を左シフトする
                _resultValue += _value << _index;
            }
        }

        return _resultValue;
    }

    public int CalcPow(int _baseVal, int _exponent)
    {
        // Base 0 returns 0 before the exponent is checked, so CalcPow(0, 0) is 0. Base 1 or
        // exponent 0 returns 1, and a negative exponent skips the loop and also returns 1.
        // CalcPow(2, 3) multiplies three times to give 8.
        if (_baseVal == 0)
        {
            return 0;
        }
        else if (_exponent == 0
           ||     _baseVal == 1)
        {
            return 1;
        }
        else
        {
            int _result = 1;
            for (int i = 0; i < _exponent; i++)
            {
                _result *= _baseVal;
            }
            return _result;
        }
    }

    private ChoiceWithAnswer ParseAnswer(string choiceString)
    {
        //	"正解_表示テキスト"という文字列で構成されている。
        if (string.IsNullOrEmpty(choiceString))
        {
            return null;
        }

        // The string needs exactly one underscore: "L_apple" becomes answer "L" and text "apple",
        // while no underscore or more than one gives null.
        string[] result = choiceString.Split(SPLIT_CHARACTER);
        if (result.Length != 2)
        {
            return null;
        }

        return new ChoiceWithAnswer(result[0], result[1]);
    }

    private void InitChoiceStatus()
    {
        // All three arrays share m_answersArrayLength, so index i addresses the same choice in
        // each; every choice starts unplaced at "C" and unlocked.
        m_choiceStatus = new string[m_answersArrayLength];

        m_isLockPosition = new bool[m_answersArrayLength];

        m_isSoftLockPosition = new bool[m_answersArrayLength];

        for (int i = 0; i < m_answersArrayLength; ++i)
        {
            m_choiceStatus[i] = JudgeGroupData.CENTER_IDENTIFIER;
            m_isLockPosition[i] = false;
            m_isSoftLockPosition[i] = false;
        }
    }

    private void ShuffleChoiceWithAnswerArray()
    {
        int r = 0;
        for (int i = this.m_answersArrayLength - 1; i >= 0; i--)
        {
            // Range with int arguments excludes its upper bound, so r lies in 0..i and the swap
            // partner comes from the part not yet fixed; the last pass at i = 0 swaps the element
            // with itself. It draws from Unity's global sequence, which the constructor has
            // seeded.
            r = UnityEngine.Random.Range(0, i + 1);
            ChoiceWithAnswer v = this.m_choiceWithAnswerArray[i];
            this.m_choiceWithAnswerArray[i] = this.m_choiceWithAnswerArray[r];
            this.m_choiceWithAnswerArray[r] = v;
        }
    }

    /// <summary>
    /// 内部処理用に正解と選択肢の文字情報を持つ
    /// </summary>
    private class ChoiceWithAnswer
    {
        private string m_Answer;
        private string m_ChoiceText;

        public ChoiceWithAnswer(string answer, string choiceText)
        {
            m_Answer = answer;
            m_ChoiceText = choiceText;
        }

        public string GetChoiceText()
        {
            return m_ChoiceText;
        }

        public string GetAnswer()
        {
            return m_Answer;
        }
    }

    public int ParsePosition2Value(string _pos)
    {
        if (_pos == LEFT_IDENTIFIER)
        {
            return (int)JudgeGroupPosValue.LEFT;
        }
        else if (_pos == RIGHT_IDENTIFIER)
        {
            return (int)JudgeGroupPosValue.RIGHT;
        }

        // Any string other than "L" or "R", including null, maps to CENTER (16).
        return (int)JudgeGroupPosValue.CENTER;
    }
}
