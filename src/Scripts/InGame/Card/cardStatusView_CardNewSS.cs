/*
 * Drives a special card's staged presentation. Setup applies the character, background and large
 * character textures, stores the card info and preloads the element particle prefabs. CardIn,
 * CardToBig and CardToClose each play a named clip on animationHost and store a completion
 * callback. Completion is reported through the companion cardStatusView_CardNewSSAnimation, whose
 * relay calls OnCardInFinished, OnCardToBigFinished or OnCardCloseFinished here to run the stored
 * callback. info.attr (0, 1, 2) picks the icon object and particle pair, EvolMarkParam picks which
 * stamp icon fades in or is hidden, and an optional extension effect prefab can be spawned and
 * later destroyed.
 */
using UnityEngine;

public class cardStatusView_CardNewSS : cardStatusView_Card
{
    /// <summary>
    /// Timing used by FadeInStampIcon: the stamp waits this delay in seconds before fading in.
    /// </summary>
    private const float STAMP_ICON_ACTIVE_TIME = 1.15f;
    /// <summary>
    /// Duration in seconds of the stamp fade to full opacity, which starts after
    /// STAMP_ICON_ACTIVE_TIME.
    /// </summary>
    private const float STAMP_ICON_FADE_TIME = 0.4f;

	[SerializeField]protected GameObject ssCharaObject;
	[SerializeField]protected GameObject ssBGObject;
    [SerializeField]protected GameObject ssCharaBigObject;
	[SerializeField]protected GameObject insideFrameObject;
    [SerializeField]protected GameObject ssIconLight;

    [SerializeField]protected GameObject fire;
    [SerializeField]protected GameObject water;
    [SerializeField]protected GameObject thunder;
    [SerializeField]private GameObject ssParticleRoot;
    /// <summary>
    /// Created lazily by LoadAttrParticles under ssParticleRoot; each stays null unless Setup has
    /// run with the matching attr.
    /// </summary>
    protected GameObject particleFire;
    protected GameObject particleWater;
    protected GameObject particleThunder;
    protected GameObject particleBigFire;
    protected GameObject particleBigWater;
    protected GameObject particleBigThunder;

    [SerializeField]protected Animation animationHost;
    [SerializeField]protected cardStatusView_CardNewSSAnimation animationCallback;

    /// <summary>
    /// Set by CardIn, CardToBig and CardToClose and run by the matching On...Finished method, which
    /// does not null-check, so each transition must be started before its completion is reported.
    /// </summary>
    protected System.Action onCardInFinishAction = null;
    protected System.Action onCardToBigFinishAction = null;
    protected System.Action onCardCloseFinishAction = null;

    /// <summary>
    /// Null until Setup; CardIn, CardToBig, CardToClose and LoadAttrParticles read attr and
    /// EvolMarkParam from it.
    /// </summary>
    protected cardStatusView_Card.SetupInfoCardParam info;
    public GameObject SSCharaBigObject
    {
        get {
            return ssCharaBigObject;
        }
    }
    /// <summary>
    /// The prefab passed to Setup, and below it the live instance created by PlayExtensionEffect.
    /// </summary>
    protected Object m_ExtensionEffectObj = null;
    protected GameObject m_ExtensionEffectGObj = null;

    public virtual void Setup(
        cardStatusView_Card.SetupInfoCardParam info,
        Texture2D chara,
        Texture2D bg,
        Texture2D charaBig,
        Object extensionEffectObj)
    {
        // The base setup runs first; info is assigned afterwards but before LoadAttrParticles,
        // which returns early while info is null.
        Setup(info);
        ssCharaObject.renderer.material.mainTexture = chara;
        ssBGObject.renderer.material.mainTexture = bg;
        ssCharaBigObject.renderer.material.mainTexture = charaBig;

        this.info = info;
        this.m_ExtensionEffectObj = extensionEffectObj;

        LoadAttrParticles();
        // Registers this card with the relay so its animation events reach the On...Finished
        // methods here.
        animationCallback.SetHost(this);
    }

    public void DisableInsideFrame()
    {
        if (insideFrameObject != null)
        {
            insideFrameObject.SetActive(false);
        }
    }

    public void EnableSSIconLight()
    {
        ssIconLight.SetActive(true);
    }

