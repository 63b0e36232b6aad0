/*
 * Blinks a list of sprites one at a time with chained iTween value tweens on this GameObject.
 * PlayBlinkByIndex fades the current sprite from 0 to max, and OnCompSpriteBlinkHalf fades it
 * back. OnCompSpriteBlink then hides it and advances the shared index, wrapping to the start. Add
 * starts the cycle once two sprites are present, Setup starts it for a whole list, and Remove and
 * SetActive rebuild it through Restart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiExSpriteBlink : MonoBehaviour
{
	private int m_blinkSpriteIndex;
	private List<exSpriteBase> m_blinkSpriteList = new List<exSpriteBase>();
	private float m_blinkTime = 1f;
	private float m_alphaOffset = 1f;
	private bool m_isPlaying;

	public bool isPlaying => m_isPlaying;

	public void Add(exSpriteBase spriteBase, float blinkTime = 1f, float alphaOffset = 1f)
	{
		// Destroyed Unity objects compare equal to null, so this drops sprites destroyed since the
		// last call.
		m_blinkSpriteList.RemoveAll(x => x == null);
		if (m_blinkSpriteList.Contains(spriteBase))
		{
			return;
		}
		m_blinkSpriteList.Add(spriteBase);
		spriteBase.gameObject.SetActive(true);
		// Timing and peak alpha apply to the whole list, and the last Add wins.
		m_blinkTime = blinkTime;
		m_alphaOffset = alphaOffset;
		if (m_blinkSpriteList.Count >= 2)
		{
			foreach (var sprite in m_blinkSpriteList)
			{
				SetSpriteAlpha(sprite, 0f);
				sprite.enabled = false;
			}
			PlayBlinkByIndex(0, m_alphaOffset);
			m_isPlaying = true;
		}
	}

	public void Remove(exSpriteBase spriteBase)
	{
		m_blinkSpriteList.RemoveAll(x => x == null);
		if (!m_blinkSpriteList.Contains(spriteBase))
		{
			return;
		}
		m_blinkSpriteList.Remove(spriteBase);
		// All tweens live on this GameObject, so stopping them halts the running chain before it
		// is rebuilt.
		iTween.Stop(gameObject);
		m_isPlaying = false;
		Restart();
	}

	public void Clear()
	{
		m_blinkSpriteIndex = 0;
		m_blinkSpriteList.Clear();
		iTween.Stop(gameObject);
		m_isPlaying = false;
	}

	public void SetActive(bool isActive)
	{
		iTween.Stop(gameObject);
		m_blinkSpriteList.RemoveAll(x => x == null);
		foreach (var sprite in m_blinkSpriteList)
		{
			SetSpriteAlpha(sprite, 0f);
			sprite.gameObject.SetActive(true);
			sprite.enabled = isActive;
		}
		if (isActive)
		{
			Restart();
		}
	}

	private void Restart()
	{
		// A single sprite gets one fade to full alpha with no completion callback, so it stays lit
		// instead of looping.
		if (m_blinkSpriteList.Count == 1)
		{
			iTween.ValueTo(
				gameObject,
				iTween.Hash(
					"from", 0f,
					"to", 1f,
					"time", m_blinkTime,
					"easetype", iTween.EaseType.easeInOutExpo,
					"onupdate", nameof(OnUpdateSpriteBlink)));
			m_blinkSpriteIndex = 0;
		}
		if (m_blinkSpriteList.Count >= 2)
		{
			foreach (var sprite in m_blinkSpriteList)
			{
				SetSpriteAlpha(sprite, 0f);
				sprite.enabled = false;
			}
			PlayBlinkByIndex(0, m_alphaOffset);
			m_isPlaying = true;
		}
	}

	/// <summary>
	/// Keeps the caller's list itself, so the null purge here and later Add or Remove calls change
	/// that list too.
	/// </summary>
	public void Setup(List<exSpriteBase> _blinkSpriteList, float _blinkTime, float _alphaOffset = 1f)
	{
		if (_blinkSpriteList == null)
		{
			return;
		}
		m_blinkSpriteList = _blinkSpriteList;
		m_blinkSpriteList.RemoveAll(x => x == null);
		m_blinkTime = _blinkTime;
		m_alphaOffset = _alphaOffset;
		foreach (var sprite in m_blinkSpriteList)
		{
			SetSpriteAlpha(sprite, 0f);
			sprite.gameObject.SetActive(true);
			sprite.enabled = false;
		}
		// This cycle peaks at 1, not at the alpha offset, which is kept for Add and Restart.
		PlayBlinkByIndex(0, 1f);
		m_isPlaying = true;
	}

	private void PlayBlinkByIndex(int index, float max = 1f)
	{
		// An empty list or an out-of-range index ends the chain quietly.
		if (m_blinkSpriteList == null || index >= m_blinkSpriteList.Count)
		{
			return;
		}
		iTween.Stop(gameObject);
		m_blinkSpriteIndex = index;
		iTween.ValueTo(
			gameObject,
			iTween.Hash(
				"from", 0f,
				"to", max,
				"time", m_blinkTime,
				"easetype", iTween.EaseType.easeInOutExpo,
				"onupdate", nameof(OnUpdateSpriteBlink),
				"oncomplete", nameof(OnCompSpriteBlinkHalf),
				"oncompletetarget", gameObject,
				"oncompleteparams", max));
	}

	private void OnUpdateSpriteBlink(float alpha)
	{
		SetSpriteAlpha(m_blinkSpriteList[m_blinkSpriteIndex], alpha);
	}

	private void SetSpriteAlpha(exSpriteBase sprite, float alpha)
	{
		if (sprite == null)
		{
			return;
		}
		// Plain sprites get a white tint with the new alpha. Font sprites keep their colours and
		// change only alpha, outline included when used.
		if (sprite is exSprite)
		{
			sprite.enabled = true;
			((exSprite)sprite).color = new Color(1f, 1f, 1f, alpha);
		}
		else if (sprite is exSpriteFont)
		{
			sprite.enabled = true;
			var font = (exSpriteFont)sprite;
			var topColor = font.topColor;
			var botColor = font.botColor;
			topColor.a = alpha;
			botColor.a = alpha;
			font.topColor = topColor;
			font.botColor = botColor;
			if (font.useOutline)
			{
				var outlineColor = font.outlineColor;
				outlineColor.a = alpha;
				font.outlineColor = outlineColor;
			}
			font.Commit();
		}
	}

	private void OnCompSpriteBlinkHalf(float max)
	{
		iTween.ValueTo(
			gameObject,
			iTween.Hash(
				"from", max,
				"to", 0f,
				"time", m_blinkTime,
				"easetype", iTween.EaseType.easeInOutExpo,
				"onupdate", nameof(OnUpdateSpriteBlink),
				"oncomplete", nameof(OnCompSpriteBlink),
				"oncompletetarget", gameObject,
				"oncompleteparams", max));
	}

	private void OnCompSpriteBlink(float max)
	{
		// If the current sprite was destroyed, the chain stops here without advancing.
		if (m_blinkSpriteList[m_blinkSpriteIndex] == null)
		{
			return;
		}
		m_blinkSpriteList[m_blinkSpriteIndex].enabled = false;
		// With three sprites, index 2 wraps to 0.
		m_blinkSpriteIndex = (++m_blinkSpriteIndex) % m_blinkSpriteList.Count;
		PlayBlinkByIndex(m_blinkSpriteIndex, max);
	}
}
