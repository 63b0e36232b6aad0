/*
 * Controls one answer slot of a raid word puzzle: its displayed text, its blank or filled
 * background, a highlight that marks the local player's own slot, and the correct or incorrect
 * effects. Initialize sets the current and correct strings, chooses the background from the blank
 * flag, and for the own slot starts a looping frame fade and a zoom-in of the player icon. A click
 * on a slot that started blank clears its text, marks it blank and reports it through the stored
 * handler. FillBlank, PlayCorrect/PlayIncorrect, ResetColor and ChangeBgFix then move the slot
 * through the later phases. IsCorrectAnswer compares the last character placed by Initialize or
 * SetText with the correct one.
 */
using UnityEngine;

public class RaidTargetChara : CustomBehaviour {
	[SerializeField]private exSpriteFont m_spriteText;
	[SerializeField]private SysFontText m_Text;
	[SerializeField]private exSprite m_bgOff;
	[SerializeField]private BoxCollider m_bgOffCollider;
	[SerializeField]private exSprite m_bgOn;
	[SerializeField]private exSprite m_bgOffFix;
	[SerializeField]private exSpriteAnimation		m_spriteSweep;
	[SerializeField]private GameObject m_particle;

	[SerializeField]private exSprite				m_spritePlayerIcon = null;	//自分がどこを担当しているかのアイコン
	[SerializeField]private exSprite				m_spriteMyFrame = null;		//アイコンを自分が使っている時の枠(暗背景でかつ間のカードの表示をクリアにする窓的な意味も)
	[SerializeField]private exSprite				m_spriteMyIcon = null;		//自分のアイコン

	System.Action<RaidTargetChara> m_onClickTargetChara;
	private int m_myIndex = 0;
	/// <summary>
	/// Changes as the slot is emptied and filled, while m_isBlankAtFirst keeps the value from
	/// Initialize so only originally blank slots respond to clicks.
	/// </summary>
	private bool m_isBlank = false;
    private bool m_isBlankAtFirst = false;

	/// <summary>
	/// Compared by IsCorrectAnswer; SetTextStr changes the display without updating m_selectChara.
	/// </summary>
	private string m_correctChara = null;
	private string m_selectChara = null;
	private int m_selectCharaId = -1;

	private bool m_tapEnable = true;

    /// <summary>
    /// 各パラメーターを初期化する関数
    /// </summary>
    /// <param name="targetCh">ドラッグできる文字</param>
    /// <param name="correctCh">正解の文字</param>
    /// <param name="isBlank">枠が隠れているかどうか</param>
    /// <param name="targetIndex">枠の場所の番号</param>
    /// <param name="onClickTargetChara">クリック時のイベント処理</param>
	public void Initialize(string targetCh, string correctCh, bool isBlank, int targetIndex, System.Action<RaidTargetChara> onClickTargetChara, bool isOwn = false)
    {
        m_isBlank = isBlank;
        m_isBlankAtFirst = isBlank;
		m_myIndex = targetIndex;
		m_tapEnable = true;

		m_selectChara = targetCh;	//ターゲットキャラから既存のキャラに変更
		m_correctChara = correctCh;
		m_selectCharaId = -1;

		SetTextStr(targetCh);

		m_spriteSweep.gameObject.SetActive(false);
		m_particle.SetActive(false);

		// A blank slot shows the glowing "on" background, while a fixed slot shows the permanent
		// one.
		if (isBlank) {
			m_bgOffFix.gameObject.SetActive(false);
			m_bgOn.gameObject.SetActive(true);
			m_bgOff.gameObject.SetActive(false);
		}
		else {
			m_bgOffFix.gameObject.SetActive(true);
			m_bgOff.gameObject.SetActive(false);
			m_bgOn.gameObject.SetActive(false);
		}

		// A null handler keeps any handler set by an earlier Initialize.
		if (onClickTargetChara != null) {
			m_onClickTargetChara = onClickTargetChara;
		}

		//自分のプレイヤーに担当している記号のアイコンを更新
		if( m_spritePlayerIcon != null ){
			//アイコン切り替え(アトラスにあらかじめ登録してある前提)
			string spriteName = string.Format( "gd_icon_{0}", targetIndex+1 );
			Utils.ReplaceSpriteByName( m_spritePlayerIcon, spriteName );

			// The own slot hides the generic numbered icon and shows the personal icon below
			// instead.
			m_spritePlayerIcon.gameObject.SetActive( isOwn ? false : true );
		}//if

		//自分の担当の場所だったら
		if( isOwn ){
			//マイフレームをフェードインアウトで強調
			RequestAlphaPingPongMyFrame();

			//マイアイコンを表示して
			m_spriteMyIcon.gameObject.SetActive(true);

			//一瞬大きく表示して元の大きさに戻す
			ScalingMyIcon();
		}//if
	}//func

