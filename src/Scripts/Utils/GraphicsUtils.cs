/*
 * Static helpers for Unity materials and post effects. TextureOffsetChangeExecute shows one cell
 * of a grid-shaped texture by setting the material's main texture scale to one cell and its offset
 * to that cell. SetPostEffectSetting and ResetPostEffect work as a pair: the first builds effects
 * from a PostEffectSetting and registers them with the PostEffectController singleton, and the
 * list it returns is what the second removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// グラフィック関連
/// </summary>
public class GraphicsUtils
{
    //テクスチャオフセットを設定する
    public static void TextureOffsetChangeExecute(Material targetMaterial, int tileX, int tileY,int index)
    {
        // A null material is silently ignored.
        if (targetMaterial == null)
        {
            return;
        }

        //tileIndex別に設定
        Vector2 chipSize = new Vector2((1.0f / tileX), (1.0f / tileY));
        Vector2[] offsetArray = new Vector2[tileX * tileY];

        for (int y = 0; y < tileY; y++)
        {
            for (int x = 0; x < tileX; x++)
            {
                // Cells are numbered row by row from the top, while UV offsets start at the
                // bottom-left, hence 1 - height*(y+1). Example: tileX=4, tileY=2, index 6 gives
                // x=1, y=1 and offset (0.25, 0).
                offsetArray[(y * tileX) + x] = new Vector2((chipSize.x * x), (1.0f - chipSize.y * (y + 1)));
            }
        }


        // The index is 1-based, and any out-of-range value falls back to the top-left cell.
        if (index < 1 || index > offsetArray.Length)
        {
            index = 1;
        }


        targetMaterial.SetTextureOffset("_MainTex", offsetArray[index - 1]);
        targetMaterial.SetTextureScale("_MainTex", chipSize);
    }

    //ポストエフェクト登録
    public static List<PostEffectBase> SetPostEffectSetting(GameObject rootObject)
    {
        List<PostEffectBase> rtn = new List<PostEffectBase>();

        PostEffectController postEffectController = PostEffectController.I;
        if (postEffectController == null || rootObject == null)
        {
            return rtn;
        }

        // Inactive children are searched too, but only the first setting found is used.
        PostEffectSetting[] postEffectSettingArray = rootObject.GetComponentsInChildren<PostEffectSetting>(true);
        if (postEffectSettingArray != null && postEffectSettingArray.Length > 0)
        {
            PostEffectSetting postEffectSetting = postEffectSettingArray[0];
            for (int i = 0; i < postEffectSetting.Datas.Length; ++i)
            {
                PostEffectSetting.Data data = postEffectSetting.Datas[i];

                Material material = null;
                if (data.material != null)
                {
                    // The material is cloned so that setting the mask leaves the shared asset
                    // unchanged.
                    material = (Material)(UnityEngine.Object.Instantiate(data.material));
                    Vector4 materialMask = PostEffectController.GetMaterialMaskVector(data.maskType);
                    if( material.HasProperty( "_Mask" ) )
                    {
                        material.SetVector("_Mask", materialMask);
                    }
                }

                PostEffectBase postEffect = PostEffectController.CreateEffect(data.type, material);
                postEffect.Enabled = data.enabled;
                // Only effects the controller accepts are returned, so ResetPostEffect removes
                // exactly these.
                if ( postEffectController.AddPostEffect(postEffect) )
                {
                    rtn.Add(postEffect);
                }
            }
        }

        return rtn;
    }

    //ポストエフェクトリセット
    public static void ResetPostEffect( ref List<PostEffectBase> postEffectList )
    {
        PostEffectController postEffectController = PostEffectController.I;
        if ( postEffectController == null || postEffectList == null)
        {
            return;
        }

        int count = postEffectList.Count;
        for(int i=0; i<count; ++i)
        {
            postEffectController.RemovePostEffect( postEffectList[i] );
        }

        // Because the list is passed by ref, this clears the caller's variable.
        postEffectList = null;
    }
}
