/*
 * Shows an endless battle's kill count and orb count, each drawn with an exSpriteFont that is
 * found among this object's children by name. Initialize must run first: it finds the two number
 * fonts and the plus label, resets their scales and writes the starting values. AddKillCountAndOrb
 * and DecreaseOrb then store new totals and refresh the text, and each refresh plays a scale pop
 * through iTween whose completion callback tweens the number back. When orbs change and a target
 * transform is given, the orb text waits until a trail effect has flown from that target to the
 * counter and FinishedBallEffect runs.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// エンドレスバトル（オーブ取得系）のUI表示に関するクラス
/// </summary>
public class EndlessBattleWithOrbUIController : MonoBehaviour
{
    /// <summary>
    /// 最大表示数
    /// </summary>
    private const int COUNT_MAX = 9999;

    /// <summary>
    /// フォント画像拡大比率
    /// </summary>
    private const float ADD_SCALE = 1.5f;

    /// <summary>
    /// フォント画像拡大所要時間
    /// </summary>
    private const float ADD_SCALE_TIME = 0.2f;

    /// <summary>
    /// 討伐数横の[+]オブジェクト
    /// </summary>
    private GameObject m_PlusGO;

    /// <summary>
    /// 獲得オーブ数表示用フォント
    /// </summary>
    private exSpriteFont m_CurrentDisplayOrbs;

    /// <summary>
    /// 討伐数表示用フォント
    /// </summary>
    private exSpriteFont m_CurrentDisplayKillCount;

    /// <summary>
    /// 現在獲得オーブ数
    /// </summary>
    private int m_CurrentOrbs;

    /// <summary>
    /// 現在討伐数
    /// </summary>
    private int m_CurrentKillCount;

    /// <summary>
    /// 討伐数数字オブジェクト名
    /// </summary>
    private readonly string KILL_COUNT_NUMBER = "KillCountNumber";

    /// <summary>
    /// [+]オブジェクト名
    /// </summary>
    private readonly string PLUS_LABEL = "PlusLabel";

    /// <summary>
    /// 獲得オーブ数オブジェクト名
    /// </summary>
    private readonly string ORBS_COUNT = "OrbCount";

    /// <summary>
    /// 討伐数の初期スケール
    /// </summary>
    private readonly Vector3 DEFAULT_KILLCOUNT_SCALE = new Vector3(0.85f, 0.85f, 1.0f);

    /// <summary>
    /// 獲得オーブ数の初期スケール
    /// </summary>
    private readonly Vector3 DEFAULT_ORBCOUNT_SCALE = new Vector3(0.8f, 0.8f, 1.0f);

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="currentKillCount"></param>
    /// <param name="currentOrbs"></param>
    /// <param name="isResume"></param>
    public void Initialize (int currentKillCount, int currentOrbs, bool isResume)
    {
        GameObject killCountObject = GameObjectExtension.FindChildWithAll(gameObject, KILL_COUNT_NUMBER, true);
        // Each child lookup is checked, so a missing child leaves its font or label null, and the
        // text write and plus-label check then skip it.
        if(killCountObject != null) 
        {
            m_CurrentDisplayKillCount = killCountObject.GetComponent<exSpriteFont>();
            m_CurrentDisplayKillCount.transform.localScale = DEFAULT_KILLCOUNT_SCALE;
        }
        GameObject orbsObject = GameObjectExtension.FindChildWithAll(gameObject, ORBS_COUNT, true);
        if(orbsObject != null)
        {
            m_CurrentDisplayOrbs = orbsObject.GetComponent<exSpriteFont>();
            m_CurrentDisplayOrbs.transform.localScale = DEFAULT_ORBCOUNT_SCALE;
        }
        m_PlusGO = GameObjectExtension.FindChildWithAll(gameObject, PLUS_LABEL, true);

        // The kill count is capped at COUNT_MAX before it is stored and shown, so 12000 is kept as
        // 9999, while orbs are stored as given; no scale pop plays at initialisation.
        m_CurrentKillCount = Mathf.Min(currentKillCount, COUNT_MAX);
        m_CurrentOrbs = currentOrbs;

        SetSpriteFontText(m_CurrentDisplayOrbs, m_CurrentOrbs);
        SetSpriteFontText(m_CurrentDisplayKillCount, m_CurrentKillCount);
        CheckIsEnablePlusGO();
    }

    /// <summary>
    /// CountMAX表示であれば、[+]表示にする
    /// </summary>
    private void CheckIsEnablePlusGO()
    {
        if(m_PlusGO == null)
        {
            return;
        }
        // Because the stored count is clamped, this is true only when it equals 9999, which turns
        // 9999 into a "9999+" style display.
        m_PlusGO.SetActive(COUNT_MAX <= m_CurrentKillCount);
    }

    /// <summary>
    /// 討伐数、獲得オーブ数を更新
    /// </summary>
    /// <param name="currentKillCount"></param>
    /// <param name="currentOrbs"></param>
    /// <param name="targetTransform"></param>
    public void AddKillCountAndOrb (int currentKillCount, int currentOrbs, Transform targetTransform)
    {
        // The kill count is rewritten and popped on every call, even when it has not changed.
        m_CurrentKillCount = Mathf.Min(currentKillCount, COUNT_MAX);
        RefreshKillCount();

        // Orbs are only handled when the value differs, whether it rose or fell.
        if (m_CurrentOrbs != currentOrbs)
        {
            m_CurrentOrbs = currentOrbs;
            // With a target, the text update waits for the flight effect; m_CurrentOrbs already
            // holds the new value, so the later refresh shows whatever total is current when the
            // trail arrives.
            if (targetTransform != null)
            {
                CreateOrbUpEffect(targetTransform);
                return;
            }

            RefreshOrbCount();
        }
    }

    /// <summary>
    /// オーブが増加した時のエフェクトを作成
    /// </summary>
    /// <param name="targetTransform"></param>
    private void CreateOrbUpEffect(Transform targetTransform) 
    {
        // The target's world position is projected to the screen through the battle camera, or
        // through the external camera when one exists, and is then mapped back through the UI
        // camera so the trail starts over the target on screen.
        Vector3 startPos = GameManager.GetInstance().BattleCamera.WorldToScreenPoint(targetTransform.position);

        Camera externalCamera = DeckManager.I.ExternalCamera;
        if (null != externalCamera)
        {
            startPos = externalCamera.WorldToScreenPoint(targetTransform.position);
        }

        // グロウ球移動エフェクト作成
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_CountDown_Trail"));
        OneShotEffect ose = go.AddComponent<OneShotEffect>();
        // 1.6 seconds covers the 0.2 second delay plus the 1.0 second flight.
        ose.destroy_time = 1.6f; // 任意の秒数
        go.transform.parent = base.gameObject.transform;
        go.transform.position = GameManager.GetInstance().UICamera.ScreenToWorldPoint(startPos);

        Hashtable ht = new Hashtable();
        // The end point is local to this object and is the same point where FinishedBallEffect
        // places the water effect.
        ht.Add("position", new Vector3(18, 0.0f, -10));
        ht.Add("islocal", true);
        ht.Add("delay", ADD_SCALE_TIME);
        ht.Add("time", 1.0f);
        ht.Add("easetype", iTween.EaseType.easeInQuad);
        // iTween calls this private method by name on this object when the move ends.
        ht.Add("oncomplete", "FinishedBallEffect");
        ht.Add("oncompletetarget", gameObject);
        ht.Add("absoluteapply", true);
        ht.Add("absolutecomplete", true);
        
        iTween.MoveTo(go, ht);
    }

    /// <summary>
    /// オーブ増加エフェクト完了時に行う処理
    /// </summary>
    private void FinishedBallEffect(){
        
        // ゲージが増える時のエフェクト　水が流れる
        GameObject eff = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/ChargeWater"));
        eff.transform.parent = gameObject.transform;
        // The water effect is placed at the trail's end point and scaled up three times.
        eff.transform.localPosition = new Vector3(18, 0.0f, -10);
        eff.transform.localScale = new Vector3(3.0f,3.0f,1.0f);

        // The orb text and its pop come only now, after the trail has arrived.
        RefreshOrbCount();
    }

    /// <summary>
    /// オーブ減少
    /// </summary>
    /// <param name="currentOrbs"></param>
    public void DecreaseOrb(int currentOrbs)
    {
        // Any value is accepted and shown at once, with no flight effect.
        m_CurrentOrbs = currentOrbs;
        RefreshOrbCount();
    }

    /// <summary>
    /// 討伐数の更新
    /// </summary>
    private void RefreshKillCount ()
    {
        // The plus label is updated from the same clamped count as the text, so the two stay in
        // step.
        CheckIsEnablePlusGO();
        SetSpriteFontText(m_CurrentDisplayKillCount, m_CurrentKillCount);
        RunKillCountFontScaleAnimation();
    }

    /// <summary>
    /// オーブ数の更新
    /// </summary>
    private void RefreshOrbCount()
    {
        SetSpriteFontText(m_CurrentDisplayOrbs, m_CurrentOrbs);
        RunOrbCountFontScaleAnimation();
    }

    /// <summary>フォント切り替え</summary>
    private void SetSpriteFontText(exSpriteFont font, int count)
    {
        if(font == null)
        {
            return;
        }
        font.text = count.ToString();
    }
 
    /// <summary>討伐数フォント拡大再生</summary>
    private void RunKillCountFontScaleAnimation()
    {
        // The font grows to its default scale times 1.5, for example 0.85 to 1.275 for kill
        // counts, and the callback then shrinks it back.
        RunFontAnimation(m_CurrentDisplayKillCount.gameObject, DEFAULT_KILLCOUNT_SCALE, ADD_SCALE, "FinishedKillCountFontScaleAnimation");
    }

    /// <summary>討伐数フォント元に戻す再生</summary>
    private void FinishedKillCountFontScaleAnimation()
    {
        // No callback is passed here, so the chain stops after the shrink.
        RunFontAnimation(m_CurrentDisplayKillCount.gameObject, DEFAULT_KILLCOUNT_SCALE);
    }

    /// <summary>オーブ数フォント拡大再生</summary>
    private void RunOrbCountFontScaleAnimation()
    {
        RunFontAnimation(m_CurrentDisplayOrbs.gameObject, DEFAULT_ORBCOUNT_SCALE, ADD_SCALE, "FinishedOrbCountFontScaleAnimation");
    }
 
    /// <summary>オーブ数フォント元に戻す再生</summary>
    private void FinishedOrbCountFontScaleAnimation()
    {
        RunFontAnimation(m_CurrentDisplayOrbs.gameObject, DEFAULT_ORBCOUNT_SCALE);
    }
    
    /// <summary>フォント拡大再生汎用処理</summary>
    private void RunFontAnimation(GameObject targetObj, Vector3 defaultScale, float scaleFloat = 1, string callback = "")
    {
        if(targetObj != null)
        {
            // Stopping the running tweens lets quick repeated updates restart the pop. The target
            // is worked out from the default scale and not the current one, so repeated pops never
            // make the font grow larger and larger.
            iTween.Stop(targetObj);
            Hashtable ht = new Hashtable();
            // Only x and y are tweened, so z keeps its value of 1.
            ht.Add("x", defaultScale.x * scaleFloat);
            ht.Add("y", defaultScale.y * scaleFloat);
            ht.Add("islocal", true);
            // An empty callback adds no oncomplete, which is how the shrink phase ends the chain.
            if(!string.IsNullOrEmpty(callback))
            {
                ht.Add("oncomplete", callback);
                ht.Add("oncompletetarget", gameObject);
            }
            ht.Add("absoluteapply", true);
            ht.Add("absolutecomplete", true);
            // Both phases last 0.2 seconds, so a full pop takes 0.4 seconds.
            ht.Add("time", ADD_SCALE_TIME);
            iTween.ScaleTo(targetObj, ht);
        }
    }
}
