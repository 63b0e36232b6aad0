/*
 * Textures a treasure box from its received box type and shows or hides its shadow object.
 */
using UnityEngine;

public class TreasureBox : MonoBehaviour {
	[SerializeField]
	private Renderer[] boxRenderers;

	[SerializeField]
	private GameObject shadow;

	///<summary>
	/// 受信した宝箱タイプ情報を元にテクスチャを指定
	///</summary>
	public void SetType(int type)
	{
		Texture2D texture = null;
		// Type values matching no case leave texture null, so the renderers keep their current
		// texture.
		switch( (QuestStep.BoxType)type )
		{
		case QuestStep.BoxType.Normal:
			texture = (Texture2D)Resources.Load( "Textures/Quest/TreasureBox/tresurebox" );
			break;

		case QuestStep.BoxType.Rare:
			texture = (Texture2D)Resources.Load( "Textures/Quest/TreasureBox/tresurebox_special" );
			break;

		case QuestStep.BoxType.Plus:
			texture = (Texture2D)Resources.Load( "Textures/Quest/TreasureBox/tresurebox_plus" );
			break;
		}

		if( texture != null)
		{
			foreach( Renderer renderer in this.boxRenderers )
			{
				// Using material gives each renderer its own material instance, so other boxes
				// keep their texture.
				renderer.material.mainTexture = texture;
			}
		}
	}

	public void SetShadow( QuestManager.MapType mapType )
	{
		// Only SKY hides the shadow; other map types leave it unchanged.
		if( mapType == QuestManager.MapType.SKY ){
			if(shadow != null)shadow.SetActive( false );
		}
	}
	public void SetShadow( bool _enabled )
	{
		if(shadow != null)shadow.SetActive( _enabled );
	}

}
