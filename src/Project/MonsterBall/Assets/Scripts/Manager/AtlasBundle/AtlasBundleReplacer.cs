/*
 * On Awake, walks every exSprite and exSpriteBorder under this GameObject, inactive ones included,
 * and offers each non-null shared material to the AtlasBundleManager singleton for replacement.
 * Names of materials the manager reports as replaced are collected. For those materials, the
 * component's atlas texture is pointed at the material's new main texture. On destroy the
 * collected names are handed back to the manager through OnReplacedObjectDestory, so a manager
 * must have existed at Awake for anything to be reported.
 */
using System.Collections.Generic;
using UnityEngine;

// exSprite等で用いるResouces内のAtlasを、AssetFileに上げて管理するためのクラス
// 使いかたは、Resourcesフォルダ以下にあるAtlasを使うexSprite等のコンポーネントをが着いているGameObjectに、AtlasBundleReplacerをアタッチする

public class AtlasBundleReplacer : MonoBehaviour {

	private AtlasBundleManager m_atlasMgr = null;
	/// <summary>
	/// Stays null when no manager existed at Awake, and OnDestroy treats null or empty as nothing
	/// to report. A name is added once per replacing material slot, so the same name can appear
	/// more than once.
	/// </summary>
	private List<string> m_replacedMaterialNameList = null;

	// Use this for initialization
	void Awake () {
		m_atlasMgr = AtlasBundleManager.GetInstance();
		if(m_atlasMgr == null)
		{
			return;
		}

		m_replacedMaterialNameList = new List<string>();

		exSprite[] exSpriteList = gameObject.GetComponentsInChildren<exSprite> (true);
		if (exSpriteList != null && exSpriteList.Length > 0) {
			for (int exSpriteIndex = 0; exSpriteIndex < exSpriteList.Length; ++exSpriteIndex) {
				var exs = exSpriteList [exSpriteIndex];
				if (exs == null) {
					continue;
				}
				
				if (exs.renderer == null || exs.renderer.sharedMaterials == null) {
					continue;
				}
				
				var mats = exs.renderer.sharedMaterials;
				
				// マテリアルリストがない。もしくは長さが0であれば何もしない
				if (mats == null || mats.Length < 1) {
					return;
				}
				
				for (int i = 0; i < mats.Length; ++i) {
					Material mat = mats [i];
					if (mat == null) {
						continue;
					}

					if (m_atlasMgr.AtlasReplace (mat) == true) {
						m_replacedMaterialNameList.Add(mat.name);
						if(exs.atlas != null)
						{
							// Copies the replaced main texture into the atlas asset, so the atlas
							// and the material refer to the same texture.
							exs.atlas.texture = (Texture2D)mat.mainTexture;
						}
					}
				}
			}
		}
		
		exSpriteBorder[] borderSpriteList = gameObject.GetComponentsInChildren<exSpriteBorder> (true);
		if (borderSpriteList != null && borderSpriteList.Length > 0) {
			for(int borderSpriteIndex = 0; borderSpriteIndex < borderSpriteList.Length; ++borderSpriteIndex)
			{
				var borderSprite = borderSpriteList[borderSpriteIndex];
				if (borderSprite == null) {
					continue;
				}
				
				if (borderSprite.renderer == null || borderSprite.renderer.sharedMaterials == null) {
					continue;
				}
				
				var mats = borderSprite.renderer.sharedMaterials;
				
				// マテリアルリストがない。もしくは長さが0であれば何もしない
				if (mats == null || mats.Length < 1) {
					return;
				}
				
				for (int i = 0; i < mats.Length; ++i) {
					Material mat = mats [i];
					if (mat == null) {
						continue;
					}

					if (m_atlasMgr.AtlasReplace (mat) == true) {
						m_replacedMaterialNameList.Add(mat.name);
						if(borderSprite.atlas != null)
						{
							borderSprite.atlas.texture = (Texture2D)mat.mainTexture;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the same replacement pass as Awake on a given material array, recording names but
	/// leaving atlas textures untouched. It relies on Awake having created the name list whenever
	/// the manager exists.
	/// </summary>
	private void RequestReplaceCandidatesForMaterials(Material[] mats)
	{
		// マテリアルリストがない。もしくは長さが0であれば何もしない
		if (mats == null || mats.Length < 1) {
			return;
		}

		if (m_atlasMgr == null) {
			return;
		}

		for (int i = 0; i < mats.Length; ++i) {
			Material mat = mats [i];
			if (mat == null) {
				continue;
			}

			if (m_atlasMgr.AtlasReplace (mat) == true) {
				m_replacedMaterialNameList.Add(mat.name);
			}
		}
	}

	void OnDestroy()
	{
		if (m_replacedMaterialNameList == null || m_replacedMaterialNameList.Count <= 0) {
			return;
		}

		if (m_atlasMgr == null) {
			return;
		}
		
		m_atlasMgr.OnReplacedObjectDestory (m_replacedMaterialNameList);
	}
}
