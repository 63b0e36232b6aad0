/*
 * Counts a point value up from 0 on screen, with one digit sprite per decimal place. Awake
 * registers the count-up as the single step in m_functions. Initialize waits for Start to have run
 * and then creates the digit objects, sized from the current Point, so Point must be set first.
 * The count-up coroutine waits for that setup and then drives an iTween value tween whose updates
 * rewrite the digits; Skip stops the tween and writes the final value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ポイント コンボカウント アニメーションクラス
/// </summary>
public class ScoreEventResultNoRankGetPointAnimation : EventResultAnimationBase
{
    //生成する桁数
    private int m_digit;
    //スコア
    private int m_point;
    //変形用キャッシュ
    private Transform m_cashTransform;
    //カウントアップの速さ
    [SerializeField]
    private float m_countUpTimeRate = 0.002f;
    //カウントアップの速さ上限
    [SerializeField]
    private float m_countUpTimeMax = 1.8f;
    //スコア表示に用意する数字オブジェクト
    private List<exSpriteAnimation> m_pointFonts = new List<exSpriteAnimation>();


    /// <summary>
    /// ポイント
    /// </summary>
    public int Point
    {
        get { return m_point; }
        set { m_point = value; }
    }

    /// <summary>
    /// Set once Unity's Start has run; InitializeWork waits for it.
    /// </summary>
    public bool IsStart { get; private set; }

    public bool IsInitialze { get; private set; }

    /// <summary>
    /// アニメーション実行メソッド配列
    /// </summary>
    private enum Function : int
    {
        COUNTUP = 0,
        MAX,
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // Function.COUNTUP names index 0 of this array.
        m_functions = new System.Action[]
        {
            //スコアカウントアップアニメーション
            () => this.OnPlayCountUpAnimation(),
        };		

        this.m_cashTransform = this.transform;
    }

    private IEnumerator Start()
    {
        IsStart = true;
        yield break;
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        StartCoroutine(InitializeWork());
    }

    private IEnumerator InitializeWork()
    {
        while(!IsStart)
        {
            yield return null;
        }
        // Digit count is the length of the decimal string, e.g. 4 for 1234.
        SetupFont(m_point.ToString().Length);

        IsInitialze = true;
    }

    /// <summary>
    /// 表示に使うオブジェクトの作成
    /// </summary>
    /// <param name="digit"></param>
    private void SetupFont(int digit)
    {
        m_digit = digit;

        Object pointPerfab = Resources.Load("Prefabs/Guild/GuildEventNumber");

        //桁数分数字オブジェクトを作る
        for (int i = 0; i < digit; i++)
        {
            GameObject obj = (GameObject)Instantiate(pointPerfab);
            obj.transform.parent = m_cashTransform;
            //数字画像灯の関係でX位置調整
            float posX = 36f - i * 50;
            obj.transform.localPosition = new Vector3(posX, -6f, -1f);
            obj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

            exSpriteAnimation text = obj.GetComponent<exSpriteAnimation>();
            text.SetFrame("GuildEventNumber",0);

            m_pointFonts.Add(text);

            //非表示にする
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// スキップ
    /// </summary>
	public override void Skip()
    {

        Function function = (Function)m_currentFunctionIndex;
        switch(function)
        {
            //カウントアップアニメーション
            case Function.COUNTUP:
                //iTween削除
                iTween.StopByName(this.gameObject, function.ToString());

                //スコアを即最終スコアに書き換える
                OnUpdateCountUpAnimation(m_point);
                break;
        }

        //親クラスのスキップ(即フリー用意)
        base.Skip();
    }

    /// <summary>
    /// カウントアップアニメーションの再生
    /// </summary>
    private void OnPlayCountUpAnimation()
    {
        StartCoroutine(OnStartCountUpAnimation());
    }

    /// <summary>
    /// カウントアップアニメーションの再生
    /// </summary>
    private IEnumerator OnStartCountUpAnimation()
    {
        while(!this.IsInitialze)
        {
            yield return null;
        }

        //演出時間設定
        float time = Mathf.Min(m_point * m_countUpTimeRate, m_countUpTimeMax);

        Function funcId = (Function)m_currentFunctionIndex;

        //カウントアップ開始(アニメーション終了まで同じ関数に毎回來る用あダメージ各回数の最後に呼び込んでいる)
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "name", funcId.ToString(),
            "from", 0,
            "to", m_point,
            "time", time,
            "onupdatetarget", this.gameObject,
            "onupdate", "OnUpdateCountUpAnimationValue",
            "oncompletetarget", this.gameObject,
            "oncomplete", "OnComplete"));
    }

    /// <summary>
    /// カウントアップが動いている最中に呼ばれる(float値受け取り)
    /// </summary>
    /// <param name="value">カウントの値</param>
    private void OnUpdateCountUpAnimationValue(float value)
    {
        // Rounds iTween's float to the nearest integer before drawing.
        OnUpdateCountUpAnimation(Mathf.RoundToInt(value));
    }

    /// <summary>
    /// カウントアップが動いている最中に呼ばれる
    /// </summary>	
    /// <param name="value">カウントの値</param>
    private void OnUpdateCountUpAnimation(int value)
    {
        //現在のカウントの値は全体値有る為、必要数字に整形する必要がある

        //Action11852対応  
        //screenAnimeとは逆に後ろを見れば問題ない為、配列の順番を反転し後ろから数字を取り出すように修正
        char[] chars = value.ToString().ToCharArray();
        // Reversing puts the ones digit at index 0, matching slot 0. For example, value 42 with 4
        // slots gives "24": slot 0 shows 2, slot 1 shows 4, and slots 2 and 3 are hidden.
        System.Array.Reverse(chars);
        string str = new string(chars);
        int length = str.Length;

        //各画像を確認し、数字を当てはめていく
        for (int i = 0; i < m_digit; i++)
        {
            exSpriteAnimation text = m_pointFonts[i];

            //表示数字の桁数外判定(空欄)
            if (i <= length - 1)
            {
                string number = str[i].ToString();
                if (text)
                {
                    text.gameObject.SetActive(true);
                    text.SetFrame("GuildEventNumber", int.Parse(number));
                }
            }
            //全体数を超えた時は表示オブジェクト自体を非表示にする
            else
            {
                if (text)
                {
                    text.gameObject.SetActive(false);
                }
            }
        }
    }
}
