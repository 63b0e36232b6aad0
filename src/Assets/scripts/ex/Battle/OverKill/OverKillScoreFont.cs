/*
 * Shows one floating overkill popup and sends its value to the score. StartAnim colours the text
 * by damage tier using the quest data thresholds, then the popup grows in while rising 30 units.
 * FontSmallAnim fades and shrinks the text, and CompleteHandler2 spawns a trail ball and moves
 * everything to the controller's effectTarget. OnCompleteBallMove calls the score callback once,
 * plays a sound, spawns a hit effect and destroys the popup after 2 seconds.
 */
using UnityEngine;

public class OverKillScoreFont : MonoBehaviour
{
	private const string OVERKILL_LABEL_OVERDAMAGE = "OVERKILL_LABEL_OVERDAMAGE";

	[SerializeField]
	private exBitmapFont	m_font;
	
	[SerializeField]
	private exSpriteFont	m_spriteFont;

	[SerializeField]
	private exSpriteFont	m_labelSpriteFont;

	/// <summary>
	/// Top and bottom colours for each damage tier; StartAnim picks one pair.
	/// </summary>
	private readonly Color32 DAMAGE_LARGE_TOP	= new Color32(163, 3, 3, 255);
	private readonly Color32 DAMAGE_LARGE_BOTTOM	= new Color32(244, 0, 0, 255);
	private readonly Color32 DAMAGE_MIDDLE_TOP	= new Color32(244, 0, 0, 255);
	private readonly Color32 DAMAGE_MIDDLE_BOTTOM	= new Color32(247, 216, 10, 255);
	private readonly Color32 DAMAGE_SMALL_TOP	= new Color32(241, 188, 3, 255);
	private readonly Color32 DAMAGE_SMALL_BOTTOM	= new Color32(228, 255, 163, 255);

	
	
	/// <summary>
	/// Final scale the popup grows to at the start of StartAnim.
	/// </summary>
	public Vector3 scale = Vector3.one;

	private Color m_topColor = Color.white;
	private Color m_botColor = Color.white;
	
	private Color m_outLineColor = Color.black;
	
	/// <summary>
	/// Trail effect made in CompleteHandler2; it is parented here, so it follows the popup.
	/// </summary>
	private GameObject ball;
	
	/// <summary>
	/// Score callback from StartAnim; it is cleared after one call so it fires only once.
	/// </summary>
	private System.Action<float,float> onAnimComp;

	private float m_score;
	private float m_fromScore;

	/// <summary>
	/// Saves the inspector colours as defaults and sets the label's localized text.
	/// </summary>
	void Awake()
	{
		m_topColor = m_spriteFont.topColor;
		m_botColor = m_spriteFont.botColor;
		m_outLineColor = m_spriteFont.outlineColor;

		m_labelSpriteFont.text = GameString.GetString(OVERKILL_LABEL_OVERDAMAGE);
		m_labelSpriteFont.Commit();
	}

	public void SetText(string text)
	{
		// The bitmap font is assigned before the text, and Commit applies both.
		m_spriteFont.fontInfo = m_font;
		m_spriteFont.text = text;
		m_spriteFont.Commit();
	}


