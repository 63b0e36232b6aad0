/*
 * Builds the numeric label shown on a special-panel icon, one sprite per glyph, and positions,
 * scales and fades the icon and label. SetParamText splits the value into digits and, for some
 * panel types, emits a leading sign. Each glyph goes through CreateNumberObjectByIndex, which
 * instantiates the prefab loaded in Awake under m_paramTextRoot. The running pen position, the
 * accumulated text width and the "previous glyph was 1" flag are kept in fields shared across
 * those calls. The Adjust methods then move the icon and label per layout, and ClearNumberObject
 * removes the glyph objects.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特殊なカードを発動した時に表示するパネルを生成するクラス
/// </summary>
public class QuizSPPanelRoot : MonoBehaviour
{

	/// <summary>
	/// Records whether the last glyph created was a "1", so the next glyph uses the tighter
	/// SPRITE_OFFSET_AFTER_ONE spacing.
	/// </summary>
	private enum AFTER_TYPE
	{
		None = 0,
		One = 1,
	}

	private enum VALUE_SIGN
	{
		Positive = 0,
		Negative = 1,
	}

	/// <summary>
	/// Members text0..text9 have the values 0..9, so a digit casts straight to its sprite type and
	/// back to an int for sprite names and table lookups.
	/// </summary>
	private enum SPRITE_TYPE
	{
		text0,
		text1,
		text2,
		text3,
		text4,
		text5,
		text6,
		text7,
		text8,
		text9,
		sign,
	}

	private const float SPRITE_OFFSET_AFTER_ONE = 13.4f;
	private const float SPRITE_OFFSET = 17f;

	private AFTER_TYPE m_afterType = AFTER_TYPE.None;

	/// <summary>
	/// Pen position for the next glyph; each glyph moves it right by its offset before being
	/// placed.
	/// </summary>
	private Vector3 m_localPosition;

	private readonly Vector3 DEFAULT_PARAMTEXT_POSITION = new Vector3(13.7f, -16.5f, 0.0f);
	private readonly Vector3 NEWQUIZ_PARAMTEXT_POSITION = new Vector3(13.7f, 0.0f, 0.0f);
	private readonly Vector3 MULTISPPANEL_PARAMTEXT_POSITION = new Vector3(11.7f, -10.0f, 0.0f);
	private readonly Vector3 NEWQUIZ_MULTISPPANEL_PARAMTEXT_POSITION = new Vector3(11.7f, 6.5f, 0.0f);

	private readonly Vector3 ADJUST_PANELICON_UPSIDE_LOW_POS = new Vector3(40.0f, 8.0f, -50.0f);
	private readonly Vector3 ADJUST_PANELICON_UPSIDE_HIGH_POS = new Vector3(40.0f, 18.0f, -50.0f);
	private readonly Vector3 ADJUST_PANELICON_LOW_POS = new Vector3(40.0f, -20.0f, -50.0f);
	private readonly Vector3 ADJUST_PANELICON_HIGH_POS = new Vector3(40.0f, -18.0f, -50.0f);
	private readonly Vector2 ADJUST_PANELICON_LOW_SCALE = new Vector2(0.5f, 0.5f);
	private readonly Vector2 ADJUST_PANELICON_HIGH_SCALE = new Vector2(0.6f, 0.6f);
	private readonly Vector2 ADJUST_PANELICON_LOCAL_SCALE = new Vector2(0.8f, 0.8f);

	private readonly string SPRITE_NAME_BASE_POSITIVE = "spPanel_Param_";
	private readonly string SPRITE_NAME_BASE_NEGATIVE = "spPanel_Param_N_";

	/// <summary>
	/// Per-digit advance indexed by digit value (entry 1 is 11.7, entry 6 is 13.4). It is used for
	/// the first digit after a sign and for every digit's share of m_textWidth.
	/// </summary>
	private readonly float[] SPRITE_OFFSET_LIST_AFTER_SIGN = new float[]{ 16.0f, 
														11.7f, 
														16.0f,
														16.0f,
														16.0f,
														16.0f,
														13.4f,
														16.0f,
														16.0f,
														16.0f };

	[SerializeField]
	private GameObject m_paramTextRoot = null;

	private List<exSprite> m_textSprites = new List<exSprite>();

	private exSprite m_panelIcon = null;
	private Object m_textObject;

	/// <summary>
	/// Estimated label width, which AdjustObjectPos halves to centre the ScoreDown label.
	/// </summary>
	private float m_textWidth;

	void Awake()
	{
		// SetParamText needs this prefab, because every glyph is instantiated from it.
		m_textObject = Resources.Load("Prefabs/SpecialPanel/SpPanel_ParamText");
	}

	void OnDestroy()
	{
		m_textObject = null;
	}

	public void SetSPPanelIcon( GameObject obj )
	{
		exSprite sp = obj.GetComponent<exSprite>();
		if( sp != null )
		{
			m_panelIcon = sp;
		}
	}

	/// <summary>
	/// Example: ScoreDown with ratioValue 5 gives digit 1 and index [5], then a minus sign and a
	/// "5". m_textWidth becomes 17 + 17 + 16 = 50.
	/// </summary>
	public void SetParamText( SPPANELTYPE type, int ratioValue, bool isNewQuizPanelType )
	{
		m_localPosition = new Vector3();

		if (isNewQuizPanelType) {
			m_paramTextRoot.transform.localPosition = NEWQUIZ_PARAMTEXT_POSITION;
		} else {
			m_paramTextRoot.transform.localPosition = DEFAULT_PARAMTEXT_POSITION;
		}

		bool afterSign = false;
		int calValue = ratioValue;
		// Digit count comes from log10: for 105 it is (int)(2.02 + 1) = 3. A zero value is forced
		// to one digit, because Log10(0) is negative infinity.
		int digit = (calValue != 0) ? (int)(Mathf.Log10((float)calValue)+1) : 1;
		int[] index = new int[digit];

		// Fills index least significant digit first, so 105 becomes [5, 0, 1].
		for (int i = 0; i < digit; i++)
		{
			index[i] = calValue % 10;
			calValue /= 10;
		}

		SPPANELTYPE spPanelType = type;

		VALUE_SIGN valueSign = GetValueSign( spPanelType );

		m_textWidth = SPRITE_OFFSET;

		// Only these four panel types draw an explicit sign glyph. Every other type shows the bare
		// number.
		if( spPanelType == SPPANELTYPE.NumChainUp 
		 || spPanelType == SPPANELTYPE.SkillBoost 
		 || spPanelType == SPPANELTYPE.ScoreDown
		 || spPanelType == SPPANELTYPE.AddRemainTime )
		{
			CreateNumberObjectByIndex( SPRITE_TYPE.sign, valueSign, false );
			
			afterSign = true;

			m_textWidth += SPRITE_OFFSET;
		}
		
		// Walks index from the end so digits are emitted most significant first, left to right.
		for (int i = digit; 0 < i; i--)
		{
			CreateNumberObjectByIndex( (SPRITE_TYPE)index[i-1], valueSign, true, afterSign );

			if( afterSign )
			{
				afterSign = false;
			}

			m_textWidth += SPRITE_OFFSET_LIST_AFTER_SIGN[ index[i-1] ];
		}
	}

	///
	/// 複数枚発動のSpパネルアイコンの調整
	///
	public void AdjustIconPosAndSizeForMultiSpPanel( bool isUpSide, bool isNewQuizPanelType )
	{
		// The LOW positions and scale are used only when both the new panel type and the accuracy
		// display are active. Otherwise the HIGH variants are used.
		bool canDispAccuracy = EL_Singleton<QuizManager>.GetInstance().CanDisplayQuizAccuracyRate;
		if( isUpSide == true )
		{
			transform.localPosition = (isNewQuizPanelType && canDispAccuracy) ? ADJUST_PANELICON_UPSIDE_LOW_POS : ADJUST_PANELICON_UPSIDE_HIGH_POS;
		}
		else
		{
			transform.localPosition = (isNewQuizPanelType && canDispAccuracy) ? ADJUST_PANELICON_LOW_POS : ADJUST_PANELICON_HIGH_POS;
		}

		if( m_panelIcon != null )
		{
			m_panelIcon.scale = (isNewQuizPanelType && canDispAccuracy) ? ADJUST_PANELICON_LOW_SCALE : ADJUST_PANELICON_HIGH_SCALE;
		}

		m_paramTextRoot.transform.localScale = ADJUST_PANELICON_LOCAL_SCALE;

		if (isNewQuizPanelType) {
			m_paramTextRoot.transform.localPosition = NEWQUIZ_MULTISPPANEL_PARAMTEXT_POSITION;
		} else {
			m_paramTextRoot.transform.localPosition = MULTISPPANEL_PARAMTEXT_POSITION;
		}
	}

	///
	/// 数値の表示オブジェクト作成（１桁分）
	///
	private void CreateNumberObjectByIndex( SPRITE_TYPE type, VALUE_SIGN valueSign, bool isNumber, bool isAfterSign = false )
	{		
		if( isNumber )
		{
			// Digit glyphs outside 0..9 are skipped, so no object is created and the pen does not
			// move.
			if( (int)type < 0 || 9 < (int)type )
			{
				return;
			}
		}

		GameObject instObj = (GameObject)Instantiate( m_textObject );
		Transform inst_tran = instObj.transform;

		// Parenting under m_paramTextRoot makes the later root moves and scales apply to every
		// glyph, and lets ClearNumberObject find them.
		inst_tran.parent = m_paramTextRoot.transform;

		float offset = SPRITE_OFFSET;
		if( isAfterSign && type != SPRITE_TYPE.sign )
		{
			offset = SPRITE_OFFSET_LIST_AFTER_SIGN[ (int)type ];
		}

		// The after-one spacing overrides both the default and the after-sign offsets.
		if( m_afterType == AFTER_TYPE.One )
		{
			offset = SPRITE_OFFSET_AFTER_ONE;
		}

		m_localPosition += Vector3.right * offset;
		inst_tran.localPosition = m_localPosition;
		inst_tran.localScale = Vector3.one;

		// テキスト
		exSprite textSprite = instObj.GetComponent<exSprite>();

		if( textSprite != null )
		{
			textSprite.scale = new Vector2( 1.0f, 1.0f );

			string name = GetSpriteName( type, valueSign );
			Utils.ReplaceSpriteByName( textSprite, name, false, true );

			m_textSprites.Add( textSprite );
		}
		
		// The flag lasts exactly one glyph: it is cleared here and set again only if this glyph is
		// a "1".
		if( m_afterType != AFTER_TYPE.None )
		{
			m_afterType = AFTER_TYPE.None;
		}
		if( type == SPRITE_TYPE.text1 )
		{
			m_afterType = AFTER_TYPE.One;
		}
	}

	/// <summary>
	/// 数値の符号（＋のマイナス）を取得
	/// </summary>
	private VALUE_SIGN GetValueSign( SPPANELTYPE type )
	{
		if( type == SPPANELTYPE.ScoreDown )
		{
			return VALUE_SIGN.Negative;
		}

		return VALUE_SIGN.Positive;
	}

	/// <summary>
	/// スプライト名を取得
	/// </summary>
	private string GetSpriteName( SPRITE_TYPE type, VALUE_SIGN valueSign )
	{
		// Example: a positive 7 gives "spPanel_Param_7", and a negative sign gives
		// "spPanel_Param_N_minus".
		bool isPositive = ( valueSign == VALUE_SIGN.Positive );

		string SPRITE_NAME_BASE = isPositive == true ? SPRITE_NAME_BASE_POSITIVE : SPRITE_NAME_BASE_NEGATIVE;

		if( type == SPRITE_TYPE.sign )
		{
			return SPRITE_NAME_BASE + ( isPositive ? "Plus" : "minus" );
		}
		else
		{
			return SPRITE_NAME_BASE + (int)type;
		}
	}

	/// <summary>
	/// オブジェクトの位置、サイズを調整
	/// </summary>
	public void AdjustObjectPos( SPPANELTYPE spPanelType )
	{
		if( m_panelIcon == null )
		{
			return;
		}
		if( m_paramTextRoot == null )
		{
			return;
		}

		Vector3 paramLocalPosition = m_paramTextRoot.transform.localPosition;

		switch( spPanelType )
		{
		case SPPANELTYPE.ScoreDown:
			{
				m_panelIcon.transform.localPosition += new Vector3( 0.0f, 6.0f, 0.0f );

				// Moves the label left by half of m_textWidth so it is centred, and lowers it by 4
				// and brings it forward by 1 from its current position. For a width of 50 the x
				// becomes -25.
				m_paramTextRoot.transform.localPosition = new Vector3( -( m_textWidth/2 ), ( paramLocalPosition.y - 4.0f ), ( paramLocalPosition.z - 1.0f ) );
			}
			break;
		}
	}

	/// <summary>
	/// シングルレイドでのオブジェクトの位置、サイズを調整
	/// </summary>
	public void AdjustObjectPosBySingleRaid( SPPANELTYPE spPanelType )
	{
		if( m_panelIcon == null )
		{
			return;
		}
		if( m_paramTextRoot == null )
		{
			return;
		}

		// Sets fixed label positions for the listed types. Other types leave the label where it
		// is.
		switch( spPanelType )
		{
		case SPPANELTYPE.AtkUp:
			m_paramTextRoot.transform.localPosition = new Vector3( 2.6f, -14.0f, -1.0f );
			break;
		case SPPANELTYPE.GuardUp:
			m_paramTextRoot.transform.localPosition = new Vector3( 6.8f, -14.0f, -1.0f );
			break;
		case SPPANELTYPE.RecoverHp:
			m_paramTextRoot.transform.localPosition = new Vector3( 2.6f, -14.0f, -1.0f );
			break;
		case SPPANELTYPE.SkillBoost:
			m_paramTextRoot.transform.localPosition = new Vector3( 6.2f, -14.0f, -1.0f );
			break;
		case SPPANELTYPE.NumChainUp:
			m_paramTextRoot.transform.localPosition = new Vector3( 11.1f, -14.0f, -1.0f );
			break;
		}
	}

	/// <summary>
	/// スプライト色設定
	/// </summary>
	public void SetIconAndFontColor(float alphaRate)
	{
		if (m_panelIcon != null) {
			Color iconColor = m_panelIcon.color;
			// Only alpha is replaced; the icon's RGB tint is kept.
			iconColor.a = alphaRate;
			m_panelIcon.color = iconColor;
		}
		if( m_textSprites.Count > 0 )
		{
			foreach( exSprite textSprite in m_textSprites )
			{
				Color textColor = textSprite.color;
				textColor.a = alphaRate;
				textSprite.color = textColor;
			}
		}
	}
	/// <summary>
	/// Unlike the float overload, this overwrites the whole colour, including RGB.
	/// </summary>
	public void SetIconAndFontColor(Color color)
	{
		if (m_panelIcon != null) {
			m_panelIcon.color = color;
		}
		if( m_textSprites.Count > 0 )
		{
			foreach( exSprite textSprite in m_textSprites )
			{
				textSprite.color = color;
			}
		}
	}

	/// <summary>
	/// 数値表示のオブジェクトを全削除
	/// </summary>
	public void ClearNumberObject()
	{
		if( m_paramTextRoot != null )
		{
			// Iterates backwards because detaching a child shifts the indices of the later
			// children.
			for( int i = m_paramTextRoot.transform.childCount - 1; i >= 0; --i )
			{
				Transform child =  m_paramTextRoot.transform.GetChild( i );
				if (child != null) {
					// Detaching first removes the child from childCount at once, since Destroy
					// only takes effect at the end of the frame.
					child.parent = null;
					Destroy(child.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// 複数枚発動：Icon Scale調整
	/// </summary>
	public void SetIconScaleFromMultipleQuiz()
	{
		if (m_panelIcon != null) {
			// Applies the same HIGH icon scale and label scale as
			// AdjustIconPosAndSizeForMultiSpPanel, without moving anything.
			m_panelIcon.scale = ADJUST_PANELICON_HIGH_SCALE;
		}
		
		m_paramTextRoot.transform.localScale = ADJUST_PANELICON_LOCAL_SCALE;
	}
}
