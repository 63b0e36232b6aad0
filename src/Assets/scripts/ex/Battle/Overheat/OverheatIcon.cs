/*
 * Chooses the overheat icon sprite from an attribute bitmask. It adds one letter for each set flag
 * in the order f, w, t, d, l; for example, Fire and Dark give "down_overheat_fd". It then sets the
 * sprite to render with the battle camera.
 */
using UnityEngine;

public class OverheatIcon : MonoBehaviour 
{
	public void SetAttribute(int attr)
	{
		string attName = "down_overheat_";
		
		if ((attr & (int)Enemy.EnemyAttribute.Fire) > 0)
		{
			attName += "f";
		}
		
		if ((attr & (int)Enemy.EnemyAttribute.Water) > 0)
		{
			attName += "w";
		}
		
		if ((attr & (int)Enemy.EnemyAttribute.Thunder) > 0)
		{
			attName += "t";
		}
		
		if ((attr & (int)Enemy.EnemyAttribute.Dark) > 0)
		{
			attName += "d";
		}
		
		if ((attr & (int)Enemy.EnemyAttribute.Light) > 0)
		{
			attName += "l";
		}
		
		exSprite sp = gameObject.GetComponent<exSprite>();
		
		if (sp != null)
		{
			Utils.ReplaceSpriteByName(sp, attName, false, true);
			
			Camera camera = GameManager.GetInstance().BattleCamera;
			if( camera != null )
			{
				sp.renderCamera = camera;
			}
		}
	}
	
	
	/// <summary>
	/// Commits the sprite so its current settings are applied.
	/// </summary>
	void Start () 
	{
		exSprite sp = gameObject.GetComponent<exSprite>();
		if (sp != null)
		{
			sp.Commit();
		}
	}
}
