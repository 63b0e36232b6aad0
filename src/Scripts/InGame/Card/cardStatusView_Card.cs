/*
 * Shows at most one stamp icon on a card's status view, chosen by the mark value passed to Setup.
 * Setup turns each stamp renderer on or off, and for some stamps swaps in a variant texture. The
 * variant is loaded from Resources by a path built from the current texture's name. The mana stamp
 * goes through SetManaIcon, so that stamp can be left unassigned.
 */
using UnityEngine;

public class cardStatusView_Card : MonoBehaviour
{
    public GameObject EvolStampIcon_obj;
	public GameObject AwakeStampIcon_obj;
	public GameObject ExpStampIcon_obj;
    public GameObject ExAwakeStampIcon_obj;
    public GameObject ManaStampIcon_obj;
	/// <summary>
	/// Setup reads only EvolMarkParam, isDis and isExAwakeSupporter from this; EvolMarkParam 1 to 5
	/// picks a stamp, and any other value hides them all.
	/// </summary>
	public class SetupInfoCardParam{
		public int EvolMarkParam;
		public int attr;
		public int subAttr = -1;
		public bool isAwoke = true;
		public bool isDis = false;
        public bool isExAwakeSupporter = false;
    }
    /**
	 * カードを1枚setup
	 */
    public void Setup(SetupInfoCardParam info)
    {
        // Every branch sets every stamp renderer, so a reused view never keeps a stamp left
        // enabled by an earlier call.
        if(info.EvolMarkParam == 1)
        {
            //進化
            EvolStampIcon_obj.renderer.enabled = true;
            AwakeStampIcon_obj.renderer.enabled = false;
            ExpStampIcon_obj.renderer.enabled = false;
            ExAwakeStampIcon_obj.renderer.enabled = false;
            SetManaIcon(false);
        }
        else if(info.EvolMarkParam == 2)
        {
            //限界突破
            EvolStampIcon_obj.renderer.enabled = false;
            AwakeStampIcon_obj.renderer.enabled = true;
			if(info.isDis == true){
				// The variant is found by adding "dis_" in front of the current texture's name. If
				// no such texture is found, the current texture stays.
				var tex = GetDisTexture(AwakeStampIcon_obj.GetComponent<Renderer>().material.mainTexture.name);
                if( tex != null) {
					AwakeStampIcon_obj.GetComponent<Renderer>().material.mainTexture = tex;
				}
			}
            ExpStampIcon_obj.renderer.enabled = false;
            ExAwakeStampIcon_obj.renderer.enabled = false;
            SetManaIcon(false);
        }
        else if (info.EvolMarkParam == 3)
        {
            EvolStampIcon_obj.renderer.enabled = false;
            AwakeStampIcon_obj.renderer.enabled = false;
            ExpStampIcon_obj.renderer.enabled = true;
			if(info.isDis == true){
				var tex = GetDisTexture(ExpStampIcon_obj.GetComponent<Renderer>().material.mainTexture.name);
                if( tex != null) {
					ExpStampIcon_obj.GetComponent<Renderer>().material.mainTexture = tex;
				}
			}
            ExAwakeStampIcon_obj.renderer.enabled = false;
            SetManaIcon(false);
        }
        else if (info.EvolMarkParam == 4)
        {
            //超越限界突破
            EvolStampIcon_obj.renderer.enabled = false;
            AwakeStampIcon_obj.renderer.enabled = false;
            ExpStampIcon_obj.renderer.enabled = false;
            ExAwakeStampIcon_obj.renderer.enabled = true;
            if(info.isExAwakeSupporter == true){
                // Here the suffix "_Supporter" is added to the current texture's name instead of a
                // prefix.
                var tex = GetExAwakeSupporterTexture(ExAwakeStampIcon_obj.GetComponent<Renderer>().material.mainTexture.name);
                if( tex != null) {
                    ExAwakeStampIcon_obj.GetComponent<Renderer>().material.mainTexture = tex;
                }
            }
            SetManaIcon(false);
        }
        else if (info.EvolMarkParam == 5)
        {
            EvolStampIcon_obj.renderer.enabled = false;
            AwakeStampIcon_obj.renderer.enabled = false;
            ExpStampIcon_obj.renderer.enabled = false;
            ExAwakeStampIcon_obj.renderer.enabled = false;
            SetManaIcon(true);
        }
        else
        {
            EvolStampIcon_obj.renderer.enabled = false;
            AwakeStampIcon_obj.renderer.enabled = false;
            ExpStampIcon_obj.renderer.enabled = false;
            ExAwakeStampIcon_obj.renderer.enabled = false;
            SetManaIcon(false);
        }

    }

    private void SetManaIcon(bool flag)
    {
        // An unassigned mana stamp makes mana requests a no-op instead of a null dereference.
        if( ManaStampIcon_obj == null )
        {
            return;
        }

        ManaStampIcon_obj.renderer.enabled = flag;

    }
	private Texture GetDisTexture(string spriteName){
		// For a texture named X this loads Textures/CardStatusView/BigIcons/dis_X. A missing asset
		// or a non-texture asset gives null, which callers check.
		return Resources.Load(string.Format ("Textures/CardStatusView/BigIcons/dis_{0}",spriteName)) as Texture;
	}
    private Texture GetExAwakeSupporterTexture(string spriteName){
        spriteName+="_Supporter";
        return Resources.Load(string.Format ("Textures/CardStatusView/BigIcons/{0}",spriteName)) as Texture;
    }
}
