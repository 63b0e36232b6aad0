/*
 * Shows an enemy barrier HP bar whose width is rescaled every frame from a stored rate, and
 * supplies the alpha and vertical-offset values its fade base class asks for. SetGageRate stores
 * the rate and switches the object's layer; LateUpdate applies the rate to the width captured in
 * Start.
 */
using UnityEngine;

public class EnemyBarrierHpGauge : DisplayFadeUIBase
{
	private const float HP_GAUGE_DOWN_Y_POS = 40f;
	
	[SerializeField] exSpriteBorder		m_hpBorder;

	private float 									m_hpSpriteWidth;
	private float									m_gaugeRate;

	public exSpriteBorder[]	sprites;

	public void Initialize(Transform parent)
	{
		this.m_parentTransform = parent;
		// Starts hidden; this relies on the sprites collected in Awake.
		SetFadeUIAlpha(0f);
	}
	
	//HPゲージの変数
	public void SetGageRate(float t)
	{
	    m_gaugeRate = t;

		if (DeckManager.I.ExternalUICamera != null) {
			if(this.gameObject.layer != LayerMask.NameToLayer(Consts.LAYNER_NAME_EXTERNAL_UI_CAERA)){
				Utils.SetLayerChildren( this.gameObject, Consts.LAYNER_NAME_EXTERNAL_UI_CAERA );
			}
		}else{
			if(this.gameObject.layer != LayerMask.NameToLayer("QuizUI")){
				Utils.SetLayerChildren( this.gameObject, "QuizUI" );
			}
		}
	}

	void Awake()
	{
		sprites = this.gameObject.GetComponentsInChildren<exSpriteBorder>( true );
	}
	
	void Start()
	{
		SetupCamera();

		// The starting width is the full-HP width; a rate of 0.25 with width 200 draws 50.
		m_hpSpriteWidth = m_hpBorder.width;
	}
	
	void LateUpdate()
	{
		SetDisplayFadeUIObjPos();
		m_hpBorder.width = m_gaugeRate * m_hpSpriteWidth;
	}

	protected override float GetFadeUIAlpha()
	{
		// With no child sprites, the gauge reports itself as fully transparent.
		if( sprites.Length <= 0 )
		{
			return 0f;
		}
		return sprites[0].color.a;
	}

	protected override void SetFadeUIAlpha(float alpha )
	{
		foreach( exSpriteBorder sprite in sprites )
		{
			Color tmpColor = sprite.color;
			tmpColor.a = alpha;
			sprite.color = tmpColor;
			sprite.Commit();
		}
	}

	protected override float GetFadeUIDownPosY()
	{
		return HP_GAUGE_DOWN_Y_POS;
	}
}
