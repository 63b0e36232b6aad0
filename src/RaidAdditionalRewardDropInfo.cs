/*
 * Shows a one-line notice that a raid bonus card was obtained, then animates it in and out. Setup
 * fills the text and keeps a completion callback. StartTweenAnim snaps the panel to x = -400 and,
 * after the given delay, slides it to local x 0 over 0.2 seconds. When the slide ends, the panel
 * waits 1.2 seconds, rises to local y 100 while fading out over 0.2 seconds, and then invokes the
 * stored callback once. A single tweened value drives the fade of the text, the icon and the
 * background together.
 */
using UnityEngine;
using System.Collections;

public class RaidAdditionalRewardDropInfo : MonoBehaviour {

    [SerializeField]
    private MeshRenderer m_BGRenderer = null;

    [SerializeField]
    private SysFontText m_contentText = null;

    [SerializeField]
    private exSprite m_treasureIcon = null;

    System.Action m_onCompleteTween = null;

    /// <summary>
    /// Off-screen local x the panel jumps to before every slide-in, so a repeated StartTweenAnim
    /// always restarts from the same place.
    /// </summary>
    static readonly float DEFAULT_START_POS_X = -400;

    public void Setup(CardData rewardCardData, int getNum, System.Action onComplete)
    {
        string cardName = Utils.GetCardNameWithRarityFormat( rewardCardData.rarity, rewardCardData.name );
        string text = string.Format( GameString.GetString("RAID_ADDITIONAL_REWARD_ITEM_GET_TEXT"), cardName );

        if ( m_contentText != null ) 
		{
			m_contentText.Text = text;
            m_contentText.UpdateText();
		}

        // Held until the upward tween finishes; passing null simply means nothing is notified.
        m_onCompleteTween = onComplete;
    }

    public void StartTweenAnim(float delay)
    {
        //一旦アニメ開始位置に移動
        Vector3 startPos = this.transform.localPosition;
        startPos.x = DEFAULT_START_POS_X;
        transform.localPosition = startPos;

        // The delay runs in a coroutine, so several panels can be started together with staggered
        // delays.
        StartCoroutine(_StartTweenAnim(delay));
    }

    IEnumerator _StartTweenAnim(float delay) {
        yield return new WaitForSeconds(delay);

        // The oncomplete value is a method name looked up on this GameObject, so renaming
        // OnCompleteStartTweenAnim breaks the chain silently.
        iTween.MoveTo( this.gameObject, iTween.Hash(
            "x", 0.0f,
            "isLocal", true,
            "time", 0.2f,
		    "easetype", iTween.EaseType.linear,
		    "absoluteapply", true,                   // 位置を絶対指定する場合
            "absolutecomplete", true,
		    "oncomplete", "OnCompleteStartTweenAnim" ) );
    }

    void OnCompleteStartTweenAnim()
    {
        //自分が動き終わったら(x移動)、自分が1.2秒後に上に動く
        StartCoroutine(_StartTweenAnim_Y());
    }

    IEnumerator _StartTweenAnim_Y() {
        yield return new WaitForSeconds(1.2f);

        StartTweenAnim_Y();
    }

    void StartTweenAnim_Y()
    {
        //上に動いて、アルファを0.2秒かけて0にする
        iTween.MoveTo( this.gameObject, iTween.Hash(
            "y", 100.0f,
            "isLocal", true,
            "time", 0.2f,
		    "easetype", iTween.EaseType.linear,
		    "absoluteapply", true,                   // 位置を絶対指定する場合
            "absolutecomplete", true,
		    "oncomplete", "OnCompleteStartTweenAnim_Y" ) );

        //UpdateFadeはMaterialに対して行う
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 1.0f,
            "to", 0.0f,
            "time", 0.2f,
            "easetype", iTween.EaseType.linear,
            "absoluteapply", true,                   // 位置を絶対指定する場合
            "onupdate", "UpdateFade"));
    }

    void OnCompleteStartTweenAnim_Y()
    {
        if(m_onCompleteTween != null)
        {
            m_onCompleteTween();
            // Cleared after the call so the callback runs at most once per Setup.
            m_onCompleteTween = null;
        }
    }

    /// <summary>
    /// アルファ値を変更する
    /// </summary>
    /// <param name="value"></param>
    void UpdateFade( float value )
    {
        if( m_contentText != null )
        {
            Color currentColor = m_contentText.FontColor;
            currentColor.a = value;
            m_contentText.FontColor = currentColor;
        }

        if( m_treasureIcon != null )
        {
            Color currentColor = m_treasureIcon.color;
            currentColor.a = value;
            m_treasureIcon.color = currentColor;
        }

        if (m_BGRenderer != null && m_BGRenderer.material.HasProperty("_BaseAlpha"))
        {
            // The background tops out at 0.6 alpha, so a tween value of 0.5 gives 0.3; the
            // material is left alone if its shader lacks _BaseAlpha.
            float alpha = 0.6f * value;
            m_BGRenderer.material.SetFloat("_BaseAlpha", alpha);
        }
    }

}
