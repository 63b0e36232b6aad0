/*
 * Tints two effect objects, one per side, with a color picked from an integer attribute.
 * AttachData applies each attribute to its own side through AttachAttr, which chooses the target
 * by component. An exSprite gets the opaque color. Otherwise a Renderer, then a ParticleSystem's
 * renderer, gets the color with alpha forced to 0.5 on the "_TintColor" shader property.
 */
using UnityEngine;

public class SpSkillOKEffectMultiColor : MonoBehaviour {

	[SerializeField] private GameObject		m_leftObject = null ;
	[SerializeField] private GameObject		m_rightObject = null ;

	public	SpSkillOKEffectMultiColor() {
	}


	static readonly string SHADER_PROPERTY_COLOR = "_TintColor" ;


	/**
	 * @brief 属性に応じた色を設定
	 * @param attrL
	 * @param attrR
	 */
	public void AttachData( int attrL, int attrR )
	{
		AttachAttr( m_leftObject, attrL );
		AttachAttr( m_rightObject, attrR );
	}

	// MaterialにAttributeに応じた色をつける
	private bool AttachAttr( GameObject _obj, int attr )
	{
		if ( _obj == null ) {
			return false ;
		}

		exSprite sprite = _obj.GetComponent<exSprite>() ;
		if ( sprite != null ) {
			sprite.color = GetColor( attr ) ;
		}
		else {
			Color col = GetColor( attr, true ) ;

			Renderer rr = _obj.GetComponent<Renderer>() ;
			if ( rr != null ) {
				rr.material.SetColor( SHADER_PROPERTY_COLOR, col ) ;
				return true ;
			}
			else {
				ParticleSystem ps = _obj.GetComponent<ParticleSystem>() ;
				if ( ps != null ) {
					ps.renderer.material.SetColor( SHADER_PROPERTY_COLOR, col ) ;
					return true ;
				}
			}
		}
		// Also reached after the exSprite branch, so true means only that a material was tinted.
		return false ;
	}

	/// <summary>
	/// Attributes 0 to 4 map to fixed 0–255 component values; any other value leaves the color
	/// white, with alpha still halved when ForceFixAlpha is set.
	/// </summary>
	private Color GetColor( int attr, bool ForceFixAlpha = false )
	{
		Color col = Color.white ;
		switch ( attr ) {
			case 0:
				col = Utils.MakeColorByInt( 255, 85, 85, 255 );
				break;
			case 1:
				col = Utils.MakeColorByInt( 128, 255, 255, 255 );
				break;
			case 2:
				col = Utils.MakeColorByInt( 255, 255, 0, 255 );
				break;
			case 3:
				col = Utils.MakeColorByInt( 128, 0, 128, 255 );
				break;
			case 4:
				col = Utils.MakeColorByInt( 255, 255, 200, 255 );
				break;
		}
		if ( ForceFixAlpha ) {
			col.a = 0.5f ;
		}
		return col ;
	}
	
}
