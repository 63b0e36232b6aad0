/*
 * Shows an attribute-colored guard gauge whose visibility fades through the base class. Initialize
 * picks the icon and gauge children named for the buff attribute, hides their siblings, gathers
 * the sprites to fade, and gives the gauge a masking shader. SetDisplayGageRate stores the fill
 * rate and moves the object onto a UI layer, and LateUpdate then repositions the object and pushes
 * the clamped rate into the mask every frame. Fading does nothing until Initialize has filled the
 * sprite list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyIncreaseGuardGauge : DisplayFadeUIBase{
	private const float GAUGE_DOWN_POS_Y = 40.0f;

	private Renderer m_attrGaugeRenderer;
	/// <summary>
	/// Sprites faded together by SetFadeUIAlpha; stays null until SetupAttrObjSprite runs.
	/// </summary>
	private List<exSprite> m_sprites = null;
	/// <summary>
	/// Set by SetDisplayGageRate and applied to the mask only in LateUpdate.
	/// </summary>
	private float m_gaugeRate = 0.0f;
	
	public void Initialize (Transform parent, int buffAttr) {
		m_parentTransform = parent;
		
		// 属性表示オブジェクトセットアップ
		SetupAttrObjSprite(buffAttr);

		// The gauge starts fully transparent.
		SetFadeUIAlpha(0.0f);
	}

	private void Start () {
		SetupCamera();
		
		// ゲージマスクの初期化
		SetGaugeMaskPositionX(0.0f);
	}
	
	private void SetupAttrObjSprite (int buffAttr) {
		m_sprites = new List<exSprite>();
		
		GameObject attrIcon = base.gameObject.FindChildWithAll("AttrIcon", true);
		// For example, a buffAttr with only the Water bit gives "IconWater".
		string iconName = "Icon" + this.GetAttrString(buffAttr);
		
		if(attrIcon != null) {
			List<GameObject> attrObjList = this.GetAttrObjList (attrIcon);
			// Every other child under the root is deactivated, so only the matching attribute is
			// shown.
			this.AdjustAttrObjSetActive (attrObjList, iconName);
			
			GameObject iconSprite = this.GetTargetAttrSprite(attrObjList, iconName);
			if(iconSprite != null) {
				m_sprites.Add (iconSprite.GetComponent<exSprite>());
			}
		}
		
		GameObject attrGauge = base.gameObject.FindChildWithAll("AttrGauge", true);
		string gaugeName = "Gauge" + this.GetAttrString(buffAttr);
		
		if(attrGauge != null) {
			List<GameObject> attrObjList = this.GetAttrObjList (attrGauge);
			this.AdjustAttrObjSetActive (attrObjList, gaugeName);
			
			GameObject gaugeSprite = this.GetTargetAttrSprite(attrObjList, gaugeName);
			if(gaugeSprite != null) {
				m_sprites.Add (gaugeSprite.GetComponent<exSprite>());
			}
			// This adds the gauge sprite to m_sprites again, so its alpha is set twice on each
			// fade.
			this.SetupAttrGaugeRenderer (attrObjList, gaugeName);
		}
		
		GameObject gaugeBg = base.gameObject.FindChildWithAll("GaugeBG", true);
		if(gaugeBg != null) {
			m_sprites.Add (gaugeBg.GetComponent<exSprite>());
		}
	}
	
	private List<GameObject> GetAttrObjList (GameObject attObjRoot) {
		List<GameObject> attrObjList = new List<GameObject>();
		// Enumerating a Transform yields only its direct children.
		foreach(Transform tf in attObjRoot.transform) {
			attrObjList.Add(tf.gameObject);
		}
		
		return attrObjList;
	}
	
	private void AdjustAttrObjSetActive (List<GameObject> attrObjList, string attrObjName) {
		for(int i = 0; i < attrObjList.Count; ++i) {
			if(attrObjList[i].name == attrObjName) {
				attrObjList[i].SetActive(true);
			} else {
				attrObjList[i].gameObject.SetActive (false);
			}
		}
	}
	
	private GameObject GetTargetAttrSprite (List<GameObject> attrObjList, string attrObjName) {
		for(int i = 0; i < attrObjList.Count; ++i) {
			if(attrObjList[i].name == attrObjName) {
				return attrObjList[i];
			}
		}
		return null;
	}
	
	private void SetupAttrGaugeRenderer (List<GameObject> attrObjList, string attrObjName) {
		for(int i = 0; i < attrObjList.Count; ++i) {
			if(attrObjList[i].name == attrObjName) {
				m_attrGaugeRenderer = attrObjList[i].GetComponent<Renderer>();
				// The mask shader is driven by _PositionX for the fill, while _PositionY stays
				// fixed at 1.
				m_attrGaugeRenderer.material.shader = Shader.Find("Custom/XYMaskWithAlpha");
				m_attrGaugeRenderer.material.SetFloat("_PositionY",1.0f);
				m_sprites.Add(attrObjList[i].GetComponent<exSprite>());
			}
		}
	}

	private string GetAttrString (int buffAttr) {
		// Bits are checked in this order, so Fire|Water returns "Fire".
		if((buffAttr & (int)CardParameter.Attribute.Fire) > 0) {
			return "Fire";
		}
		else if((buffAttr & (int)CardParameter.Attribute.Water) > 0) {
			return "Water";
		}
		else if((buffAttr & (int)CardParameter.Attribute.Thunder) > 0) {
			return "Thunder";
		}
		else if((buffAttr & (int)CardParameter.Attribute.Dark) > 0) {
			return "Dark";
		}
		else if((buffAttr & (int)CardParameter.Attribute.Light) > 0) {
			return "Light";
		}
		
		return string.Empty;
	}

	private void LateUpdate () {
		// Runs after the base class repositions the object, so a new rate shows in the same frame.
		base.SetDisplayFadeUIObjPos();
		
		// ゲージマスク位置のセット
		this.SetGaugeMaskPositionX(m_gaugeRate);
	}
	
	protected override void SetFadeUIAlpha (float alpha) {
		// Nothing is faded before Initialize has run.
		if(m_sprites == null) {
			return;
		}
		for(int i = 0; i < m_sprites.Count; ++i) {
			exSprite sprite = m_sprites[i];
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
			
			sprite.Commit();
		}

		// ゲージマスクのアルファ値変更
		SetGaugeMaskAlpha (alpha);
	}

	protected override float GetFadeUIAlpha () {
		if(m_sprites == null || m_sprites.Count <= 0) {
			return 0.0f;
		}
		// The first collected sprite, normally the icon, stands for the alpha of the whole group.
		return m_sprites[0].color.a;
	}

	protected override float GetFadeUIDownPosY () {
		return EnemyIncreaseGuardGauge.GAUGE_DOWN_POS_Y;
	}
	
	public void SetDisplayGageRate (float rate) {
		m_gaugeRate = rate;
		
		if(DeckManager.I.ExternalUICamera != null) {
			// The root layer is checked first, so the children are re-layered only when the camera
			// choice has changed.
			if(base.gameObject.layer != LayerMask.NameToLayer (Consts.LAYNER_NAME_EXTERNAL_UI_CAERA)) {
				Utils.SetLayerChildren(base.gameObject, Consts.LAYNER_NAME_EXTERNAL_UI_CAERA);
			}
		} else {
			if(base.gameObject.layer != LayerMask.NameToLayer ("QuizUI")) {
				Utils.SetLayerChildren(base.gameObject, "QuizUI");
			}
		}
	}
	
	private void SetGaugeMaskPositionX(float rate) {
		// A rate of 1.3 becomes 1.0, and a negative rate becomes 0.
		rate = Mathf.Clamp (rate, 0.0f, 1.0f);
		
		if(m_attrGaugeRenderer != null) {
			m_attrGaugeRenderer.material.SetFloat("_PositionX", rate);
		}
	}
	
	private void SetGaugeMaskAlpha(float alpha) {
		// The clamped alpha keeps the gauge mask in step with the sprite alpha.
		alpha = Mathf.Clamp (alpha, 0.0f, 1.0f);
		
		if(m_attrGaugeRenderer != null) {
			m_attrGaugeRenderer.material.SetFloat("_Alpha",alpha);
		}
	}
}
