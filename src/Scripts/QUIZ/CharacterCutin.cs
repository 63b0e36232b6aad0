using UnityEngine;

/// <summary>
/// NPCのカットイン.
/// カットインのアセットはキャラごとのカットイン(Cutin0, Cutin1, ...)を持ち、番号のキャラのものだけを出す.
/// </summary>
public class CharacterCutin : MonoBehaviour
{
	private const string CUTIN_NAME_PREFIX = "Cutin";

	public void Setup( int cutinIndex )
	{
		foreach( Transform child in transform )
		{
			if( child.name.StartsWith( CUTIN_NAME_PREFIX ) )
			{
				child.gameObject.SetActive( child.name == CUTIN_NAME_PREFIX + cutinIndex );
			}
		}
	}
}