    public virtual void CardIn(System.Action onCardInFinished)
    {
        animationHost.Play("cardIN");
        
        // EvolMarkParam 1, 2, 3 and 5 select EvolStampIcon_obj, AwakeStampIcon_obj,
        // ExpStampIcon_obj and ManaStampIcon_obj; only the last is null-checked, and any other
        // value fades in no stamp.
        if (info.EvolMarkParam == 1)
        {
            FadeInStampIcon(EvolStampIcon_obj);
        }
        else if (info.EvolMarkParam == 2)
        {
            FadeInStampIcon(AwakeStampIcon_obj);
        }
        else if (info.EvolMarkParam == 3)
        {
            FadeInStampIcon(ExpStampIcon_obj);
        }
        else if (info.EvolMarkParam == 5)
        {
            if( ManaStampIcon_obj != null )
            {
                FadeInStampIcon(ManaStampIcon_obj);
            }
        }

        // Only the icon matching attr is made active; an attr outside 0–2 leaves the icons and
        // particles untouched.
        switch (info.attr)
        {
            case 0:
                fire.SetActive(true);
                water.SetActive(false);
                thunder.SetActive(false);
                ActivateParticleObj(particleFire);
                break;
            case 1:
                fire.SetActive(false);
                water.SetActive(true);
                thunder.SetActive(false);
                ActivateParticleObj(particleWater);
                break;
            case 2:
                fire.SetActive(false);
                water.SetActive(false);
                thunder.SetActive(true);
                ActivateParticleObj(particleThunder);
                break;
        }

		// Wraps the caller's callback so ssIconLight is switched on before the callback runs when
		// the enter clip reports completion.
		onCardInFinishAction = delegate() {
				ssIconLight.SetActive(true);
			onCardInFinished();
		};
	}

    public virtual void CardToBig(System.Action onCardToBigFinished)
    {
        // The light switched on by CardIn's completion is turned off for the large view.
        ssIconLight.SetActive(false);
        animationHost.Play("zensin");
        switch (info.attr)
        {
            case 0:
                ActivateParticleObj(particleBigFire);
                break;
            case 1:
                ActivateParticleObj(particleBigWater);
                break;
            case 2:
                ActivateParticleObj(particleBigThunder);
                break;
        }
        onCardToBigFinishAction = onCardToBigFinished;

        // Hiding the stamp also stops its iTween, cancelling a fade that is still waiting out its
        // delay.
        if (info.EvolMarkParam == 1)
        {
            UnableStampIcon(EvolStampIcon_obj);
        }
        else if (info.EvolMarkParam == 2)
        {
            UnableStampIcon(AwakeStampIcon_obj);
        }
        else if (info.EvolMarkParam == 3)
        {
            UnableStampIcon(ExpStampIcon_obj);
        }
        else if (info.EvolMarkParam == 5)
        {
            if( ManaStampIcon_obj != null )
            {
                UnableStampIcon(ManaStampIcon_obj);
            }
        }
    }

    public virtual void CardToClose(System.Action onCardCloseFinished)
    {
        ssIconLight.SetActive(false);
        animationHost.Play("OUT");
        // Only the large particle for attr is switched off here, directly with SetActive; the
        // front particle started by CardIn is left as it is.
        switch (info.attr)
        {
            case 0:
                particleBigFire.SetActive(false);
                break;
            case 1:
                particleBigWater.SetActive(false);
                break;
            case 2:
                particleBigThunder.SetActive(false);
                break;
        }
        onCardCloseFinishAction = onCardCloseFinished;
    }

    /// <summary>
    /// Runs the wrapper stored by CardIn; calling it before CardIn throws because the delegate is
    /// still null.
    /// </summary>
    public void OnCardInFinished()
    {
        onCardInFinishAction();
    }

    public void OnCardToBigFinished()
    {
        onCardToBigFinishAction();
	}
	
    public void OnCardCloseFinished()
    {
        onCardCloseFinishAction();
    }

    public Vector3 GetCardPosition()
    {
        // World position of the character object, not of this card's root.
        return ssCharaObject.transform.position;
    }

    public void SwitchActiveBg(bool flg)
    {
        ssBGObject.SetActive(flg);
    }
    /**
     * 拡張カードの演出を再生
     */
    public void PlayExtensionEffect()
    {
        // Without a prefab from Setup nothing happens; each call makes a new instance and
        // overwrites m_ExtensionEffectGObj, so only the latest one is tracked for
        // RemoveExtensionGameObject.
        if( m_ExtensionEffectObj == null )
        {
            return;
        }
        // The instance is parented to this card and reset to local origin and identity rotation so
        // the effect plays in card space.
        m_ExtensionEffectGObj = Instantiate( m_ExtensionEffectObj ) as GameObject;
        m_ExtensionEffectGObj.transform.parent = this.transform;
        m_ExtensionEffectGObj.transform.localRotation = Quaternion.identity;
        m_ExtensionEffectGObj.transform.localPosition = Vector3.zero;

        //拡張カード演出で用いているイベント通知機能を、このクラスで受け取るための橋渡し
        var evtNotify = m_ExtensionEffectGObj.GetComponentInChildren<EventNotify>();
        if (evtNotify != null)
        {
            // AEVListenerBase goes on the effect root, and this card's GameObject is attached as
            // the notification target.
            m_ExtensionEffectGObj.AddComponent<AEVListenerBase>();
            evtNotify.AttachNotifyObject(this.gameObject, false);
        }
    }

