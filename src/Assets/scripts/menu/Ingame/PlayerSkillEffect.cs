/*
 * Shows a skill label that follows a target transform at an offset every frame and destroys its
 * own GameObject once the "EnemySkillLong" clip is no longer playing. SetTarget shows the plain
 * background and hides the border one, while SetTextWithAdjustBgWidth does the reverse and sizes
 * the border to the text. Whichever of the two is called last decides which background stays
 * visible.
 */
using UnityEngine;

#pragma warning disable 219 // 使用していないがproperで必要な変数を抑制

/// <summary>
/// 手放しやデバフ等のプレイヤースキルエフェクト
/// </summary>
public class PlayerSkillEffect : MonoBehaviour
{
	/// <summary>テキスト</summary>
	[SerializeField] private SysFontText	sysFontText;
	/// <summary>テキスト2つ目（ダメージ＋虚弱の時のみ）</summary>
	[SerializeField] private SysFontText	m_secondText;
	/// <summary>背景(exSprite)</summary>
	[SerializeField] private exSprite		m_spriteBG;
	/// <summary>背景(exSpriteBorder)</summary>
	[SerializeField] private exSpriteBorder	m_borderBG;

	/// <summary>表示する対象のTransform</summary>
	private Transform targetTransform;

	/// <summary>オフセット位置</summary>
	private Vector3 m_displayOffset;

	/// <summary>アニメーション</summary>
	private Animation m_animation;

	/// <summary>オフセット位置の設定</summary>
	/// <param name="x">X座標</param>
	/// <param name="y">Y座標</param>
	/// <param name="z">Z座標</param>
	public void SetDisplayOffset( float x, float y, float z )
	{
		m_displayOffset.Set(x, y, z);
	}

	/// <summary>オフセット位置の設定</summary>
	/// <param name="offset">オフセット位置</param>
	public void SetDisplayOffset( Vector3 offset )
	{
		m_displayOffset = offset;
	}

	/// <summary>テキストを設定</summary>
	/// <param name="text">テキスト</param>
	public void SetText( string text )
	{
		sysFontText.Text = text;

		// #005 【モンスター】モンスタースキルに重複表示エフェクトを追加する。(1/2)
		if( m_secondText != null ){ m_secondText.gameObject.SetActive(false); }
	}

	/// <summary>テキストを設定（背景の幅をテキスト幅に調整する）</summary>
	/// <param name="text">テキスト</param>
	public void SetTextWithAdjustBgWidth( string text )
    {
        // The text is set first so that TextWidthPixels below measures the new string. This call
        // also hides the second text.
        SetText(text);
        
        // #005 【モンスター】モンスタースキルに重複表示エフェクトを追加する。(1/2)
        // 通常の背景スプライトは非表示
        if( m_spriteBG != null ) { m_spriteBG.gameObject.SetActive(false); }
        exSpriteBorder border = m_borderBG;

        if (border != null)
        {
            // テキスト文字列サイズから背景サイズを求める。
            float width;
            RectOffset rectOffset = border.guiBorder.border;
            // Converts the pixel width into the border's unscaled units. For example, 120 px at
            // scale.x 2 gives 60, and left and right borders of 8 each then make the width 76.
            width = sysFontText.TextWidthPixels * (1/border.scale.x);
            // テキストサイズ＋背景の左右の白い縁もいれる
            width += rectOffset.left;
            width += rectOffset.right;
            border.width = width;
            border.gameObject.SetActive(true);
        }
    }

	/// <summary>表示する対象の設定</summary>
	/// <param name="target">表示する対象のTransform</param>
	public void SetTarget( Transform target )
	{
		// Update re-reads this position every frame, so the label tracks a moving target.
		targetTransform = target;
		// #005 【モンスター】モンスタースキルに重複表示エフェクトを追加する。(1/2)
		if( m_spriteBG != null ){ m_spriteBG.gameObject.SetActive(true); }
		// Calling this after SetTextWithAdjustBgWidth brings back the plain background and hides
		// the sized border.
		if( m_borderBG != null ){ m_borderBG.gameObject.SetActive(false); }
	}

	/// <summary>初期化処理</summary>
	private void Start()
	{
		Vector3 textLocalPosition = sysFontText.transform.localPosition;
		sysFontText.transform.localPosition = textLocalPosition;
		// Without an Animation component this stays null, and Update then never destroys the
		// object.
		m_animation = GetComponent<Animation>();
	}

	/// <summary>フレーム毎の処理</summary>
	private void Update()
	{
		// 表示する対象のTransformが設定されていたら
		if( targetTransform != null )
		{
			// 位置設定処理
			transform.position = targetTransform.position + m_displayOffset;
		}

		// アニメーションが再生していないとき
		if( m_animation != null )
		{
			// The check starts on the first Update after Start, so if the clip is not playing by
			// then, the object is destroyed at once.
			if( ! m_animation.IsPlaying( "EnemySkillLong" ) )
			{
				// 自身のオブジェクトを破棄する
				Destroy( gameObject );
			}
		}
	}
}
