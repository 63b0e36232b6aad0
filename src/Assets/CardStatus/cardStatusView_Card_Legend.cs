/*
 * Runs the staged animation of a legend card view, where each stage pairs an animation clip with
 * its own particle sets. Setup loads textures and then creates the particle objects for the card's
 * attribute (0, 1 or 2) under the serialized effect roots. CardIn, CardToBig, BigToZoom,
 * CardToClose and OnTurnChange each first turn particles off and then turn on the common set for
 * that stage plus the attribute's set. Most stages also store a completion delegate that later
 * turns the idle loop set (index 00) back on. The stamp icon picked by info.EvolMarkParam fades in
 * on open and close and is hidden when the card goes big.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class cardStatusView_Card_Legend : cardStatusView_CardNewSS {
	/// <summary>
	/// Delays before a stamp icon starts fading; with the 0.4 s fade, an icon is fully opaque 1.85
	/// s after CardIn starts and 0.85 s after CardToClose starts.
	/// </summary>
	private const float STAMP_ICON_ACTIVE_TIME_IN = 1.45f;
	private const float STAMP_ICON_ACTIVE_TIME_CLOSE = 0.45f;
	private const float STAMP_ICON_FADE_TIME = 0.4f;

	/// <summary>
	/// Parent objects handed to InstantiateParticle, one per stage: loop for set 00, inBG and inEle
	/// for 01, toStage for 02, fromStage and fromStageEle for 03, legendMode for 05.
	/// </summary>
	[System.Serializable]
	private class EffectRootObjects
	{
		public GameObject loop;
		public GameObject inBG;
		public GameObject inEle;			
		public GameObject toStage;			
		public GameObject fromStage;		
		public GameObject fromStageEle;	
		public GameObject legendMode;		
	}
	[SerializeField]
	protected GameObject m_CharaBig_High;

	/// <summary>
	/// Index 0 backs BaseObjectCamera and index 1 backs CardCamera, so the array needs at least two
	/// entries for both properties.
	/// </summary>
	[SerializeField]
	private GameObject[] m_Cameras;
	
	/// <summary>
	/// Attribute-independent effects for each stage; the suffix matches the stage index used by the
	/// attribute lists, and 04 is only enabled by the CardToBig completion.
	/// </summary>
	[SerializeField]
	protected GameObject[] m_CommonEffect00;
	[SerializeField]
	protected GameObject[] m_CommonEffect01;
	[SerializeField]
	protected GameObject[] m_CommonEffect02;
	[SerializeField]
	protected GameObject[] m_CommonEffect03;
	[SerializeField]
	protected GameObject[] m_CommonEffect04;
	[SerializeField]
	protected GameObject[] m_CommonEffect05;

	[SerializeField]
	GameObject m_AwokeEffect = null;
	[SerializeField]
	private EffectRootObjects m_EffectRoot = new EffectRootObjects();
	
	/// <summary>
	/// Filled only by LoadAttrParticles, and only for the card's attribute, so the other
	/// attributes' lists stay empty and deactivating them does nothing.
	/// </summary>
	protected List<GameObject> m_FireEffects00 = new List<GameObject>();
	protected List<GameObject> m_WaterEffects00 = new List<GameObject>();
	protected List<GameObject> m_ThunderEffects00 = new List<GameObject>();
	
	protected List<GameObject> m_FireEffects01 = new List<GameObject>();
	protected List<GameObject> m_WaterEffects01 = new List<GameObject>();
	protected List<GameObject> m_ThunderEffects01 = new List<GameObject>();
	
	protected List<GameObject> m_FireEffects02 = new List<GameObject>();
	protected List<GameObject> m_WaterEffects02 = new List<GameObject>();
	protected List<GameObject> m_ThunderEffects02 = new List<GameObject>();	
	
	protected List<GameObject> m_FireEffects03 = new List<GameObject>();
	protected List<GameObject> m_WaterEffects03 = new List<GameObject>();
	protected List<GameObject> m_ThunderEffects03 = new List<GameObject>();	
	
	protected List<GameObject> m_FireEffects05 = new List<GameObject>();
	protected List<GameObject> m_WaterEffects05 = new List<GameObject>();
	protected List<GameObject> m_ThunderEffects05 = new List<GameObject>();

	/// <summary>
	/// Set by OnTurnChange and invoked by OnTurnChangeFinished, so OnTurnChange must run first.
	/// </summary>
	System.Action onChangeFinisheAction = null;
	
	public Camera CardCamera
	{
		get
		{
			return m_Cameras[1].camera;
		}
	}

	public Camera BaseObjectCamera
	{
		get
		{
			return m_Cameras[0].camera;
		}
	}
	
	/// <summary>
	/// Invokes the delegate without a null check, so calling it before any OnTurnChange throws.
	/// </summary>
	public void OnTurnChangeFinished()
	{
		onChangeFinisheAction();
	}
	
	public GameObject GetCardMeshObject()
	{
		return ssCharaObject;
	}
	
	public GameObject GetCardBigHighObject()
	{
		return m_CharaBig_High;
	}
	
	/// <summary>
	/// Calls the base Setup(info) first, then stores info so LoadAttrParticles can read info.attr.
	/// It then hands the attribute and this view to animationCallback.
	/// </summary>
	public override void Setup(cardStatusView_Card.SetupInfoCardParam info,Texture2D chara, Texture2D bg, Texture2D charaBig, UnityEngine.Object extensionEffectObj)
	{
		Setup (info);
		this.info = info;
		m_ExtensionEffectObj = extensionEffectObj;
		LoadAttrParticles ();				
		animationCallback.SetAttr (info.attr);
		animationCallback.SetHost (this);
	}
	
	/// <summary>
	/// Assigns all card textures before delegating to the five-argument Setup, which builds the
	/// particles. The background texture is loaded from Resources at a path derived from info.attr.
	/// </summary>
	public void Setup(cardStatusView_Card.SetupInfoCardParam info,Texture2D chara, Texture2D bg, Texture2D charaBig, Texture2D charaBig_high, UnityEngine.Object extensionEffectObj)
	{
		m_ExtensionEffectObj = extensionEffectObj;
		AllParticleDeactive ();
		ssCharaObject.renderer.material.mainTexture = chara;
		string bg_path = Utils.GetLegendCardBackgroundPath (info.attr);
		ssBGObject.renderer.material.mainTexture = UnityEngine.Resources.Load<Texture2D> (bg_path);

		// ssCharaBigObject uses the high-resolution texture only in high-quality mode, while
		// m_CharaBig_High always receives it.
		if (EL_Singleton<PlayersStatus>.I.IsHighQualityTextureMode) {
			ssCharaBigObject.renderer.material.mainTexture = charaBig_high;		
		} else {
			ssCharaBigObject.renderer.material.mainTexture = charaBig;		
		}
		m_CharaBig_High.renderer.material.mainTexture = charaBig_high;		

		Setup (info,  chara,  bg,  charaBig,  extensionEffectObj);
	}

	/// <summary>
	/// Toggles every camera object together and does nothing when the array is null.
	/// </summary>
	public void SetCameraActive(bool flag)
	{
		if(m_Cameras != null)
		{
			foreach(GameObject obj in m_Cameras)
			{
				obj.SetActive(flag);
			}
		}
	}
	
	/// <summary>
	/// Covers all fifteen attribute lists and all six common arrays, so any stage starts from a
	/// state with no particles showing.
	/// </summary>
	public void AllParticleDeactive()
	{
		DeactivateParticleObjects (m_FireEffects00);
		DeactivateParticleObjects (m_FireEffects01);
		DeactivateParticleObjects (m_FireEffects02);
		DeactivateParticleObjects (m_FireEffects03);
		DeactivateParticleObjects (m_FireEffects05);
		
		DeactivateParticleObjects (m_WaterEffects00);
		DeactivateParticleObjects (m_WaterEffects01);
		DeactivateParticleObjects (m_WaterEffects02);
		DeactivateParticleObjects (m_WaterEffects03);
		DeactivateParticleObjects (m_WaterEffects05);
		
		DeactivateParticleObjects (m_ThunderEffects00);
		DeactivateParticleObjects (m_ThunderEffects01);
		DeactivateParticleObjects (m_ThunderEffects02);
		DeactivateParticleObjects (m_ThunderEffects03);
		DeactivateParticleObjects (m_ThunderEffects05);
		
		DeactivateParticleObjects (m_CommonEffect00);
		DeactivateParticleObjects (m_CommonEffect01);
		DeactivateParticleObjects (m_CommonEffect02);
		DeactivateParticleObjects (m_CommonEffect03);
		DeactivateParticleObjects (m_CommonEffect04);
		DeactivateParticleObjects (m_CommonEffect05);
	}	
	
	public void DeactivateParticleObjects(GameObject[] objArray)
	{
		foreach(GameObject obj in objArray)
		{
			DeactivateParticleObj(obj);
		}
	}
	
	public void DeactivateParticleObjects(List<GameObject> objList)
	{
		foreach(GameObject obj in objList)
		{
			DeactivateParticleObj(obj);
		}
	}
	
	public void ActivateParticleObjects(GameObject[] objArray)
	{
		foreach(GameObject obj in objArray)
		{
			ActivateParticleObj(obj);
		}
	}
	
	public void ActivateParticleObjects(List<GameObject> objList)
	{
		foreach(GameObject obj in objList)
		{
			ActivateParticleObj(obj);
		}
	}	
	
	/// <summary>
	/// Used for the turn-change stage: common set 05 plus the attribute's 05 set. An attr outside
	/// 0–2 shows only the common set.
	/// </summary>
	public void ActivateLegendParticle(int attr)
	{
		ActivateParticleObjects(m_CommonEffect05);		
		switch (attr) {
		case 0:
				ActivateParticleObjects(m_FireEffects05);				
			break;
				
		case 1:				
				ActivateParticleObjects(m_WaterEffects05);				
			break;
				
		case 2:				
				ActivateParticleObjects(m_ThunderEffects05);
			break;
		}
	}
	
	/// <summary>
	/// Plays the first opening clip and shows the stage 01 effects. The completion delegate
	/// restores the awoke effect, the icon light and the idle loop, then calls the caller's
	/// callback.
	/// </summary>
	public void CardIn(Action onCardInFinished,string str="LGND_Open1_anim_copy")
	{
		// EvolMarkParam 1, 2, 3 and 5 select the evolution, awake, exp and mana stamps; any other
		// value shows no stamp, and the mana stamp is also skipped when its object is null.
		if(info.EvolMarkParam == 1)
		{
			FadeInStampIcon(EvolStampIcon_obj, STAMP_ICON_ACTIVE_TIME_IN);
		}
		else if(info.EvolMarkParam == 2)
		{
			FadeInStampIcon(AwakeStampIcon_obj, STAMP_ICON_ACTIVE_TIME_IN);
		}
		else if(info.EvolMarkParam == 3)
		{
			FadeInStampIcon(ExpStampIcon_obj, STAMP_ICON_ACTIVE_TIME_IN);
		}
		else if(info.EvolMarkParam == 5)
		{
			if(ManaStampIcon_obj != null)
			{
				FadeInStampIcon(ManaStampIcon_obj, STAMP_ICON_ACTIVE_TIME_IN);
			}
		}

		str="LGND_Open1_anim";
		animationHost.Play(str);
		
		AllParticleDeactive();
		
		ActivateParticleObjects(m_CommonEffect01);
		
		switch(info.attr)
		{
		case 0:
			ActivateParticleObjects(m_FireEffects01);
			break;
			
		case 1:
			ActivateParticleObjects(m_WaterEffects01);
			break;
			
		case 2:
			ActivateParticleObjects(m_ThunderEffects01);
			break;
		}
		
		// Only stored here; it runs when the base class invokes onCardInFinishAction after the
		// clip. The awoke effect shows only when the card is awoke and the object exists.
		onCardInFinishAction = ()=>{
			
			if(m_AwokeEffect != null && info.isAwoke)
			{
				m_AwokeEffect.SetActive(true);
			}

			ssIconLight.SetActive(true);
			ActiveDefaultEffect();
			onCardInFinished();
		};
	}

	/// <summary>
	/// Second opening stage: hides the icon light and awoke effect, plays the second clip and shows
	/// the stage 02 effects.
	/// </summary>
	public void CardToBig(Action onCardToBigFinished,string str="LGND_Open2_anim_copy")
	{
		str="LGND_Open2_anim";
		AllParticleDeactive();
		ssIconLight.SetActive(false);
		
		if(m_AwokeEffect != null)
		{
			if(m_AwokeEffect.activeSelf)
			{
				m_AwokeEffect.SetActive(false);
			}
		}
		
		animationHost.Play(str);
	
		ActivateParticleObjects(m_CommonEffect02);
		
		switch(info.attr)
		{
		case 0:
			ActivateParticleObjects(m_FireEffects02);
			break;
			
		case 1:
			ActivateParticleObjects(m_WaterEffects02);
			break;
			
		case 2:
			ActivateParticleObjects(m_ThunderEffects02);
			break;
		}
		
		// Turns on common set 04, which BigToZoom leaves untouched, so it keeps showing through
		// the zoom stage.
		onCardToBigFinishAction = ()=>{
			ActivateParticleObjects(m_CommonEffect04);
			onCardToBigFinished();
		};

		// Stops any pending delayed fade from CardIn. For example, if this runs 1.0 s into CardIn,
		// the fade that would start at 1.45 s is cancelled and the stamp stays hidden.
		if(info.EvolMarkParam == 1)
		{
			UnableStampIcon(EvolStampIcon_obj);
		}
		else if(info.EvolMarkParam == 2)
		{
			UnableStampIcon(AwakeStampIcon_obj);
		}
		else if(info.EvolMarkParam == 3)
		{
			UnableStampIcon(ExpStampIcon_obj);
		}
		else if(info.EvolMarkParam == 5)
		{
			if(ManaStampIcon_obj != null)
			{
				UnableStampIcon(ManaStampIcon_obj);
			}
		}
	}
	
	/// <summary>
	/// Does the same as AllParticleDeactive but skips m_CommonEffect04. It also leaves the icon
	/// light, the awoke effect and the stamps unchanged, and stores no completion delegate.
	/// </summary>
	public void BigToZoom()
	{
		DeactivateParticleObjects (m_FireEffects00);
		DeactivateParticleObjects (m_FireEffects01);
		DeactivateParticleObjects (m_FireEffects02);
		DeactivateParticleObjects (m_FireEffects03);
		DeactivateParticleObjects (m_FireEffects05);
		
		DeactivateParticleObjects (m_WaterEffects00);
		DeactivateParticleObjects (m_WaterEffects01);
		DeactivateParticleObjects (m_WaterEffects02);
		DeactivateParticleObjects (m_WaterEffects03);
		DeactivateParticleObjects (m_WaterEffects05);
		
		DeactivateParticleObjects (m_ThunderEffects00);
		DeactivateParticleObjects (m_ThunderEffects01);
		DeactivateParticleObjects (m_ThunderEffects02);
		DeactivateParticleObjects (m_ThunderEffects03);
		DeactivateParticleObjects (m_ThunderEffects05);
		
		DeactivateParticleObjects (m_CommonEffect00);
		DeactivateParticleObjects (m_CommonEffect01);
		DeactivateParticleObjects (m_CommonEffect02);
		DeactivateParticleObjects (m_CommonEffect03);
		DeactivateParticleObjects (m_CommonEffect05);
	}
	
	/// <summary>
	/// Closing stage: shows the stamp again with the shorter 0.45 s delay, plays the close clip
	/// with the stage 03 effects, and on completion restores the awoke effect, icon light and idle
	/// loop.
	/// </summary>
	public void CardToClose(Action onCardCloseFinished,string str="LGND_Close_anim_copy")
	{
		if(info.EvolMarkParam == 1)
		{
			FadeInStampIcon(EvolStampIcon_obj, STAMP_ICON_ACTIVE_TIME_CLOSE);
		}
		else if(info.EvolMarkParam == 2)
		{
			FadeInStampIcon(AwakeStampIcon_obj, STAMP_ICON_ACTIVE_TIME_CLOSE);
		}
		else if(info.EvolMarkParam == 3)
		{
			FadeInStampIcon(ExpStampIcon_obj, STAMP_ICON_ACTIVE_TIME_CLOSE);
		}
		else if(info.EvolMarkParam == 5)
		{
			if(ManaStampIcon_obj != null)
			{
				FadeInStampIcon(ManaStampIcon_obj, STAMP_ICON_ACTIVE_TIME_CLOSE);
			}
		}

		str="LGND_Close_anim";
		AllParticleDeactive();
		
		ssIconLight.SetActive(false);
		
		if(m_AwokeEffect != null)
		{
			if(m_AwokeEffect.activeSelf)
			{
				m_AwokeEffect.SetActive(false);
			}
		}

		// This common set is enabled before the clip starts, while the attribute set 03 is enabled
		// right after it.
		ActivateParticleObjects(m_CommonEffect03);

		animationHost.Play(str);
		
		switch(info.attr)
		{
		case 0:
			ActivateParticleObjects(m_FireEffects03);
			break;
			
		case 1:
			ActivateParticleObjects(m_WaterEffects03);
			break;
			
		case 2:
			ActivateParticleObjects(m_ThunderEffects03);
			break;
		}
		
		onCardCloseFinishAction = ()=>{
			if(m_AwokeEffect != null && info.isAwoke)
			{
				m_AwokeEffect.SetActive(true);
			}
			EnableSSIconLight();
			
			ActiveDefaultEffect();
			onCardCloseFinished();
		};
	}
	
	/// <summary>
	/// Unlike the other stages, this one plays the clip name it is given.
	/// </summary>
	public void OnTurnChange(Action onChangeFinished,bool isEnableEffect,string str="LGND_Change_anim")
	{
		// The same flag decides whether animationCallback gets the effect flag and whether any
		// stage 05 particles appear. When it is false the card animates with no particles until
		// the completion restores the idle loop.
		animationCallback.SetSEFlag (isEnableEffect);
		animationHost.Play(str);
		
		AllParticleDeactive();
		
		if(isEnableEffect)
		{
			ActivateLegendParticle(info.attr);
		}
		
		onChangeFinisheAction = ()=>{
			ActiveDefaultEffect();
			onChangeFinished();
		};
	}
	
	/// <summary>
	/// Idle state shared by every completion delegate: common set 00 plus the attribute's looping
	/// effect.
	/// </summary>
	public void ActiveDefaultEffect()
	{
		ActivateParticleObjects(m_CommonEffect00);
		switch(info.attr)
		{
		case 0:
			ActivateParticleObjects(m_FireEffects00);
			break;
			
		case 1:
			ActivateParticleObjects(m_WaterEffects00);
			break;
			
		case 2:
			ActivateParticleObjects(m_ThunderEffects00);
			break;
		}
	}
	
	public void OnSwitchBgActive(bool flag)
	{
		ssBGObject.SetActive(flag);
	}
	
	/// <summary>
	/// Keeps the material's RGB and only sets alpha to 0, so the fade changes opacity without
	/// changing the tint.
	/// </summary>
	private Color GetTransparentColor(GameObject obj)
	{
		Color color = obj.renderer.material.color;
		color.a = 0f;
		return color;
	}
	
	/// <summary>
	/// Alpha is zeroed before the renderer is enabled, so the icon is never drawn at full opacity
	/// before the delayed iTween fade raises alpha to 1 over STAMP_ICON_FADE_TIME.
	/// </summary>
	private void FadeInStampIcon(GameObject obj, float activeTime)
	{
		obj.renderer.material.color = GetTransparentColor(obj);
		iTween.FadeTo(obj, iTween.Hash("a", 1, "time", STAMP_ICON_FADE_TIME, "delay", activeTime));
		obj.renderer.enabled = true;
	}
	
	/// <summary>
	/// Hides the icon and stops every iTween on the object, including a fade still waiting out its
	/// delay.
	/// </summary>
	private void UnableStampIcon(GameObject obj)
	{
		obj.renderer.enabled = false;
		iTween.Stop (obj);
	}
	
	/// <summary>
	/// Each list is cleared before it is refilled, so calling Setup again leaves each list holding
	/// one set of references rather than adding to the old ones.
	/// </summary>
	protected override void LoadAttrParticles()
	{
		// Returns when info has not been assigned yet, because the attribute is needed to pick the
		// prefabs.
		if (info == null) {
			return;
		}
		// An attr outside 0–2 creates no attribute particles, so every stage shows only its common
		// effects.
		switch (info.attr) {
			case 0:
				m_FireEffects00.Clear ();
				m_FireEffects00.Add (InstantiateParticle (m_EffectRoot.loop, "Prefabs/Card/_LegendEffect/00EF_Fire_Ele_loop"));
				m_FireEffects01.Clear ();
				m_FireEffects01.Add (InstantiateParticle (m_EffectRoot.inBG, "Prefabs/Card/_LegendEffect/01EF_Fire"));
				m_FireEffects01.Add (InstantiateParticle (m_EffectRoot.inEle, "Prefabs/Card/_LegendEffect/01EF_Fire_Ele"));
				m_FireEffects02.Clear ();
				m_FireEffects02.Add (InstantiateParticle (m_EffectRoot.toStage, "Prefabs/Card/_LegendEffect/02EF_Fire"));
				m_FireEffects03.Clear ();
				m_FireEffects03.Add (InstantiateParticle (m_EffectRoot.fromStage, "Prefabs/Card/_LegendEffect/03EF_Fire"));
				m_FireEffects03.Add (InstantiateParticle (m_EffectRoot.fromStageEle, "Prefabs/Card/_LegendEffect/03EF_Fire_Ele"));
				m_FireEffects05.Clear ();
				m_FireEffects05.Add (InstantiateParticle (m_EffectRoot.legendMode, "Prefabs/Card/_LegendEffect/05EF_Fire"));
				break;

			case 1:
				m_WaterEffects00.Clear ();
				m_WaterEffects00.Add (InstantiateParticle (m_EffectRoot.loop, "Prefabs/Card/_LegendEffect/00EF_Water_Ele_loop"));
				m_WaterEffects01.Clear ();
				m_WaterEffects01.Add (InstantiateParticle (m_EffectRoot.inBG, "Prefabs/Card/_LegendEffect/01EF_Water"));
				m_WaterEffects01.Add (InstantiateParticle (m_EffectRoot.inEle, "Prefabs/Card/_LegendEffect/01EF_Water_Ele"));
				m_WaterEffects02.Clear ();
				m_WaterEffects02.Add (InstantiateParticle (m_EffectRoot.toStage, "Prefabs/Card/_LegendEffect/02EF_Water"));
				m_WaterEffects03.Clear ();
				m_WaterEffects03.Add (InstantiateParticle (m_EffectRoot.fromStage, "Prefabs/Card/_LegendEffect/03EF_Water"));
				m_WaterEffects03.Add (InstantiateParticle (m_EffectRoot.fromStageEle, "Prefabs/Card/_LegendEffect/03EF_Water_Ele"));
				m_WaterEffects05.Clear ();
				m_WaterEffects05.Add (InstantiateParticle (m_EffectRoot.legendMode, "Prefabs/Card/_LegendEffect/05EF_Water"));
				break;
		
			case 2:
				m_ThunderEffects00.Clear ();
				m_ThunderEffects00.Add (InstantiateParticle (m_EffectRoot.loop, "Prefabs/Card/_LegendEffect/00EF_Thunder_Ele_loop"));
				m_ThunderEffects01.Clear ();
				m_ThunderEffects01.Add (InstantiateParticle (m_EffectRoot.inBG, "Prefabs/Card/_LegendEffect/01EF_Thunder"));
				m_ThunderEffects01.Add (InstantiateParticle (m_EffectRoot.inEle, "Prefabs/Card/_LegendEffect/01EF_Thunder_Ele"));
				m_ThunderEffects02.Clear ();
				m_ThunderEffects02.Add (InstantiateParticle (m_EffectRoot.toStage, "Prefabs/Card/_LegendEffect/02EF_thunder"));
				m_ThunderEffects03.Clear ();
				m_ThunderEffects03.Add (InstantiateParticle (m_EffectRoot.fromStage, "Prefabs/Card/_LegendEffect/03EF_Thunder"));
				m_ThunderEffects03.Add (InstantiateParticle (m_EffectRoot.fromStageEle, "Prefabs/Card/_LegendEffect/03EF_Thunder_Ele"));
				m_ThunderEffects05.Clear ();
				m_ThunderEffects05.Add (InstantiateParticle (m_EffectRoot.legendMode, "Prefabs/Card/_LegendEffect/05EF_Thunder"));
				break;
		}
	}
}
