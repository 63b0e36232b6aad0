/*
 * Plays the prize box reveal. It builds the door, background and light effects from asset names in
 * the prize box data, shows each drawn card in turn, and moves to the result scene on a press. A
 * state field drives the sequence: WAIT_INIT until Initialize sets TOUCH_WAIT; Update waits for
 * the master fade to end, then moves to EXEC and calls Open; an iTween timer started by Open moves
 * to SKIP_OK after skip_delay_time; only in SKIP_OK does a button press change the scene. The UI
 * camera is turned off in Setup and back on in OnDestroy, which also destroys the event camera and
 * UI created in Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrizeBoxEvent : MonoBehaviour
{
	public enum STATE
	{
		WAIT_INIT,
		TOUCH_WAIT,
		EXEC,
		SKIP_OK,
		CLOSE
	}

	[SerializeField]
	private GameObject obj_chara_card;
	[SerializeField]
	private GameObject obj_chara_card_Legend;
	[SerializeField]
	private GameObject obj_chara_shadow;
	[SerializeField]
	private Transform door_locator;
	[SerializeField]
	private Transform background_locator;
	[SerializeField]
	private Transform light_locator;
	[SerializeField]
	private GameObject obj_evolution_mark;
	[SerializeField]
	private GameObject obj_exp_mark;
	[SerializeField]
	private exSpriteAnimation sweepAnim;
	private GameObject obj_camera;
	private GameObject obj_UI;
	private GachaEventUI gachaEventUi;
	private List<GachaUserCardData> resultDataList;
	private Texture2D[] resultTextureArray;
	private GameObject m_lightObject;
	private GameObject m_normalLightObject;
	/// <summary>
	/// Starts as WAIT_INIT, the enum's default, so Update and button presses do nothing before
	/// Initialize runs.
	/// </summary>
	private PrizeBoxEvent.STATE state;

	/// <summary>
	/// Seconds after Open before a press is accepted as a skip to the result scene.
	/// </summary>
	public float skip_delay_time = 1f;

	public float loopTiming = 4f;

	private void ResizeDoor()
	{
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.KitKat)
		{
			// Multiplies the current scale, so each call grows the door another 20 percent.
			// Initialize calls it once.
			this.door_locator.localScale *= 1.2f;
		}
	}

	public void Initialize(List<GachaUserCardData> resultDataList, Texture2D[] resultTextureArray)
	{
		// resultDataList needs at least one entry, since Setup and ChangeCard read index 0.
		// resultTextureArray is read at index j * 2 + 1 for result j.
		this.resultDataList = resultDataList;
		this.resultTextureArray = resultTextureArray;
		this.Setup();
		this.obj_camera = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
		this.obj_UI = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEventUI"));
		Transform uiTransform = this.obj_UI.transform;
		// The UI sits beside this object, under the same parent, at its local origin.
		uiTransform.parent = base.transform.parent;
		uiTransform.localPosition = Vector3.zero;
		EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Gacha, 0f, null, 0, false);
		this.ResizeDoor();
		this.state = PrizeBoxEvent.STATE.TOUCH_WAIT;
	}

	private void CreateDoor()
	{
		string text = EL_Singleton<PrizeBoxManager>.GetInstance().prizeBoxData.efDoorAssetName;
		GameObject gameObject = null;
		// The asset name from the prize box data is tried first, with the uip_ prefix. If the name
		// is empty or the lookup gives nothing, the bundled door prefab is used instead, and every
		// renderer in it gets the gachatobira_mate texture.
		if (!string.IsNullOrEmpty(text))
		{
			text = "uip_" + text;
			ResourceHolder gachaAsset = EL_Singleton<PrizeBoxManager>.GetInstance().GetGachaAsset(text);
			if (gachaAsset != null)
			{
				// The as cast yields null when the resource is not a GameObject, which also sends
				// the code to the fallback below.
				gameObject = UnityEngine.Object.Instantiate(gachaAsset.Resource) as GameObject;
			}
		}
		if (gameObject == null)
		{
			gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/PrizeBox/PrizeBoxParts/PrizeBoxDoor"));
			Texture2D texture2D = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_mate");
			Renderer[] componentsInChildren = gameObject.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Renderer renderer = componentsInChildren[i];
				renderer.renderer.material.mainTexture = texture2D;
			}
		}
		Transform transform = gameObject.transform;
		transform.SetParent(this.door_locator);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}

	private void CreateBackGround()
	{
		string text = EL_Singleton<PrizeBoxManager>.GetInstance().prizeBoxData.efBgAssetName;
		GameObject gameObject = null;
		if (!string.IsNullOrEmpty(text))
		{
			text = "uip_" + text;
			ResourceHolder gachaAsset = EL_Singleton<PrizeBoxManager>.GetInstance().GetGachaAsset(text);
			if (gachaAsset != null)
			{
				gameObject = UnityEngine.Object.Instantiate(gachaAsset.Resource) as GameObject;
			}
		}
		if (gameObject == null)
		{
			gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/PrizeBox/PrizeBoxParts/PrizeBoxBg"));
		}
		Transform transform = gameObject.transform;
		transform.SetParent(this.background_locator);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}

	private void CreateRareLight()
	{
		string text = EL_Singleton<PrizeBoxManager>.GetInstance().prizeBoxData.efLightAssetName;
		if (!string.IsNullOrEmpty(text))
		{
			text = "uip_" + text;
			ResourceHolder gachaAsset = EL_Singleton<PrizeBoxManager>.GetInstance().GetGachaAsset(text);
			if (gachaAsset != null)
			{
				this.m_lightObject = UnityEngine.Object.Instantiate(gachaAsset.Resource) as GameObject;
			}
		}
		if (this.m_lightObject == null)
		{
			this.m_lightObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/PrizeBox/PrizeBoxParts/PrizeBoxLight"));
		}
		Transform transform = this.m_lightObject.transform;
		transform.SetParent(this.light_locator);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}

	private void CreateNormalLight()
	{
		string text = EL_Singleton<PrizeBoxManager>.GetInstance().prizeBoxData.efNormalLightAssetName;
		if (!string.IsNullOrEmpty(text))
		{
			text = "uip_" + text;
			ResourceHolder gachaAsset = EL_Singleton<PrizeBoxManager>.GetInstance().GetGachaAsset(text);
			if (gachaAsset != null)
			{
				this.m_normalLightObject = UnityEngine.Object.Instantiate(gachaAsset.Resource) as GameObject;
			}
		}
		// Unlike the door, background and rare light, the normal light has no bundled fallback.
		// With no asset it stays null and nothing is parented.
		if (this.m_normalLightObject == null)
		{
			return;
		}
		Transform transform = this.m_normalLightObject.transform;
		transform.SetParent(this.light_locator);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;
	}

	private void Setup()
	{
		this.CreateDoor();
		this.CreateBackGround();
		this.CreateRareLight();
		this.CreateNormalLight();
		// The first result decides the opening card. The rare and normal light objects get
		// opposite flags from the same IsRareCard check.
		int cardId = this.resultDataList[0].cardData.cardId;
		Utils.DeactivateChildren(this.m_lightObject, EL_Singleton<PrizeBoxManager>.GetInstance().IsRareCard(cardId));
		Utils.DeactivateChildren(this.m_normalLightObject, !EL_Singleton<PrizeBoxManager>.GetInstance().IsRareCard(cardId));
		Texture2D texture2D = this.resultTextureArray[1];
		Texture2D texture2D2 = this.resultTextureArray[1];
		if (texture2D)
		{
			this.obj_chara_card.renderer.material.mainTexture = texture2D;
			this.obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			this.obj_chara_shadow.renderer.material.mainTexture = texture2D2;
			this.obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			// Rarity 11 and above also puts the card texture on the legend card object, when that
			// object is assigned.
			if (this.obj_chara_card_Legend != null && this.resultDataList[0].cardData.rarity >= 11)
			{
				this.obj_chara_card_Legend.renderer.material.mainTexture = texture2D;
				this.obj_chara_card_Legend.SetActive(true);
			}
		}
		this.obj_evolution_mark.SetActive(this.resultDataList[0].cardData.isEvolutionCard());
		this.obj_exp_mark.SetActive(this.resultDataList[0].cardData.isExpCard());
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;
		Utils.AnimationPlayAll(base.gameObject, false, null);
	}

	private void Open()
	{
		Utils.AnimationPlayAll(base.gameObject, true, null);
		// Counts from 0 to 1 over skip_delay_time, used only as a timer. On completion it calls
		// OnSkipDelayComplete, which allows skipping.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0,
			"to",
			1,
			"time",
			this.skip_delay_time,
			"onupdate",
			"dummy",
			"oncomplete",
			"OnSkipDelayComplete"
		}));
		this.gachaEventUi = this.obj_UI.GetComponent<GachaEventUI>();
		this.gachaEventUi.CloseTouch();
		base.StopCoroutine(this.ChangeCard());
		base.StartCoroutine(this.ChangeCard());
	}

	private IEnumerator ChangeCard()
	{
		this.sweepAnim.gameObject.SetActive(false);
		// After 3.1 s the first card is revealed. Before that, particle systems under this object
		// are switched off, except those on objects named tree.
		yield return new WaitForSeconds(3.1f);
		ParticleSystem[] particleArray = base.gameObject.GetComponentsInChildren<ParticleSystem>();
		if (particleArray != null && particleArray.Length > 0)
		{
			int particleCount = particleArray.Length;
			for (int i = 0; i < particleCount; i++)
			{
				ParticleSystem particle = particleArray[i];
				if (!(particle.gameObject.name == "tree"))
				{
					particle.gameObject.SetActive(false);
				}
			}
		}
		GachaUserCardData resultData = this.resultDataList[0];
		// Both delays are zeroed so the name window and rarity for the first card open at once.
		this.gachaEventUi.window_delay_time = 0f;
		this.gachaEventUi.rarity_delay_time = 0f;
		this.gachaEventUi.OpenWindow(resultData.cardData.name);
		this.gachaEventUi.OpenRarity((Consts.RARITY)resultData.cardData.rarity);
		string[] ignoreAnimationSeekObject = new string[]
		{
			"tree"
		};
		// Each further result takes 0.7 + 0.3 + 0.5 = 1.5 s: break sound, sweep, pause, then the
		// swap. The closing sweep after the loop adds 1.0 s, so ten results take 3.1 + 9 × 1.5 +
		// 1.0 = 17.6 s.
		for (int j = 1; j < this.resultDataList.Count; j++)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Break, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			yield return new WaitForSeconds(0.7f);
			this.sweepAnim.gameObject.SetActive(true);
			this.sweepAnim.PlayDefault();
			yield return new WaitForSeconds(0.3f);
			this.sweepAnim.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.5f);
			int cardId = this.resultDataList[j].cardData.cardId;
			Utils.DeactivateChildren(this.m_lightObject, EL_Singleton<PrizeBoxManager>.GetInstance().IsRareCard(cardId));
			Utils.DeactivateChildren(this.m_normalLightObject, !EL_Singleton<PrizeBoxManager>.GetInstance().IsRareCard(cardId));
			// Seeks every animation, except those on objects named tree, to 3.1 s. That is the
			// same time the coroutine waited before the first card.
			Utils.AnimationSeekAll(base.gameObject, 3.1f, ignoreAnimationSeekObject);
			resultData = this.resultDataList[j];
			this.gachaEventUi.OpenWindow(resultData.cardData.name);
			// Rarity below 3 resets the rarity display before it is opened again.
			if (resultData.cardData.rarity < 3)
			{
				this.gachaEventUi.ResetRarity();
			}
			this.gachaEventUi.OpenRarity((Consts.RARITY)resultData.cardData.rarity);
			this.obj_evolution_mark.SetActive(resultData.cardData.isEvolutionCard());
			this.obj_exp_mark.SetActive(resultData.cardData.isExpCard());
			// Result j reads index j * 2 + 1, so result 0 uses 1, as in Setup, and result 4 uses
			// 9. A missing texture leaves the previous card image on the main card, though the
			// legend object below is still set from it.
			Texture2D texture_card = this.resultTextureArray[j * 2 + 1];
			if (texture_card)
			{
				this.obj_chara_card.renderer.material.mainTexture = texture_card;
				this.obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			}
			// Below rarity 11 the legend object is cleared and hidden, so it does not carry over
			// from an earlier legend card.
			if (this.obj_chara_card_Legend != null)
			{
				if (resultData.cardData.rarity >= 11)
				{
					this.obj_chara_card_Legend.renderer.material.mainTexture = texture_card;
					this.obj_chara_card_Legend.SetActive(true);
				}
				else
				{
					this.obj_chara_card_Legend.renderer.material.mainTexture = null;
					this.obj_chara_card_Legend.SetActive(false);
				}
			}
		}
		// After the last card is shown, one more break sound and sweep close the sequence. With a
		// single result, this is the only sweep.
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Break, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		yield return new WaitForSeconds(0.7f);
		this.sweepAnim.gameObject.SetActive(true);
		this.sweepAnim.PlayDefault();
		yield return new WaitForSeconds(0.3f);
		this.sweepAnim.gameObject.SetActive(false);
		yield break;
	}

	private void OnSkipDelayComplete()
	{
		// Reached only through the iTween completion set up in Open.
		this.state = PrizeBoxEvent.STATE.SKIP_OK;
	}

	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.obj_camera);
		UnityEngine.Object.Destroy(this.obj_UI);
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
	}

	private void Update()
	{
		PrizeBoxEvent.STATE state = this.state;
		if (state == PrizeBoxEvent.STATE.TOUCH_WAIT)
		{
			// Checked each frame while in TOUCH_WAIT; the reveal begins only once the master fader
			// has finished.
			if (!EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
			{
				this.state = PrizeBoxEvent.STATE.EXEC;
				this.Open();
			}
		}
	}

	private void OnPressedButton(EX2D_Button button)
	{
		switch (this.state)
		{
		// Presses before SKIP_OK, and repeat presses after CLOSE, are ignored, so the scene change
		// runs once.
		case PrizeBoxEvent.STATE.SKIP_OK:
			this.state = PrizeBoxEvent.STATE.CLOSE;
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			EL_Singleton<PrizeBoxManager>.GetInstance().ChangeScene(PrizeBoxManager.SCENE.RESULT, false);
			break;
		}
	}
}
