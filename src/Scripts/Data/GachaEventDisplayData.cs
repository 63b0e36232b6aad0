using UnityEngine;

/// <summary>
/// イベントガチャの表示用データ (ガチャ情報と、ダウンロードしたテクスチャ)
/// </summary>
public class GachaEventDisplayData
{
	public GachaEventData data;

	public Texture2D titleBGTexture;
	public Texture2D ribbonTexture;
	public Texture2D[] cardTextureList;
	public Texture2D[] charaTextureList;
	public Texture2D ownPtTexture;
	public Texture2D resultCostTexture;
	public Texture2D discontTexture;
	public Texture2D singleButtonCoverTexture;
	public Texture2D free10ShotButtonTexture;
	public Texture2D free10ShotButtonCoverTexture;
	public Texture2D grabBagButtonTexture;
	public Texture2D grabBagButtonCoverTexture;
	public Texture2D grabBagDialogTexture;

	public void ReleaseTexture()
	{
		Utils.DestroyTexture(ref titleBGTexture);
		Utils.DestroyTexture(ref ribbonTexture);
		Utils.DestroyTexture(ref cardTextureList);
		Utils.DestroyTexture(ref charaTextureList);
		Utils.DestroyTexture(ref ownPtTexture);
		Utils.DestroyTexture(ref resultCostTexture);
		Utils.DestroyTexture(ref discontTexture);
		Utils.DestroyTexture(ref singleButtonCoverTexture);
		Utils.DestroyTexture(ref free10ShotButtonTexture);
		Utils.DestroyTexture(ref free10ShotButtonCoverTexture);
		Utils.DestroyTexture(ref grabBagButtonTexture);
		Utils.DestroyTexture(ref grabBagButtonCoverTexture);
		Utils.DestroyTexture(ref grabBagDialogTexture);
	}
}
