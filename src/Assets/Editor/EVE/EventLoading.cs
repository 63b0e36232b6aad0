/*
 * Fades a loading display by applying one alpha value to collected particle materials and child
 * sprites, and toggles child objects by whether that alpha is above zero. An extension object is
 * attached once under the main parts; its particle materials that expose "_Color" are collected
 * there, so later SetAlpha calls fade them as well. The cat and text flags given at attach time
 * are re-applied at the end of every SetAlpha call.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventLoading : MonoBehaviour
{
    [SerializeField] GameObject obj_BG;	// バックグラウンド

    [SerializeField] GameObject obj_Cat;	// ねこ

    [SerializeField] GameObject obj_Text;

    [SerializeField] GameObject obj_MainParts;	// メインパーツ

    GameObject m_ExtensionLoadingObj;
    bool m_IsWithCat;
    bool m_IsWithText;
    /// <summary>
    /// Stays empty until AddExtensionLoadingObj runs, so before that SetAlpha only affects sprites
    /// and child activation.
    /// </summary>
    private List<Material> m_Materials = new List<Material>(); 

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    /**
	 * アルファ値を設定
	 */
    public void SetAlpha( float alpha , bool isActiveBG = false)
    {
        // Colorを取得して値を変更
        if (m_Materials.Count > 0)
        {
            for (int i = 0; i < m_Materials.Count; i++)
            {
                m_Materials[i].SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
            }
        }    

        // An alpha of 0 passes false here and any positive alpha passes true; the background gets
        // its own flag, which defaults to false.
        Utils.DeactivateChildren( gameObject , alpha > 0f );
        if ( obj_BG != null ) {
            Utils.DeactivateChildren( obj_BG , isActiveBG );
        }

        //スプライトのアルファを設定
        {
            exSprite[] objsprite = GetComponentsInChildren<exSprite>();
            foreach (exSprite objsp in objsprite)
            {
                objsp.color = new Color(1.0f, 1.0f, 1.0f, alpha);
                objsp.Commit();
            }
        }

        // Runs after the child toggling above, so a cat or text that was switched off at attach
        // time is hidden again on every fade step.
        if ( m_IsWithCat == false ) {
            obj_Cat.SetActive( m_IsWithCat );
        }
        if ( m_IsWithText == false ) {
            obj_Text.SetActive( m_IsWithText );
        }
    }

    /// <summary>
    /// Passing true only records the flag; it never reactivates the cat object.
    /// </summary>
    void SetCatObjectEnable( bool flg ) {
        m_IsWithCat = flg;
        if ( m_IsWithCat == false ) {
            obj_Cat.SetActive( m_IsWithCat );
        }
    }

    void SetTextObjectEnable( bool flg ) {
        m_IsWithText = flg;
        if ( m_IsWithText == false ) {
            obj_Text.SetActive( m_IsWithText );
        }
    }

    public void AddExtensionLoadingObj( GameObject obj , bool isShowCat , bool isShowText ) {
        // Only the first extension object is taken; later calls return here and their cat and text
        // flags are ignored.
        if( m_ExtensionLoadingObj != null ) {
            return;
        }

        m_ExtensionLoadingObj = obj;
        m_ExtensionLoadingObj.transform.parent = obj_MainParts.transform;
        m_ExtensionLoadingObj.transform.localScale = Vector3.one;
        // Fixed local offset under the main parts, applied after scale is reset to one.
        m_ExtensionLoadingObj.transform.localPosition = new Vector3(-200, -220, 0f);

        SetCatObjectEnable( isShowCat );
        SetTextObjectEnable( isShowText );

        //ここからは透過度の調整対象に入れとく
        ParticleSystem[] particlesys = m_ExtensionLoadingObj.GetComponentsInChildren<ParticleSystem>(true);
        if (particlesys != null && particlesys.Length > 0)
        {
            for (int i = 0; i < particlesys.Length; i++)
            {
                Material mat = particlesys[i].renderer.material;
                // Only materials with a "_Color" property are kept, since SetAlpha writes exactly
                // that property.
                if (mat.HasProperty("_Color"))
                {
                    m_Materials.Add(mat);
                }
            }
        }
    }
}
