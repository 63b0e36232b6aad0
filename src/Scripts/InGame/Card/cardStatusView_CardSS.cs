/*
 * Simpler card view with no animation. Setup runs the base setup for info, then puts the character
 * and background textures on their renderers; the other two methods switch the inner frame off and
 * the icon light on, neither checking for an unassigned object.
 */
using UnityEngine;

public class cardStatusView_CardSS : cardStatusView_Card
{
	[SerializeField]private GameObject ssCharaObject;
	[SerializeField]private GameObject ssBGObject;
	[SerializeField]private GameObject insideFrameObject;
    [SerializeField]private GameObject ssIconLight;

    public void Setup(cardStatusView_Card.SetupInfoCardParam info, Texture2D chara, Texture2D bg)
    {
        Setup(info);
        ssCharaObject.renderer.material.mainTexture = chara;
        ssBGObject.renderer.material.mainTexture = bg;
    }

    public void DisableInsideFrame()
    {
        insideFrameObject.SetActive(false);
    }

    public void EnableSSIconLight()
    {
        ssIconLight.SetActive(true);
    }
}
