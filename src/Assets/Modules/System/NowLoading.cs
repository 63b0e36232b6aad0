/*
 * Controls the loading overlay's visibility. SetAlpha passes whether alpha is above zero to
 * Utils.DeactivateChildren for this object and passes isActiveBG for the background when one is
 * assigned. It then tints each child exSprite white at that alpha.
 */
using UnityEngine;

/// <summary>
/// NowLoadingプレハブにアタッチするスクリプト.
/// </summary>
public class NowLoading : MonoBehaviour
{
    [SerializeField] private GameObject obj_BG;
    public float cat_speed = 1 ;
    public float dot_speed = 1 ;
    
    // Use this for initialization
    void Start () 
    {
    }
    
    // Update is called once per frame
    void Update ()
    {
    }

    public void SetAlpha( float alpha, bool isActiveBG=false)
    {
		Utils.DeactivateChildren( gameObject, (alpha > 0f) );
        if( null != obj_BG )
        {
            Utils.DeactivateChildren( obj_BG, isActiveBG );
        }
		// Inactive objects are skipped by default, so sprites under objects just switched off are
		// not tinted.
		exSprite[] exs = this.GetComponentsInChildren<exSprite>();
		foreach( exSprite sprite in exs )
		{
            sprite.color = new Color( 1,1,1,alpha );
            sprite.Commit();
        }
	}
}
