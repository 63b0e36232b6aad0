/*
 * Makes a set of ex2D sprites blink endlessly, either by fading their alpha or by swapping their
 * shader and looping a colour tween. BlinkSprite gathers targets from its own object and,
 * optionally, from all descendants. It then adds a FADE or FLASH behaviour component and hands
 * that component the shared target list and half the interval. Initialize must run before
 * PlayBlink, because only Initialize creates the behaviour; PlayBlink starts it once per
 * Initialize. Each behaviour chains half-interval iTween tweens through completion callbacks, so
 * one cycle always starts the next.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 子要素も含めて選択した要素を点滅させる
/// </summary>
public class BlinkSprite : MonoBehaviour
{
	[SerializeField]
	private bool m_isWithChild;

	[SerializeField]
	private float m_intervalTime;

	[SerializeField]
	private TYPE m_type;

	/// <summary>
	/// Each tween lasts this long, so a full blink spans m_intervalTime; for example, 1.0 gives two
	/// 0.5 s halves.
	/// </summary>
	private float m_intervalTimeHalf;
	private bool m_isPlaying;

	private BlinkSpriteBase m_blinkSpriteBase;
	/// <summary>
	/// This list is passed by reference to the behaviour component, which reads it on every tween
	/// step.
	/// </summary>
	private List<exSpriteBase> m_blinkTargets = new List<exSpriteBase>();

	private enum TYPE
	{
		FADE,
		FLASH
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_isPlaying = false;
		m_blinkTargets.Clear();

		// 自身のスプライトを追加
		var sprite = GetComponent<exSpriteBase>();
		if (sprite != null)
		{
			m_blinkTargets.Add(sprite);
		}

		// 子要素のスプライトを検索してリストに追加
		if (m_isWithChild)
		{
			// The search starts at the children and recurses, so grandchildren and deeper sprites
			// are included too.
			SearchTargetInChilde(transform);
		}

		// 点滅間隔計算
		m_intervalTimeHalf = m_intervalTime / 2f;

		// 点滅処理するオブジェクトについていたアニメーションを削除
		iTween.Stop(gameObject);


		// 種別によって点滅処理振り分け
		switch (m_type)
		{
			case TYPE.FADE:
				m_blinkSpriteBase = gameObject.AddComponent<BlinkSpriteFade>();
				break;
			case TYPE.FLASH:
				m_blinkSpriteBase = gameObject.AddComponent<BlinkSpriteFlash>();
				break;
		}

		// If m_type matched neither case, no behaviour is added and PlayBlink then does nothing.
		if (m_blinkSpriteBase != null)
		{
			m_blinkSpriteBase.Initialize(m_blinkTargets, m_intervalTimeHalf);
		}
	}

	/// <summary>
	/// 子オブジェクトからスプライト情報を検索
	/// </summary>
	/// <param name="parent">基点</param>
	private void SearchTargetInChilde(Transform parent)
	{
		for (int i = 0, iLength = parent.childCount; i < iLength; ++i)
		{
			var tempSprite = parent.GetChild(i).GetComponent<exSpriteBase>();

			// The Contains check prevents a sprite from being added twice, so it is not tweened
			// twice per step.
			if (tempSprite != null && !m_blinkTargets.Contains(tempSprite))
			{
				m_blinkTargets.Add(tempSprite);
			}

			// The search recurses into every child whether or not that child had a sprite, so a
			// sprite on a deeper object is still found.
			SearchTargetInChilde(parent.GetChild(i));
		}
	}
	
	/// <summary>
	/// 点滅を再生する
	/// </summary>
	public void PlayBlink()
	{
		// This guard stays set until Initialize runs again, so repeated calls cannot start
		// parallel tween chains.
		if (m_isPlaying)
		{
			return;
		}

		m_isPlaying = true;

		// 再生中のオブジェクトいるか
		iTween.Stop(gameObject);

		if (m_blinkSpriteBase != null)
		{
			m_blinkSpriteBase.PlayBlink();
		}
	}
}


/// <summary>
/// 点滅処理の挙動基底クラス
/// </summary>
public abstract class BlinkSpriteBase : MonoBehaviour
{
	/// <summary>
	/// Initialize replaces this list with the caller's list, so later changes the caller makes are
	/// seen here.
	/// </summary>
	protected List<exSpriteBase> m_blinkTargets = new List<exSpriteBase>();
	protected float m_intervalTimeHalf;

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Initialize(List<exSpriteBase> blinkTargets, float intervalTimeHalf)
	{
		m_blinkTargets=blinkTargets;
		m_intervalTimeHalf = intervalTimeHalf;
	}

	/// <summary>
	/// 再生
	/// </summary>
	public abstract void PlayBlink();

	/// <summary>
	/// 破棄処理
	/// </summary>
	public abstract void Destory();
}

/// <summary>
/// フェード処理
/// </summary>
public class BlinkSpriteFade : BlinkSpriteBase
{
	public override void PlayBlink()
	{
		float max = 1f;

		// One cycle fades from 0 to 1, then from 1 back to 0, then calls PlayBlink again.
		PlayBlinkFade(max);
	}

	private void PlayBlinkFade(float max)
	{
		// No onupdatetarget is given, so the per-step alpha goes to this object's
		// OnUpdateSpriteBlink.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", max,
			"time", m_intervalTimeHalf,
			"easetype", iTween.EaseType.easeInOutExpo,
			"onupdate", "OnUpdateSpriteBlink",
			"oncomplete", "OnCompSpriteBlinkHalf",
			"oncompletetarget", gameObject,
			"oncompleteparams", max
			));
	}

	/// <summary>
	/// Receives max through oncompleteparams and runs the mirror tween from max back to 0.
	/// </summary>
	private void OnCompSpriteBlinkHalf(float max)
	{
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", max,
			"to", 0f,
			"time", m_intervalTimeHalf,
			"easetype", iTween.EaseType.easeInOutExpo,
			"onupdate", "OnUpdateSpriteBlink",
			"oncomplete", "OnCompSpriteBlink",
			"oncompletetarget", gameObject,
			"oncompleteparams", max
            ));
	}

	private void OnCompSpriteBlink(float max)
	{
		PlayBlink();
	}

	/// <summary>
	/// Applies the current tweened value to every target, so all sprites stay in step.
	/// </summary>
	private void OnUpdateSpriteBlink(float alpha)
	{
		for (int i = 0, iLength = m_blinkTargets.Count; i < iLength; ++i)
		{
			SetSpriteAlpha(m_blinkTargets[i], alpha);
		}
	}
	
	private void SetSpriteAlpha(exSpriteBase sprite, float alpha)
	{
		// Entries whose sprite has been destroyed compare equal to null and are skipped.
		if (sprite == null)
		{
			return;
		}

		exSprite spriteBase;
		exSpriteBorder spriteBorder;
		exSpriteFont spriteFont;
		Color tempTopColor,tempBotColor,tempOutlineColor;

		//Alpha値の操作
		if (sprite is exSprite)
		{
			spriteBase = (exSprite)sprite;
			// Keeps the existing RGB and replaces only alpha; sprite types other than these three
			// are left unchanged.
			spriteBase.color = new Color(spriteBase.color.r, spriteBase.color.g, spriteBase.color.b, alpha);
		}
		else if (sprite is exSpriteBorder)
		{
			spriteBorder = (exSpriteBorder)sprite;
			spriteBorder.color = new Color(spriteBorder.color.r, spriteBorder.color.g, spriteBorder.color.b, alpha);
		}
		else if (sprite is exSpriteFont)
		{
			// Fonts carry separate top and bottom colours, and alpha is set on both, plus the
			// outline colour when an outline is used.
			spriteFont = (exSpriteFont)sprite;
			tempTopColor = spriteFont.topColor;
			tempBotColor = spriteFont.botColor;
			tempTopColor.a = alpha;
			tempBotColor.a = alpha;
			spriteFont.topColor = tempTopColor;
			spriteFont.botColor = tempBotColor;
			
			if (spriteFont.useOutline)
			{
				tempOutlineColor = spriteFont.outlineColor;
				tempOutlineColor.a = alpha;
				spriteFont.outlineColor = tempOutlineColor;
			}
			spriteFont.Commit();
		}
	}

	/// <summary>
	/// The fade holds no extra state, so there is nothing to release here.
	/// </summary>
	public override void Destory()
	{

	}
}

/// <summary>
/// フラッシュ処理
/// </summary>
public class BlinkSpriteFlash : BlinkSpriteBase
{
	/// <summary>
	/// Records each target's shader the first time it is swapped; ContainsKey stops a later
	/// PlayBlink from overwriting it with the swapped-in shader.
	/// </summary>
	private Dictionary<Transform, Shader> m_backupShader = new Dictionary<Transform, Shader>();

	public override void PlayBlink()
	{
		// Each eligible target gets its own independent colour-tween loop.
		for (int i = 0, iLength = m_blinkTargets.Count; i < iLength; ++i)
		{
			Transform tempTransform = m_blinkTargets[i].transform;
			var tempMeshRenderer = tempTransform.GetComponent<MeshRenderer>();

			// A target is skipped with no tween if its renderer, first material or shader is
			// missing, or if the shader is excluded.
			if (tempMeshRenderer == null)
			{
				continue;
			}
			if (tempMeshRenderer.materials[0] == null)
			{
				continue;
			}
			if (tempMeshRenderer.materials[0].shader == null)
			{
				continue;
			}
			if (IsNoFlashShader(tempMeshRenderer.materials[0].shader.name))
			{
				continue;
			}

			if (!m_backupShader.ContainsKey(tempTransform))
			{
				m_backupShader.Add(tempTransform, tempMeshRenderer.materials[0].shader);
			}

			// The colour tweens below run on the material after this swap.
			tempMeshRenderer.materials[0].shader = Shader.Find("ex2D/Add");

			PlayBlinkFlashOut(m_blinkTargets[i]);
		}
	}

	private void PlayBlinkFlashOut(exSpriteBase sprite)
	{
		// The tween animates the sprite's object, but callbacks are sent to this object, where the
		// handlers are, with the sprite passed back as the parameter.
		iTween.ColorTo(sprite.gameObject, iTween.Hash(
			"name", "fade",
			"color", new Color(0f, 0f, 0f, 1f),
			"time", this.m_intervalTimeHalf,
			"easetype", iTween.EaseType.easeInOutExpo,
			"oncomplete", "OnCompleteBlinkFlashOut",
			"oncompletetarget", gameObject,
			"oncompleteparams", sprite));
	}

	private void OnCompleteBlinkFlashOut(exSpriteBase sprite)
	{
		// The second half tweens from black to mid grey, and its completion restarts the first
		// half.
		iTween.ColorTo(sprite.gameObject, iTween.Hash(
			"name", "fade",
			"color", new Color(0.5f, 0.5f, 0.5f, 1f),
			"time", this.m_intervalTimeHalf,
			"easetype", iTween.EaseType.easeInOutExpo,
			"oncomplete", "OnCompleteFlashIn",
			"oncompletetarget", gameObject,
			"oncompleteparams", sprite));
	}

	public void OnCompleteFlashIn(exSpriteBase sprite)
	{
		PlayBlinkFlashOut(sprite);
	}


	/// <summary>
	/// Exact, case-sensitive name matches; any of these three shaders exempts a target from
	/// flashing.
	/// </summary>
	protected bool IsNoFlashShader(string name)
	{
		bool isFind=false;

		if (name == "Mobile/Particles/Additive") isFind = true;
		if (name == "ex2D/No Flash/Alpha Blend") isFind = true;
		if (name == "Custom/SweepLine") isFind = true;

		return isFind;
	}

	/// <summary>
	/// Clears only the recorded shaders; it does not stop tweens or restore materials.
	/// </summary>
	public override void Destory()
	{
		m_backupShader.Clear();
	}
}