	public void StartAnim(System.Action<float,float> onComp, float _fromScore, float _score)
	{

		SoundManager.GetInstance().PlaySE(SoundManager.SE.TIMEUP, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		
		
		onAnimComp = onComp;
		m_score = _score;
		m_fromScore = _fromScore;

		OverKillQuestData okd = GameManager.GetInstance().GetOverKillQuestData();

		m_topColor = Color.white;
		m_botColor = Color.white;
		

		//フォントの強さ.
		if (m_score < okd.EffectLevelThrsM) {
			//小.

			m_topColor = DAMAGE_SMALL_TOP;
			m_botColor = DAMAGE_SMALL_BOTTOM;
		} else if (m_score >= okd.EffectLevelThrsM && m_score < okd.EffectLevelThrsL) {
			//中.

			m_topColor = DAMAGE_MIDDLE_TOP;
			m_botColor = DAMAGE_MIDDLE_BOTTOM;

		} else {
			//大.

			m_topColor = DAMAGE_LARGE_TOP;
			m_botColor = DAMAGE_LARGE_BOTTOM;
		}

		m_spriteFont.topColor = m_topColor;
		m_spriteFont.botColor = m_botColor;

		m_labelSpriteFont.topColor = m_topColor;
		m_labelSpriteFont.botColor = m_botColor;

		m_spriteFont.Commit();
		m_labelSpriteFont.Commit();

		// Rises 30 world units in a straight line over 1 s, then FontSmallAnim runs.
		float endYPos = transform.position.y + 30.0f;

		iTween.MoveTo(gameObject, iTween.Hash("y", endYPos, "time", 1f,
		                                      "oncomplete", "FontSmallAnim", "oncompletetarget", gameObject, 
											  "easeType", iTween.EaseType.linear));
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", 0.2f, "easeType", iTween.EaseType.easeOutQuad));
		// Sets a flat, four-times-wide scale as the starting look; the ScaleTo above tweens toward
		// scale over 0.2 s.
		transform.localScale = new Vector3(scale.x * 4, 0, scale.z);
	}

	/// <summary>
	/// Fades the colours over 0.1 s through UpdateHandler2, and shrinks both texts to zero over 0.3
	/// s.
	/// </summary>
	private void FontSmallAnim()
	{
		iTween.ValueTo(m_spriteFont.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.1f, "onupdate", "UpdateHandler2",
			"onupdatetarget", gameObject, "oncomplete", "CompleteHandler2", "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(m_spriteFont.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.3f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(m_labelSpriteFont.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.3f, "easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// param goes from 0 to 1 and alpha is (1 - param) squared; for example, 0.5 gives alpha 0.25.
	/// The bottom and outline colours also blend toward white.
	/// </summary>
	private void UpdateHandler2(float param)
	{
		float a = 1.0f - param;
		a = a * a;
		Color botEndColor = Color.Lerp(m_botColor, Color.white, param);
		botEndColor.a = a;
		m_spriteFont.botColor = botEndColor;
		m_spriteFont.topColor = new Color(m_topColor.r, m_topColor.g, m_topColor.b, a);


		m_labelSpriteFont.botColor = botEndColor;
		m_labelSpriteFont.topColor = new Color(m_topColor.r, m_topColor.g, m_topColor.b, a);

		botEndColor.a = a;

		Color outEndColor = Color.Lerp(m_outLineColor, Color.white, param);
		outEndColor.a = a;
		m_spriteFont.outlineColor = outEndColor;
		m_labelSpriteFont.outlineColor = outEndColor;
	}

	/// <summary>
	/// Runs once the 0.1 s fade ends, while the texts are still shrinking.
	/// </summary>
	private void CompleteHandler2()
	{
		//ここからスパークリングして活力玉が飛ぶ.
		string effectPath = "Prefabs/Battle/Effect/EF_OverKill_CountUp_Trail";
		
		//球体生成.
		ball = (GameObject)Instantiate(
			Resources.Load(effectPath), gameObject.transform.position, Quaternion.identity);
		ball.transform.parent = gameObject.transform;
		ball.transform.localPosition = Vector3.zero;
		
		//エリアエフェクトの位置にボールを飛ばす.
		GameObject  obj = QuestManager.GetInstance().GetOverKillControllerObject();

		// With no controller object, no move starts, so OnCompleteBallMove and its score callback
		// do not run.
		if( obj != null ) {

			OverKillController controller = obj.GetComponent<OverKillController>();
			// Aims 10 units toward the camera from effectTarget so the popup draws in front of it.
			Vector3 pos = controller.effectTarget.transform.position + Vector3.back * 10f;
			
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", pos, "delay", 0.3f, "time", 0.3f,
				"easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteBallMove",
				"oncompletetarget", gameObject));

		}

	}

	private void OnCompleteBallMove()
	{


		// Calls the controller back with the stored amounts, which starts its count-up.
		if( onAnimComp != null ) {
			onAnimComp(m_fromScore, m_score);
			onAnimComp = null;
		}

		SoundManager.GetInstance().PlaySE(SoundManager.SE.Summon, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		
		
		//残像エフェクト発生.
		GameObject effect = 
			(GameObject)Instantiate(	Resources.Load( "Prefabs/Battle/Effect/EF_OverKill_CountUp_Apply" ) );
		effect.transform.parent = gameObject.transform;
		effect.transform.localPosition = Vector3.one;

		//最後にSFXは消滅.
		GameObject.Destroy( gameObject, 2.0f  );



	}
}