	//一瞬大きく表示して元の大きさに戻す
	private void ScalingMyIcon(){
		// Starts at 3x and tweens back to 1x over 0.4 seconds.
		m_spriteMyIcon.transform.localScale = Vector3.one * 3.0f;
		iTween.ScaleTo( m_spriteMyIcon.gameObject, iTween.Hash( "scale", Vector3.one
		                                                      , "time", 0.4f
		                                                      , "easetype", iTween.EaseType.linear ) );
	}//func

	//テクスチャにつけているスクリプトを扱い、点滅エフェクトにする
	private void BlinkMyIcon(){
		_ImageTrans05 blinkTrans = m_spriteMyIcon.gameObject.GetComponent<_ImageTrans05>();
		if( blinkTrans != null ){
			blinkTrans.enabled = true;
			blinkTrans.play();
		}//if
	}//func

	//自分が担当しているマイフレームをフェードインアウトで強調
	private void RequestAlphaPingPongMyFrame(){
		m_spriteMyFrame.gameObject.SetActive(true);
		// Ping-pong looping keeps the frame pulsing between opaque and transparent every 0.6
		// seconds until the tween is stopped; the onupdate name must match
		// UpdateAlphaPingPongMyFrame.
		iTween.ValueTo( gameObject, iTween.Hash( "from", 1.0f
		                                       , "to",   0.0f
		                                       , "time", 0.6f
		                                       , "onupdate",  "UpdateAlphaPingPongMyFrame"
		                                       , "looptype", iTween.LoopType.pingPong ));
	}//func

	private void UpdateAlphaPingPongMyFrame( float param ){
		Color col = m_spriteMyFrame.color;
		col.a = param;
		m_spriteMyFrame.color = col;
		// Commit is needed so the new colour reaches the sprite's mesh.
		m_spriteMyFrame.Commit();
	}//func

	public void ActivateWordObjectOnly(){
		if( m_spritePlayerIcon != null ){
			m_spritePlayerIcon.gameObject.SetActive(false);
		}//if

		if( m_spriteMyIcon != null ){
			m_spriteMyIcon.gameObject.SetActive(false);
		}//if

		if( m_spriteMyFrame != null ){
			m_spriteMyFrame.gameObject.SetActive(false);
		}//if
	}//func

	//不正解時に枠を暗くする
	public void SetupIncorrectEffect(){
		Color incorrectEffectColor = new Color( 0.5f, 0.5f, 0.5f, 1.0f );

		if( m_bgOff != null ){
			m_bgOff.color = incorrectEffectColor;
		}//if

		if( m_bgOn != null ){
			m_bgOn.color = incorrectEffectColor;
		}//if

		//自分のフレーム非表示
		if( m_spriteMyFrame != null ){
			m_spriteMyFrame.gameObject.SetActive( false );
		}//if
	}//func

	public void RequestSetupChara(char selectChara){
		SetText(selectChara);
	}//func

	public void OnClickTargetChara() {
		if (m_onClickTargetChara == null){
			return;
		}
			

        // Only slots that started blank can be cleared, and only while DisableButton has not been
        // called.
        if( m_isBlankAtFirst && m_tapEnable )
        {
		    if(m_onClickTargetChara != null && !m_isBlank)
    		{
    			// m_isBlank is set before the handler runs, so the handler already sees the slot
    			// as empty. An already-empty slot is not reported again, but still replays the
    			// clear visuals.
    			m_isBlank = true;
    			m_onClickTargetChara( this );	//自分の入っている情報をコールバックする
    		}
    		m_isBlank = true;

            PlayTextDisappearAnimation();

    		// ターゲットが空くので輝き始める
    		m_bgOn.gameObject.SetActive(true);
    		m_bgOff.gameObject.SetActive(false);
            // Turns off the particles that FillBlank switched on.
            m_particle.SetActive( false );
        }
	}

    const float RESET_ANIME_TIME = 0.05f;

	private void PlayTextDisappearAnimation()
	{
        // リトライ後の吹き飛び時間
		iTween.ScaleTo( m_Text.gameObject, iTween.Hash( "x", 60.0f, "y", 72.0f, "z", 1.0f, "time", RESET_ANIME_TIME, "easetype", iTween.EaseType.easeOutSine ) );
		// The second tween waits for the first, so the text swells to 60x72 for 0.05 seconds and
		// then shrinks to zero over the next 0.05 seconds.
		iTween.ScaleTo( m_Text.gameObject, iTween.Hash( "x", 0.0f, "y", 0.0f, "z", 1.0f, "time", RESET_ANIME_TIME, "delay", RESET_ANIME_TIME, "easetype", iTween.EaseType.easeInSine ) );
	}