    public void RemoveExtensionGameObject()
    {
        if( m_ExtensionEffectGObj == null )
        {
            return;
        }
        // Clearing the reference makes a second call a no-op.
        Destroy( m_ExtensionEffectGObj );
        m_ExtensionEffectGObj = null;
    }
    private Color GetTransparentColor(GameObject obj)
    {
        // Keeps the material's RGB and zeroes only alpha, so the fade changes opacity alone.
        Color clrTransparent = obj.renderer.material.color;
        clrTransparent.a = 0.0f;
        return clrTransparent;
    }

    private void FadeInStampIcon(GameObject obj)
    {
        // Alpha is set to 0 before the renderer is enabled, so the icon is present but invisible
        // during the delay: it starts appearing 1.15 s after CardIn and is opaque at 1.15 + 0.4 =
        // 1.55 s.
        obj.renderer.material.color = GetTransparentColor(obj);
        iTween.FadeTo(obj, iTween.Hash("a", 1, "time", STAMP_ICON_FADE_TIME, "delay", STAMP_ICON_ACTIVE_TIME));
        obj.renderer.enabled = true;
    }

    private void UnableStampIcon(GameObject obj)
    {
        obj.renderer.enabled = false;
        iTween.Stop(obj);
    }

    protected virtual void LoadAttrParticles()
    {
        // Returns while info is unset, so Setup must assign info before calling this.
        if (info == null)
        {
            return;
        }
        // Each field is created only while still null, so repeated Setup calls with the same attr
        // reuse the instances; the front prefab serves CardIn and the zensin prefab serves
        // CardToBig.
        switch (info.attr)
        {
            case 0:
                if (particleFire == null)
                {
                    particleFire = InstantiateParticle(ssParticleRoot, "Prefabs/Card/_SSEffect/SSparticle_fire_front");
                }
                if (particleBigFire == null)
                {
                    particleBigFire = InstantiateParticle(ssParticleRoot, "Prefabs/Card/_SSEffect/SSparticle_fire_zensin");
                }
                break;
            case 1:
                if (particleWater == null)
                {
                    particleWater = InstantiateParticle(ssParticleRoot, "Prefabs/Card/_SSEffect/SSparticle_water_front");
                }
                if (particleBigWater == null)
                {
                    particleBigWater = InstantiateParticle(ssParticleRoot, "Prefabs/Card/_SSEffect/SSparticle_water_zensin");
                }
                break;
            case 2:
                if (particleThunder == null)
                {
                    particleThunder = InstantiateParticle(ssParticleRoot, "Prefabs/Card/_SSEffect/SSparticle_thunder_front");
                }
                if (particleBigThunder == null)
                {
                    particleBigThunder = InstantiateParticle(ssParticleRoot, "Prefabs/Card/_SSEffect/SSparticle_thunder_zensin");
                }
                break;
        }
    }

    protected void ActivateParticleObj(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
	// Each emitter is cleared before Play so leftover particles from an earlier run vanish and
	// emission restarts fresh.
	obj.SetActive(true);
	foreach (var emiter in obj.GetComponentsInChildren<ParticleSystem>()) {
		emiter.Clear();
		emiter.Play();
	}
    }

    protected void DeactivateParticleObj(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        // Emitters are cleared before the object is deactivated, so no stale particles remain at
        // the next activation.
        foreach (var emiter in obj.GetComponentsInChildren<ParticleSystem>()) {
            emiter.Clear();
        }
        obj.SetActive(false);
    }

    protected GameObject InstantiateParticle(GameObject root, string path)
    {
        // Loads the prefab from Resources by path and clones it.
        GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
        if (root != null)
        {
            // Setting the parent keeps the world position, so localPosition is zeroed afterwards
            // to place the particle at the root; with no root it stays in the scene root at the
            // prefab's own position.
            obj.transform.parent = root.transform;
            obj.transform.localPosition = Vector3.zero;
        }
        return obj;
    }
}