	public void TurnOffButton()
	{
		m_bgOff.gameObject.SetActive(true);
	}

    public void SetText(char ch) 
    {
		string str = ch.ToString();

        m_Text.Text = str;
		// Keeps m_selectChara in step with the display so IsCorrectAnswer judges the newly placed
		// character.
		m_selectChara = str;
    }

	public void SetTextStr( string _text )
	{
		//サイズの変更の影響を受けないように強制停止
		iTween.Stop( m_Text.gameObject );

		m_Text.Text = _text;
		m_Text.transform.localScale = new Vector3( 50.0f, 60.0f, 1.0f );
	}

    /// <summary>
    /// テキストを取得する
    /// </summary>
    /// <returns></returns>
    public string GetText() { return m_Text.Text; }

    public void PlayCorrect()
    {
        m_spriteSweep.gameObject.SetActive(true);
		m_spriteSweep.renderer.enabled = true;

		m_spriteSweep.PlayDefault();
        m_particle.SetActive(false);
        // Turning the particles off and then on restarts them from the beginning even if they were
        // already active.
        m_particle.SetActive(true);
    }

	public void PlayCorrectAnimation()
	{
        PlayCorrect();

        m_bgOffFix.gameObject.SetActive(true);
        m_bgOff.gameObject.SetActive(false);
        m_bgOn.gameObject.SetActive(false);
	}

    public void PlayIncorrect()
    {
        // 位置はそのまま，暗めにする
        m_bgOffFix.color = new Color(0.5f, 0.5f, 0.5f);
		m_bgOffFix.Commit();
        m_bgOff.color = new Color(0.5f, 0.5f, 0.5f);
		m_bgOff.Commit();
		m_bgOn.color = new Color(0.5f, 0.5f, 0.5f);
		// Each sprite needs Commit after a colour change; ResetColor reverses this with white.
		m_bgOn.Commit();
    }

    /// <summary>
    /// 敵の攻撃後、全ての枠の色を元に戻す
    /// </summary>
    public void ResetColor()
    {
		m_bgOffFix.color = new Color(1.0f, 1.0f, 1.0f);
		m_bgOffFix.Commit();
		m_bgOff.color = new Color(1.0f, 1.0f, 1.0f);
		m_bgOff.Commit();
		m_bgOn.color = new Color(1.0f, 1.0f, 1.0f);
		m_bgOn.Commit();
    }

    /// <summary>
    /// Marks the slot filled again and stops its pulsing highlight before showing the particles.
    /// </summary>
    public void FillBlank()
    {
        // もう空白じゃない
        m_isBlank = false;

        // 必要なくなったエフェクトをオフ
        DeactivateTargetEffect();

        m_particle.SetActive( true );
    }

	public void DisableButton()
	{
		// Blocks OnClickTargetChara and, when a collider is assigned, also stops it from receiving
		// clicks.
		m_tapEnable = false;

		if (m_bgOffCollider != null) {
			m_bgOffCollider.enabled = false;
		}
	}

	public void ActivateTargetEffect()
	{
		// 一つずつ輝き始める
		iTween.ScaleTo( this.gameObject, iTween.Hash( "x", 1.0f, "y", 1.0f, "time", 0.5f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong ) );
		
		transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, -2.0f);
	}

	public void DeactivateTargetEffect()
	{
		// Restores the resting 0.9 scale and z -1, then stops every iTween on this object,
		// including the pulse.
		this.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, -1.0f);
		iTween.Stop(this.gameObject);
	}

    /// <summary>
    /// 敵の攻撃終了後BGを元に戻す
    /// </summary>
    public void ChangeBgFix()
    {
		m_bgOffFix.gameObject.SetActive(true);
        m_bgOff.gameObject.SetActive(false);
        m_bgOn.gameObject.SetActive(false);
    }

	public int GetMyIndex()
	{
		return m_myIndex;
	}

	public bool GetBlank()
	{
		return m_isBlank;
	}

    /// <summary>
    /// 初期状態が枠が隠れているかどうか
    /// </summary>
    public bool IsBlankAtFirst()
    {
        return m_isBlankAtFirst;
    }

    public bool IsCorrectAnswer {
        get {
            // Plain string equality, so two null strings also count as correct.
            return (m_correctChara == m_selectChara);
        }
    }

    public int GetSelectCharaId()
    {
        return m_selectCharaId;
    }

    public void SetSelectCharaId(int id)
    {
        m_selectCharaId = id;
    }
}
